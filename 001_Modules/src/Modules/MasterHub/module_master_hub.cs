using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

using System.IO;
using System.Xml.Serialization;

using static Modules.FbUsbTree;
using Com.Ixtabex;



namespace Modules.MasterHub
{
    public class module_master_hub : module_base
    {
        /// <summary>
        /// Set in SetUp when the serial string contains "GS". It picks the hub image and the
        /// combo's starting index, and it adds one extra connection path and symbol for the GPS
        /// receiver in ReGenBackBit.
        /// </summary>
        private bool isGPSDevice;

        private Modules.MasterHub.Gps.GPS gpsLib;
        /// <summary>
        /// Stays true while the constructor runs InitializeComponent. The two resize handlers
        /// return early while it is set, so layout-driven Resize events can't build the map or
        /// satellite picture before the form is complete.
        /// </summary>
        private bool busyInitialising = true;
        /// <summary>
        /// Holds the GPS validity last seen by TimerTick. Changes to it trigger a hierarchy
        /// repaint, and ReGenBackBit uses it to choose the GPS line colour and whether to draw the
        /// GPS symbol.
        /// </summary>
        private bool oldGpsDataValid;
        /// <summary>
        /// Created in SetUp from the serial string. Until then it is null, so TimerTick,
        /// GetCurrent10NsTick, SyncInterface and the PPS radio handler all depend on SetUp having
        /// run.
        /// </summary>
        private ixtabex_com.sync.IMasterHub masterSI;
        /// <summary>
        /// Written on every tick from whether masterSI.Check threw; ModuleState reports an error
        /// while it is true.
        /// </summary>
        private bool checkError;

        /// <summary>
        /// Starts at 1 so the constructor's portInfo has one entry. ReReadPortData overwrites it
        /// with the device's port count, and ReGenBackBit sizes its path arrays and loops from it.
        /// </summary>
        private int numPorts = 1;

        /// <summary>
        /// One entry per downstream port. ReReadPortData replaces the whole array only when
        /// something differs, and ReGenBackBit fills the graph rectangle fields that its label pass
        /// then reads.
        /// </summary>
        private PortInfo[] portInfo;

        /// <summary>
        /// Filled with six fixed entries in the constructor; BuildSatPicture draws only from this
        /// array.
        /// </summary>
        private SatelliteInfo[] satellites;

        /// <summary>
        /// Time of the last tick that saw valid GPS data; the stale-data check in TimerTick
        /// measures from it.
        /// </summary>
        private DateTime lastGpsUpdate = DateTime.Now;

        private System.Drawing.Point[] hubCorners = new System.Drawing.Point[6]{
           new System.Drawing.Point(9,0), new System.Drawing.Point(91,0), new System.Drawing.Point(100,13),
           new System.Drawing.Point(100, 40), new System.Drawing.Point(0,40), new System.Drawing.Point(0,13)
         };

        /// <summary>
        /// Set by BuildMap once the page is written. Selecting the map tab rebuilds only while it
        /// is false, and a browser resize clears it.
        /// </summary>
        bool mapDrawn = false;
        /// <summary>
        /// Reused by BuildSatPicture while its size matches the picture box, and replaced when the
        /// size changes.
        /// </summary>
        Bitmap satBitmap = null;
        /// <summary>
        /// Holds the complete hierarchy drawing made by ReGenBackBit. Paint copies it instead of
        /// redrawing on every paint.
        /// </summary>
        Bitmap backBitmap = null;
        /// <summary>
        /// Intermediate image the same size as the picture: each paint draws backBitmap into it and
        /// then draws it onto the screen.
        /// </summary>
        Bitmap graphBitmap = null;
        /// <summary>
        /// Width and height used for the last regeneration. Paint returns early for sizes of zero
        /// or less, so -1 never matches a real size and forces ReGenBackBit on the next paint.
        /// </summary>
        Single oldgWidth = -1;
        Single oldgHeight = -1;
        /// <summary>
        /// Full-scale value of the delay gauge in nanoseconds. A module delay of 250 fills a
        /// quarter of the bar, and the scale labels run 1000, 800, … 0 from top to bottom.
        /// </summary>
        private double delayMaxNs = 1000.0;
        System.Drawing.Color moduleBlue = Color.CornflowerBlue;

        /// <summary>
        /// Samples plotted by debugSofGrph_Paint, which draws only the grid while this is null or
        /// holds fewer than ten values.
        /// </summary>
        List<uint> debugSofCntrList;

        #region form stuff
        /// <summary>
        /// Builds the controls, sizes the port array for the initial single port and fills the
        /// satellite table, all before the resize handlers are allowed to act.
        /// </summary>
        public module_master_hub()
        {
            InitializeComponent();
            this.shortTypeDescriptor = "Master Hub";

            // Gives ReReadPortData an existing array to compare against. When the device later
            // reports a different port count, the length test makes the first reread return true.
            portInfo = new PortInfo[numPorts];
            // SatelliteInfo is a struct, so the array already holds six default elements and each
            // field below is assigned in place without creating objects.
            satellites = new SatelliteInfo[6];
            satellites[0].iD_Num = 3;
            satellites[0].azimuth = 20;
            satellites[0].elevation = 10;
            satellites[0].strength = 70;
            satellites[0].tracking = true;

            satellites[1].iD_Num = 7;
            satellites[1].azimuth = 300;
            satellites[1].elevation = 20;
            satellites[1].strength = 20;
            satellites[1].tracking = false;

            satellites[2].iD_Num = 2;
            satellites[2].azimuth = 120;
            satellites[2].elevation = 30;
            satellites[2].strength = 65;
            satellites[2].tracking = true;

            satellites[3].iD_Num = 17;
            satellites[3].azimuth = 240;
            satellites[3].elevation = 40;
            satellites[3].strength = 90;
            satellites[3].tracking = true;

            satellites[4].iD_Num = 23;
            satellites[4].azimuth = 200;
            satellites[4].elevation = 50;
            satellites[4].strength = 30;
            satellites[4].tracking = true;

            satellites[5].iD_Num = 65;
            satellites[5].azimuth = 350;
            satellites[5].elevation = 60;
            satellites[5].strength = 55;
            satellites[5].tracking = false;

            // The designer gives panel3 a fixed 576 by 232 size. Docking it here lets the
            // hierarchy picture, which fills panel3, follow the tab's size, and a size change
            // causes regeneration in Paint.
            this.panel3.Dock = DockStyle.Fill;

            // From here on, resizing the browser or the satellite panel rebuilds those pictures.
            busyInitialising = false;
        }
        #endregion

        /// <summary>
        /// Binds the control to one device and returns false if the base setup fails or the link is
        /// not high speed. Even in that case the rest of the setup still runs.
        /// </summary>
        public override bool SetUp(ixtabex_com.sync.ISystem theSyncSystem, FbUsbTree.IUsbDev theUSBDev, Com.Ixtabex.MessageForm.MessageDelegate newMmessDelegate, ModChangedDelegate newConfigChangedDelegate)
        {
            // The base call runs first because the serial string, usbDev and messDelegate used
            // below are set up through it.
            bool result = base.SetUp(theSyncSystem, theUSBDev, newMmessDelegate, newConfigChangedDelegate);

            // The satellites tab is removed for every device, so after SetUp the satellites branch
            // of the tab-change handler is no longer reached through the tab strip.
            this.tabs.TabPages.Remove(tabSatellites);

            CommonSettings settings = CommonSettings.Instance;
            // The debug tab stays visible only when internal options are enabled in the shared
            // settings.
            if (settings.ShowInternalOptions == false)
            {
                this.tabs.TabPages.Remove(tabDebug);
            }

            masterSI = (ixtabex_com.sync.IMasterHub)this.syncSystem.Create(serialString);
            ixtabex_com.sync.DeviceSpeed speedTemp = ixtabex_com.sync.DeviceSpeed.NotPresent;
            // Reading Speed may throw. Any exception is treated as NotPresent, so it takes the
            // same path as a slow link: a message and a false result.
            try
            {
                speedTemp = masterSI.Speed;
            }
            catch
            {
                speedTemp = ixtabex_com.sync.DeviceSpeed.NotPresent;
            }
            if (speedTemp != ixtabex_com.sync.DeviceSpeed.HighSpeed)
            {
                if (this.messDelegate != null)
                {
                    this.messDelegate(this, "Not a High_Speed USB connection");
                }
                result = false;
            }
            // A new parser is made on each SetUp. The combo's designer items are replaced by the
            // types the parser reports, so combo indexes match the parser's own type numbering.
            gpsLib = new Modules.MasterHub.Gps.GPS();
            gpsSelCombo.Items.Clear();
            for (int i = 0; i < gpsLib.GpsCount; i++)
            {
                gpsSelCombo.Items.Add(gpsLib.GpsType(i));
            }

            isGPSDevice = serialString.Contains("GS");
            // GPS devices get white text boxes and parser type 1; other devices get greyed boxes
            // and type 0. Setting SelectedIndex raises the combo handler, which calls
            // gpsLib.SetGPSType, so gpsLib must already exist at this point.
            if (isGPSDevice)
            {
                this.latitudeText.BackColor = SystemColors.Window;
                this.longitudeText.BackColor = SystemColors.Window;
                this.altitudeText.BackColor = SystemColors.Window;
                this.GPSTimeText.BackColor = SystemColors.Window;
                this.UTCTimeText.BackColor = SystemColors.Window;
                this.LocalTimeText.BackColor = SystemColors.Window;
                this.utcOffsetText.BackColor = SystemColors.Window;
                this.gpsStatusText.BackColor = SystemColors.Window;
                this.gpsErrorsText.BackColor = SystemColors.Window;
                gpsSelCombo.SelectedIndex = 1;
            }
            else
            {
                this.latitudeText.BackColor = SystemColors.Control;
                this.longitudeText.BackColor = SystemColors.Control;
                this.altitudeText.BackColor = SystemColors.Control;
                this.GPSTimeText.BackColor = SystemColors.Control;
                this.UTCTimeText.BackColor = SystemColors.Control;
                this.LocalTimeText.BackColor = SystemColors.Control;
                this.utcOffsetText.BackColor = SystemColors.Control;
                this.gpsStatusText.BackColor = SystemColors.Control;
                this.gpsErrorsText.BackColor = SystemColors.Control;
                gpsSelCombo.SelectedIndex = 0;
            }
            // Calls the radio handler directly so the hardware gets the current PPS source, which
            // is BNC by default from the designer. This relies on masterSI being assigned above.
            ppsSourceBNCRadio_CheckedChanged(null, null);
            // GPS reception is enabled only for GPS devices. The stream returned by the following
            // GetGpsStream call is discarded.
            masterSI.GpsEnable(isGPSDevice);
            masterSI.GetGpsStream();

            // Loads the port table before the first paint, then forces regeneration with the -1
            // sizes.
            ReReadPortData();

            oldgWidth = -1;
            oldgHeight = -1;
            this.hierarchyPicture.Invalidate();
            return result;
        }

        #region section properties
        /// <summary>
        /// Reports an error only when the last Check in TimerTick threw; otherwise the module
        /// counts as running.
        /// </summary>
        public override ModState ModuleState
        {
            get
            {
                if (checkError)
                {
                    return ModState.modStateError;
                }
                return ModState.modStateRunning;
            }
        }

        /// <summary>
        /// Polls the device on each timer tick. It skips the display work when the control is
        /// hidden, unless updateAll is set, and it invalidates the hierarchy picture only when the
        /// ports or the GPS validity changed.
        /// </summary>
        public override void TimerTick(bool updateAll)
        {
            bool needRepaint = false;
            byte[] gpsStreamLocal;
            DateTime localTime;
            string tempString;
            int i;
            int j;
            // Guards against re-entry: if a previous tick is still inside, this one returns at
            // once. The flag is cleared at the end of the try block, or in the catch block if an
            // exception occurs.
            lock (this)
            {
                if (inTimerTick)
                {
                    return;
                }
                inTimerTick = true;
            }
            try
            {
                try
                {
                    // A failing Check is recorded, not propagated, so the rest of the tick still
                    // runs and ModuleState turns to error.
                    masterSI.Check();
                    checkError = false;
                }
                catch
                {
                    checkError = true;
                }
                // The field still refers to the debug page after SetUp removes it from the tabs,
                // so this call does not depend on whether the page is visible.
                if (this.tabDebug != null)
                {
                    mh_debug_TimerTick();
                }
                if (this.Visible || updateAll)
                {
                    // A true result means portInfo was replaced, and the picture must be rebuilt
                    // at the end of the tick.
                    if (this.ReReadPortData())
                    {
                        needRepaint = true;
                    }

                    // The byte stream is read before the PPS state. A null stream marks the
                    // parser's data as not valid instead of parsing.
                    gpsStreamLocal = masterSI.GetGpsStream();
                    if (masterSI.GpsPulsePresent())
                    {
                        this.ppsDetectedText.Text = "Yes";
                    }
                    else
                    {
                        this.ppsDetectedText.Text = "No";
                    }

                    if (gpsStreamLocal != null)
                    {
                        gpsLib.ParseData(gpsStreamLocal, gpsStreamLocal.Length);
                    }
                    else
                    {
                        gpsLib.ClearValid();
                    }
                    // Copies one parsed fix into the boxes. A change in validity since the last
                    // tick also requests a repaint, so the GPS line turns black.
                    if (gpsLib.GpsDataValid == true)
                    {
                        if (oldGpsDataValid != gpsLib.GpsDataValid)
                        {
                            oldGpsDataValid = gpsLib.GpsDataValid;
                            needRepaint = true;
                        }
                        lastGpsUpdate = DateTime.Now;
                        this.latitudeText.Text = gpsLib.LatitudeDeg.ToString("0.000");
                        this.longitudeText.Text = gpsLib.LongitudeDeg.ToString("0.000");
                        this.altitudeText.Text = gpsLib.Altitude.ToString("0");
                        this.GPSTimeText.Text = gpsLib.DateTime.ToString();
                        // UTC is the GPS time minus the reported offset in seconds; for example,
                        // 12:00:18 with an offset of 18 gives 12:00:00.
                        DateTime UTCTime = gpsLib.DateTime.Subtract(new TimeSpan(0, 0, gpsLib.UtcOffset));
                       
                        this.UTCTimeText.Text = UTCTime.ToString();
                        this.utcOffsetText.Text = gpsLib.UtcOffset.ToString("0");

                        // Local time comes from the UTC value through the machine's time zone. The
                        // label shows the daylight or standard zone name that applies to that
                        // local time.
                        localTime = TimeZone.CurrentTimeZone.ToLocalTime(UTCTime);
                        this.LocalTimeText.Text = localTime.ToString();
                        
                        if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(localTime) == true)
                        {
                            LocalTimeLabel.Text = TimeZone.CurrentTimeZone.DaylightName;
                        }
                        else
                        {
                            LocalTimeLabel.Text = TimeZone.CurrentTimeZone.StandardName;
                        }
                        // Status messages are joined with CRLF line breaks, and the box is
                        // assigned only when the joined text differs from what is already shown.
                        tempString = "";
                        for (i = 0; i < gpsLib.StatusMessages.Count; i++)
                        {
                            tempString += gpsLib.StatusMessages[i] + "\r\n";
                        }
                        if (this.gpsStatusText.Text != tempString)
                        {
                            this.gpsStatusText.Text = tempString;

                        }
                        tempString = "";
                        for (j = 0; j < gpsLib.ErrorMessages.Count; j++)
                        {
                            tempString += gpsLib.ErrorMessages[j] + "\r\n";
                        }
                        if (this.gpsErrorsText.Text != tempString)
                        {
                            this.gpsErrorsText.Text = tempString;

                        }
                        // The valid flag is cleared after use, so the next tick shows valid data
                        // only if new bytes parse successfully.
                        gpsLib.ClearValid();
                    }
                    // clear GPS data if no update
                    DateTime tstNow = DateTime.Now;
                    // The test uses the Seconds component of the span, 0 to 59; for example, 7 s
                    // gives 7 and passes, while 65 s gives 5 and does not. The fields are cleared
                    // only if latitude still shows text and the remembered validity differs from
                    // the parser's current flag.
                    TimeSpan elapsedTime = tstNow.Subtract(lastGpsUpdate);
                    if ((elapsedTime.Seconds > 5)
                        && (latitudeText.Text != "")
                        && (oldGpsDataValid != gpsLib.GpsDataValid))
                    {
                        oldGpsDataValid = gpsLib.GpsDataValid;
                        needRepaint = true;
                        this.latitudeText.Text = "";
                        this.longitudeText.Text = "";
                        this.altitudeText.Text = "";
                        this.GPSTimeText.Text = "";
                        this.UTCTimeText.Text = "";
                        this.utcOffsetText.Text = "";
                        this.gpsStatusText.Text = "";
                        this.gpsErrorsText.Text = "";
                    }

                    // Updates the port colour in the device tree from ModuleState, which reflects
                    // this tick's Check result.
                    RefreshStatusIndicators();
                }
                // Normal exit: the flag is released under the same lock used to set it.
                lock (this)
                {
                    inTimerTick = false;
                }
            }
            catch (Exception e)
            {
                // Any exception in the tick is reported through the message delegate with its full
                // text, and the re-entry flag is cleared so later ticks can run.
                if (messDelegate != null)
                {
                    messDelegate(this, "TimerTick:-" + e.ToString());
                }
                inTimerTick = false;
            }
            // The repaint request comes after the guard is released. Resetting the sizes to -1
            // forces Paint to call ReGenBackBit instead of reusing the old back image.
            if (needRepaint == true)
            {
                oldgWidth = -1;
                oldgHeight = -1;
                this.hierarchyPicture.Invalidate();
            }
        }

        /// <summary>
        /// A file name pattern with a wildcard, for locating this device's manual.
        /// </summary>
        public static string UserManualFileName
        {
            get
            {
                return "Maestro Hub - Users Manual*.pdf";
            }
        }

        /// <summary>
        /// This module always reports itself as not delay-capable with zero delay. A hub reading
        /// this module through ReReadPortData therefore draws it as a plain symbol, without a
        /// gauge.
        /// </summary>
        public override bool SyncDelayCapable
        {
            get
            {
                return false;
            }
        }

        public override double SyncDelayTime
        {
            get
            {
                return 0.0;
            }
        }
        #endregion
        /// <summary>
        /// Lets other code request a port reread outside the timer; the picture is rebuilt only if
        /// ReReadPortData found a change.
        /// </summary>
        public void UpdatePorts()
        {
            if (this.ReReadPortData())
            {
                oldgWidth = -1;
                oldgHeight = -1;
                this.hierarchyPicture.Invalidate();
            }
        }

        /// <summary>
        /// Passes the device's current time counter straight through from masterSI, so SetUp must
        /// have run.
        /// </summary>
        public override ulong GetCurrent10NsTick()
        {
            return this.masterSI.GetCurrentTime();
        }

        /// <summary>
        /// Exposes the device interface created in SetUp; it is null before that.
        /// </summary>
        public ixtabex_com.sync.IMasterHub SyncInterface
        {
            get
            {
                return this.masterSI;
            }
        }

        public bool LoadFPGA(byte[] theNewFPGA)
        {
            return true;
        }

        #region data refresh
        /// <summary>
        /// The graph fields hold the label and gauge rectangle that ReGenBackBit computes. The
        /// remaining fields come from ReReadPortData, and only those are compared when deciding on
        /// a redraw.
        /// </summary>
        struct PortInfo
        {
            public int graphX;
            public int graphY;
            public int graphWidth;
            public int graphHeight;
            public bool isEmpty;
            public bool isIxtabex;
            public string descriptor;
            public string name;
            public bool syncDelayCapable;
            public double syncDelayTimeNs;
        };

        /// <summary>
        /// Angles are in degrees (converted with PI/180), and strength is a percentage of the plot
        /// radius (divided by 100).
        /// </summary>
        struct SatelliteInfo
        {
            public int iD_Num;
            public int azimuth;
            public int elevation;
            public int strength;
            public bool tracking;
        };

        /// <summary>
        /// Geometry for one connection: the rectangle of the symbol, and four Bezier points running
        /// from below the symbol (start) to a hub socket (end).
        /// </summary>
        struct ConnLineStruct
        {
            public int imageX;
            public int imageY;
            public int imageWidth;
            public int imageHeight;
            public Point start;
            public Point mid1;
            public Point mid2;
            public Point end;
            public System.Drawing.Color lineColour;
        };

        // read the array of USB ports and the modules connected to them
        // mark any changes with the redraw flag, let the caller redo the picture if required
        // conditionals used to only redraw if there are changes
        private bool ReReadPortData()
        {
            // numPorts is updated even when nothing else changed; ReGenBackBit relies on it
            // matching portInfo's length.
            numPorts = this.usbDev.PortCount();
            PortInfo[] newPortInfo = new PortInfo[numPorts];
            for (int j = 0; j < newPortInfo.Length; j++)
            {
                // A null device means an empty port. Empty entries keep a null descriptor, so the
                // label pass in ReGenBackBit skips them.
                IUsbDev whichDev = this.usbDev.Port(j);
                if (whichDev != null)
                {
                    newPortInfo[j].isEmpty = false;
                    newPortInfo[j].syncDelayCapable = false;
                    newPortInfo[j].syncDelayTimeNs = 0.0;
                    // A non-module device is labelled with its own text. A module_base replaces
                    // that with its type descriptor and user name, and it also supplies the delay
                    // data.
                    newPortInfo[j].descriptor = whichDev.Text();
                    newPortInfo[j].name = "";
                    newPortInfo[j].isIxtabex = false;
                    if (whichDev.RefObject() is module_base)
                    {
                        newPortInfo[j].isIxtabex = true;
                        module_base mod = (module_base)whichDev.RefObject();
                        newPortInfo[j].name = mod.UserName;
                        newPortInfo[j].descriptor = mod.ShortTypeDescriptor;
                        newPortInfo[j].syncDelayCapable = mod.SyncDelayCapable;
                        // The delay is scaled by 1e9; for example, 0.00000025 becomes 250, drawn
                        // as "250.0 nS" and as a quarter-full gauge.
                        newPortInfo[j].syncDelayTimeNs = mod.SyncDelayTime * 1000000000.0;
                    }
                }
                else
                {
                    newPortInfo[j].isEmpty = true;
                }
            }
            bool redraw = false;
            // A different port count always redraws. Otherwise any differing descriptive field on
            // any port does, with the delay compared as an exact double.
            if (newPortInfo.Length != portInfo.Length)
            {
                redraw = true;
            }
            else
            {
                for (int i = 0; i < portInfo.Length; i++)
                {
                    if ((this.portInfo[i].isEmpty != newPortInfo[i].isEmpty)
                        || (this.portInfo[i].syncDelayCapable != newPortInfo[i].syncDelayCapable)
                        || (this.portInfo[i].syncDelayTimeNs != newPortInfo[i].syncDelayTimeNs)
                        || (this.portInfo[i].descriptor != newPortInfo[i].descriptor)
                        || (this.portInfo[i].name != newPortInfo[i].name)
                        || (this.portInfo[i].isIxtabex != newPortInfo[i].isIxtabex))
                    {
                        redraw = true;
                    }
                }
            }
            if (redraw)
            {
                // The array is replaced only on change. When nothing changes, the graph rectangles
                // from the last ReGenBackBit are kept, which the label pass needs; a new array
                // starts with zeroed rectangles until the forced regeneration fills them.
                this.portInfo = newPortInfo;
            }
            return redraw;
        }


        #endregion
        #region graph generation

        /// <summary>
        /// The map is built on the first visit to its tab, or again after a resize cleared
        /// mapDrawn. The satellite picture is redrawn on every visit.
        /// </summary>
        private void tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.tabs.SelectedTab == this.tabMap)
            {
                if (mapDrawn == false)
                {
                    BuildMap();
                }
            }
            else if (this.tabs.SelectedTab == this.tabSatellites)
            {
                BuildSatPicture();
            }
        }

        /// <summary>
        /// Sets this port's colour in the device tree to red on error and to the window colour
        /// otherwise, writing only when the colour differs.
        /// </summary>
        public void RefreshStatusIndicators()
        {
            
            if (this.ModuleState == ModState.modStateError)
            {
                if (usbDev.BackColour() != Color.Red)
                {
                    usbDev.SetBackColour(Color.Red);
                }
            }
            else
            {
                if (usbDev.BackColour() != System.Drawing.SystemColors.Window)
                {
                    usbDev.SetBackColour(System.Drawing.SystemColors.Window);
                }
            }
            }

        /// <summary>
        /// Writes an HTML map page centred on the shown position into the temp folder and loads it
        /// into the browser. With an empty latitude box it does nothing and leaves mapDrawn false,
        /// so a later visit tries again.
        /// </summary>
        private void BuildMap()
        {
            if (this.latitudeText.Text != "")
            {
                // The boxes were formatted in the current culture, so they are parsed back with it
                // and rewritten with a dot for the page script; for example, "51,500" under a
                // comma culture becomes "51.500".
                System.String latString = Double.Parse(this.latitudeText.Text, System.Globalization.CultureInfo.CurrentCulture).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
                System.String longString = Double.Parse(this.longitudeText.Text, System.Globalization.CultureInfo.CurrentCulture).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
                // The same temp.html is overwritten on every build.
                System.String mapFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "temp.html");
                System.IO.StreamWriter theFile = new System.IO.StreamWriter(mapFile);
                theFile.WriteLine("<!DOCTYPE html PUBLIC " + '"' + "-//W3C//DTD XHTML 1.0 Strict//EN" + '"');
                theFile.WriteLine('"' + "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd" + '"' + ">");
                theFile.WriteLine("<html xmlns=" + '"' + "http://www.w3.org/1999/xhtml" + '"' + ">");

                theFile.WriteLine("<head>");
                theFile.WriteLine("<meta http-equiv=" + '"' + "content-type" + '"' + "content=" + '"' + "text/html; charset=utf-8" + '"' + "/>");

                theFile.WriteLine("<title>Google Maps JavaScript API Example</title>");
                theFile.WriteLine("<script src=" + '"' + "http://maps.google.com/maps?file=api&amp;v=2" + '"');
                theFile.WriteLine("            type=" + '"' + "text/javascript" + '"' + "></script>");

                theFile.WriteLine("    <script type=" + '"' + "text/javascript" + '"' + ">");
                theFile.WriteLine("    //<![CDATA[");
                theFile.WriteLine("      function createMarker(point,html) {");
                theFile.WriteLine("        var marker = new GMarker(point);");
                theFile.WriteLine("        GEvent.addListener(marker, " + '"' + "click" + '"' + ", function() {");
                theFile.WriteLine("          marker.openInfoWindowHtml(html);");
                theFile.WriteLine("        });");
                theFile.WriteLine("        return marker;");
                theFile.WriteLine("      }");
                theFile.WriteLine("    function load() {");
                theFile.WriteLine("      if (GBrowserIsCompatible()) {");
                theFile.WriteLine("        var map = new GMap2(document.getElementById(" + '"' + "map" + '"' + "), {mapTypes:[G_HYBRID_TYPE]});");
                theFile.WriteLine("	map.addControl(new GLargeMapControl());");
                // The latitude and longitude strings are the text box values, written with three
                // decimals and a dot as the decimal separator.
                theFile.WriteLine("        map.setCenter(new GLatLng(" + latString + ", " + longString + "), 3);");
                theFile.WriteLine("      }");
                theFile.WriteLine("      var point = new GLatLng(" + latString + ", " + longString + ");");
                theFile.WriteLine("      var marker = createMarker(point,'<div style=" + '"' + "width:160px" + '"' + "><a href=" + '"' + "http://www.ixtabex.com" + '"' + ">MasterHub</a> is here!</div>')");
                theFile.WriteLine("      map.addOverlay(marker);");
                theFile.WriteLine("    }");
                theFile.WriteLine("    //]]>");
                theFile.WriteLine("    </script>");
                theFile.WriteLine("  </head>");

                theFile.WriteLine("  <body onload=" + '"' + "load()" + '"' + " onunload=" + '"' + "GUnload()" + '"' + ">");
                // The map area is the browser size minus margins; for example, a 759 by 416
                // browser gives 719 by 381 pixels.
                theFile.WriteLine("    <div id=" + '"' + "map" + '"' + " style=" + '"' + "width: " + (this.webBrowser2.Width - 40).ToString() + "px; height: " + (this.webBrowser2.Height - 35).ToString() + "px" + '"' + "></div>");
                theFile.WriteLine("  </body>");
                theFile.WriteLine("</html>");
                theFile.Close();
                // The browser loads the file through a file URI built from the path. mapDrawn is
                // set only after the page is written and loaded.
                webBrowser2.Navigate(new System.Uri(mapFile));
                mapDrawn = true;
            }
        }

        /// <summary>
        /// Shows the satellite table as list rows and as a polar plot. List rows are added or
        /// removed until the count matches the array, and each new row gets four subitems so
        /// indexes 1 to 4 exist.
        /// </summary>
        private void BuildSatPicture()
        {
            while (satListView.Items.Count > satellites.Length)
            {
                satListView.Items.Remove(this.satListView.Items[satListView.Items.Count - 1]);
            }
            while (satListView.Items.Count < satellites.Length)
            {
                satListView.Items.Add(new ListViewItem());
                this.satListView.Items[this.satListView.Items.Count - 1].SubItems.Add("");
                this.satListView.Items[this.satListView.Items.Count - 1].SubItems.Add("");
                this.satListView.Items[this.satListView.Items.Count - 1].SubItems.Add("");
                this.satListView.Items[this.satListView.Items.Count - 1].SubItems.Add("");
            }
            for (int i = 0; i < satellites.Length; i++)
            {
                (this.satListView.Items[i]).Text = satellites[i].iD_Num.ToString();
                if (satellites[i].tracking)
                {
                    (this.satListView.Items[i]).SubItems[1].Text = "Yes";
                }
                else
                {
                    (this.satListView.Items[i]).SubItems[1].Text = "No";
                }
                (this.satListView.Items[i]).SubItems[2].Text = satellites[i].strength.ToString("#0");
                (this.satListView.Items[i]).SubItems[3].Text = satellites[i].elevation.ToString("#0");
                (this.satListView.Items[i]).SubItems[4].Text = satellites[i].azimuth.ToString("#0");
            }

            // The bitmap is kept across calls and recreated only when the picture box size
            // differs.
            if ((satBitmap == null) || (satBitmap.Width != satPictureBox.Width) || (satBitmap.Height != satPictureBox.Height))
            {
                satBitmap = new Bitmap(satPictureBox.Width, satPictureBox.Height);
            }

            Graphics satGraph = Graphics.FromImage(satBitmap);

            int middleX = satBitmap.Width / 2;
            int middleY = satBitmap.Height / 2;
            // The plot circle uses 45% of the smaller side; for example, 487 by 412 gives a radius
            // of 185, and the satellite dots get 8% of that, which is 14.
            int radius = (int)(Math.Min(satBitmap.Width, satBitmap.Height) * 0.45);

            Pen silverPen = new Pen(Color.Silver, 1.0f);
            Pen bluePen = new Pen(Color.Blue, 1.0f);
            Pen greenPen = new Pen(Color.Green, 6.0f);
            Pen redPen = new Pen(Color.Red, 6.0f);
            SolidBrush whiteBrush = new SolidBrush(Color.White);
            SolidBrush blueBrush = new SolidBrush(Color.Blue);

            Font TimesRom8 = new Font("Arial", 10);
            //clear the graph area
            satGraph.Clear(Color.White);
            satGraph.DrawEllipse(silverPen, middleX - radius, middleY - radius, radius * 2, radius * 2);
            //set up location
            int dotRadius = (int)(radius * 0.08);

            // Each satellite gets a full-radius grey spoke along its azimuth. X adds the sine and
            // Y adds the cosine, so 0 degrees points straight down (screen Y grows downward) and
            // 90 degrees points right.
            for (int j = 0; j < satellites.Length; j++)
            {
                int lineX = middleX + (int)(Math.Sin(satellites[j].azimuth * Math.PI / 180.0) * radius);
                int lineY = middleY + (int)(Math.Cos(satellites[j].azimuth * Math.PI / 180.0) * radius);
                satGraph.DrawLine(silverPen, middleX, middleY, lineX, lineY);
                if (satellites[j].tracking)
                {
                    // Tracked satellites get a thick overlay whose length is strength percent of
                    // the radius: 70 with radius 185 gives 129 pixels. Values above 30 draw green,
                    // and 30 or below draw red.
                    lineX = middleX + (int)(Math.Sin(satellites[j].azimuth * Math.PI / 180.0) * radius * satellites[j].strength / 100.0);
                    lineY = middleY + (int)(Math.Cos(satellites[j].azimuth * Math.PI / 180.0) * radius * satellites[j].strength / 100.0);
                    if (satellites[j].strength > 30)
                    {
                        satGraph.DrawLine(greenPen, middleX, middleY, lineX, lineY);
                    }
                    else
                    {
                        satGraph.DrawLine(redPen, middleX, middleY, lineX, lineY);
                    }
                }
            }
            for (int j = 0; j < satellites.Length; j++)
            {
                // The distance from the centre is radius times cos(elevation): 0 degrees sits on
                // the rim, 60 degrees at half the radius, and 90 degrees at the centre.
                int pixelX = middleX + (int)(Math.Sin(satellites[j].azimuth * Math.PI / 180.0) * radius * Math.Cos(satellites[j].elevation * Math.PI / 180.0));
                int pixelY = middleY + (int)(Math.Cos(satellites[j].azimuth * Math.PI / 180.0) * radius * Math.Cos(satellites[j].elevation * Math.PI / 180.0));
                String locLabel = satellites[j].iD_Num.ToString();
                // The number is centred on its dot using the measured text size, shifted a couple
                // of pixels right and one down.
                int locLeft = (int)(pixelX - satGraph.MeasureString(locLabel, TimesRom8).Width / 2) + 2;
                int locTop = (int)(pixelY - satGraph.MeasureString(locLabel, TimesRom8).Height / 2) + 1;
                // Tracked satellites are drawn as filled blue dots with white numbers; the others
                // are blue outlines with blue numbers on white.
                if (satellites[j].tracking)
                {
                    satGraph.FillEllipse(blueBrush, pixelX - dotRadius, pixelY - dotRadius, dotRadius * 2, dotRadius * 2);
                    satGraph.DrawString(locLabel, TimesRom8, whiteBrush, locLeft, locTop);
                }
                else
                {
                    satGraph.FillEllipse(whiteBrush, pixelX - dotRadius, pixelY - dotRadius, dotRadius * 2, dotRadius * 2);
                    satGraph.DrawEllipse(bluePen, pixelX - dotRadius, pixelY - dotRadius, dotRadius * 2, dotRadius * 2);
                    satGraph.DrawString(locLabel, TimesRom8, blueBrush, locLeft, locTop);
                }

            }
            // The finished bitmap is assigned as the picture box image. Because the same bitmap
            // object is reused, later draws change what the box shows.
            satPictureBox.Image = satBitmap;
        }


        /// <summary>
        /// A resize always marks the map as stale, but it rebuilds immediately only while the
        /// browser is visible. Otherwise the next tab visit rebuilds it.
        /// </summary>
        private void webBrowser2_Resize(object sender, EventArgs e)
        {
            if (busyInitialising)
            {
                return;
            }
            mapDrawn = false;
            if (webBrowser2.Visible)
            {
                BuildMap();
            }
        }

        /// <summary>
        /// Redraws the satellite plot to the panel's new size once construction has finished.
        /// </summary>
        private void panel2_Resize(object sender, EventArgs e)
        {
            if (busyInitialising)
            {
                return;
            }
            BuildSatPicture();
        }

        /// <summary>
        /// Regenerates the back image only when the size changed, when a caller forced it with -1,
        /// or when a bitmap is missing. Otherwise each paint just copies backBitmap through
        /// graphBitmap to the screen.
        /// </summary>
        private void hierarchyPicture_Paint(object sender, PaintEventArgs e)
        {
            Single newGraphWidth = hierarchyPicture.Width;
            Single newGraphHeight = hierarchyPicture.Height;
            if (!hierarchyPicture.Visible || (newGraphWidth <= 0) || (newGraphHeight <= 0))
            {
                return;
            }
            bool resizeGraphic = (oldgWidth != newGraphWidth) || (oldgHeight != newGraphHeight) || (graphBitmap == null) || (backBitmap == null);
            if (resizeGraphic == true)
            {
                // The picture's Graphics supplies the screen resolution for the new bitmaps made
                // from it.
                Graphics zeroGraph = hierarchyPicture.CreateGraphics();
                ReGenBackBit((int)newGraphWidth, (int)newGraphHeight, zeroGraph);
                graphBitmap = new Bitmap((int)newGraphWidth, (int)newGraphHeight, zeroGraph);
                oldgWidth = newGraphWidth;
                oldgHeight = newGraphHeight;
            }
            Graphics hierarchyGraphic = Graphics.FromImage(graphBitmap);
            hierarchyGraphic.DrawImage(backBitmap, 0, 0);
            e.Graphics.DrawImage(graphBitmap, 0, 0);
        }

        /// <summary>
        /// Draws the whole hierarchy into a new backBitmap and stores each port's label/gauge
        /// rectangle in portInfo. A zero size or a missing Graphics leaves backBitmap null.
        /// </summary>
        private void ReGenBackBit(int theX, int theY, Graphics theGraphic)
        {
            if ((theX <= 0) || (theY <= 0) || (theGraphic == null))
            {
                backBitmap = null;
                return;
            }
            backBitmap = new Bitmap(theX, theY, theGraphic);
            Graphics backGraph = Graphics.FromImage(backBitmap);
            //
            // Clear
            //
            backGraph.Clear(Color.White);
            //
            // connections between system modules
            //
            ConnLineStruct[] pathPoint;
            //
            // work out connection paths
            //
            if (isGPSDevice == true)
            {
                // There is one path per port, plus a final path for the GPS receiver on GPS
                // devices.
                pathPoint = new ConnLineStruct[numPorts + 1];
            }
            else
            {
                pathPoint = new ConnLineStruct[numPorts];
            }
            //
            // geometry for the hub
            //
            Image hubImage;
            if (isGPSDevice == true)
            {
                hubImage = this.hubImages.Images["Maestro-GS"];
            }
            else
            {
                hubImage = this.hubImages.Images["Maestro-iS"];
            }
            Double hubX;
            Double hubY;
            int hubLeft;
            int hubTop;
            // When the picture is relatively wider than the hub image, the hub height is 30% of
            // the picture height; otherwise its width is 40% of the picture width. Either way it
            // is centred 10 px above the bottom. For example, with 572 by 228 and a 200 by 80
            // image, 2.86 > 2.85 gives hubY 68.4, hubX 171, left 200 and top 149.
            if ((Double)theX / hubImage.Width > (Double)theY / hubImage.Height)
            {
                hubY = theY * 0.3;
                hubX = hubY / hubImage.Height * hubImage.Width;
                hubLeft = (int)((theX - hubX) / 2);
                hubTop = (int)(theY - hubY - 10);
            }
            else
            {
                hubX = theX * 0.4;
                hubY = hubX / hubImage.Width * hubImage.Height;
                hubLeft = (int)((theX - hubX) / 2);
                hubTop = (int)(theY - hubY - 10);
            }
            for (int i = 0; i < numPorts; i++)
            {
                // Sockets are spaced an eighth of the hub width apart, starting a sixteenth in,
                // and a tenth of the way down. Port i from the left is stored at index
                // numPorts-1-i, so index 0 is the rightmost socket.
                pathPoint[numPorts - 1 - i].end.X = (int)(hubLeft + (hubX * i / 8.0) + (hubX / 16.0));
                pathPoint[numPorts - 1 - i].end.Y = (int)(hubTop + (hubY / 10.0));
            }
            if (isGPSDevice == true)
            {
                // The GPS connection ends at 90% across the hub's top edge.
                pathPoint[numPorts].end.X = (int)(hubLeft + (hubX * 0.9));
                pathPoint[numPorts].end.Y = (int)hubTop;
            }
            backGraph.DrawImage(hubImage, new Rectangle(hubLeft, hubTop, (int)hubX, (int)hubY));
            //
            // calculate the colums for the slots
            //
            // work out the maximum size
            double usbX = 0.0;
            double usbY = 0.0;
            int usbLeft = 0;
            int usbGap = 0;
            Double columnSize;
            //
            // work out if the maximum is dependant on the x or y size of the picture space
            //
            if (((Double)theX / (moduleImages.ImageSize.Width * pathPoint.Length * 2)) > ((Double)theY / moduleImages.ImageSize.Height))
            {
                // The width is split into one column per path, each two symbol widths wide.
                // Integer division applies to theX/(Length*2) and to columnSize. For example, with
                // 572 px, 4 paths and a 16 by 16 image size, the else branch gives usbX 71, usbY
                // 71, usbGap 52, usbLeft 36 and columnSize 143.
                usbY = (Double)hubTop / 2;
                usbGap = (int)((hubTop - usbY) * 2.0 / 3.0);
                usbX = usbY / moduleImages.ImageSize.Height * moduleImages.ImageSize.Width;
                usbLeft = (int)(((theX / pathPoint.Length) - usbX) / 2);
                columnSize = (theX / pathPoint.Length);
            }
            else
            {
                usbX = theX / (pathPoint.Length * 2);
                usbY = usbX / moduleImages.ImageSize.Width * moduleImages.ImageSize.Height;
                usbGap = (int)((hubTop - usbY) * 2.0 / 3.0);
                usbLeft = (int)(((theX / pathPoint.Length) - usbX) / 2);
                columnSize = (theX / pathPoint.Length);
            }
            for (int i = 0; i < numPorts; i++)
            {
                // Each curve starts at the horizontal centre of its symbol, at the symbol's bottom
                // edge; for the first column this is 36 + 35.5 = 71 px.
                pathPoint[numPorts - 1 - i].start.X = (int)(usbLeft + ((Double)columnSize * i) + (usbX / 2.0));
                pathPoint[numPorts - 1 - i].start.Y = (int)((Double)usbGap + usbY);
                //
                // only display graph if it is switched on, othewise just show the USB port
                //
                if ((portInfo[numPorts - 1 - i].isEmpty == false) && (portInfo[numPorts - 1 - i].isIxtabex == true) && (portInfo[numPorts - 1 - i].syncDelayCapable == true))
                {
                    pathPoint[numPorts - 1 - i].imageX = (int)(usbLeft + (columnSize * i));
                    pathPoint[numPorts - 1 - i].imageY = 10;
                    pathPoint[numPorts - 1 - i].imageWidth = (int)usbX;
                    pathPoint[numPorts - 1 - i].imageHeight = (int)usbY;
                    this.portInfo[numPorts - 1 - i].graphX = (int)(usbLeft + (columnSize * i));
                    this.portInfo[numPorts - 1 - i].graphY = pathPoint[numPorts - 1 - i].imageY + pathPoint[numPorts - 1 - i].imageHeight;
                    this.portInfo[numPorts - 1 - i].graphWidth = (int)usbX;
                    this.portInfo[numPorts - 1 - i].graphHeight = (int)(usbGap + usbY - this.portInfo[numPorts - 1 - i].graphY);
                }
                else
                {
                    pathPoint[numPorts - 1 - i].imageX = (int)(usbLeft + (columnSize * i));
                    pathPoint[numPorts - 1 - i].imageY = usbGap;
                    pathPoint[numPorts - 1 - i].imageWidth = (int)usbX;
                    pathPoint[numPorts - 1 - i].imageHeight = (int)usbY;
                    this.portInfo[numPorts - 1 - i].graphX = (int)(usbLeft + (columnSize * i));
                    this.portInfo[numPorts - 1 - i].graphY = 10;
                    this.portInfo[numPorts - 1 - i].graphWidth = (int)usbX;
                    this.portInfo[numPorts - 1 - i].graphHeight = (int)(usbGap - this.portInfo[numPorts - 1 - i].graphY);
                }
                // Empty ports get silver curves and occupied ports get black.
                if (portInfo[numPorts - 1 - i].isEmpty == true)
                {
                    pathPoint[numPorts - 1 - i].lineColour = Color.Silver;
                }
                else
                {
                    pathPoint[numPorts - 1 - i].lineColour = Color.Black;
                }
            }
            if (isGPSDevice == true)
            {
                // The GPS symbol takes the column after the last port, and its curve is black only
                // while the last seen GPS data was valid.
                pathPoint[numPorts].start.X = (int)(usbLeft + ((Double)columnSize * numPorts) + (usbX / 2.0));
                pathPoint[numPorts].start.Y = (int)(usbGap + usbY);
                if (oldGpsDataValid == true)
                {
                    pathPoint[numPorts].lineColour = Color.Black;
                }
                else
                {
                    pathPoint[numPorts].lineColour = Color.Silver;
                }
                pathPoint[numPorts].imageX = (int)(usbLeft + (columnSize * numPorts));
                pathPoint[numPorts].imageY = (int)usbGap;
                pathPoint[numPorts].imageWidth = (int)usbX;
                pathPoint[numPorts].imageHeight = (int)usbY;
            }
            // The horizontal run of the curves sits 60% of the way from the first path's start
            // down to its end.
            int middle = (int)(((pathPoint[0].end.Y - pathPoint[0].start.Y) * 0.6) + (pathPoint[0].start.Y));
            // Paths are paired from both ends inward, each pair 10 px higher than the one outside
            // it, so nested curves don't cross. With 5 paths, 0 and 4 sit at middle, 1 and 3 at
            // middle-10, and the odd centre path 2 at middle-20.
            for (int i = 0; i < pathPoint.Length / 2; i++)
            {
                pathPoint[i].mid1.X = pathPoint[i].start.X;
                pathPoint[i].mid1.Y = middle - (i * 10);
                pathPoint[i].mid2.Y = pathPoint[i].mid1.Y;
                pathPoint[i].mid2.X = pathPoint[i].end.X;
                pathPoint[pathPoint.Length - 1 - i].mid1.X = pathPoint[pathPoint.Length - 1 - i].start.X;
                pathPoint[pathPoint.Length - 1 - i].mid1.Y = middle - (i * 10);
                pathPoint[pathPoint.Length - 1 - i].mid2.Y = pathPoint[pathPoint.Length - 1 - i].mid1.Y;
                pathPoint[pathPoint.Length - 1 - i].mid2.X = pathPoint[pathPoint.Length - 1 - i].end.X;
            }
            if ((pathPoint.Length % 2) != 0)
            {
                int anch = (int)Math.Floor(pathPoint.Length / 2.0);
                pathPoint[anch].mid1.X = pathPoint[anch].start.X;
                pathPoint[anch].mid1.Y = middle - (anch * 10);
                pathPoint[anch].mid2.Y = pathPoint[anch].mid1.Y;
                pathPoint[anch].mid2.X = pathPoint[anch].end.X;
            }
            // Occupied ports show a module or plain USB symbol at 95% of the cell size. The four
            // points make one cubic Bezier, so mid1 and mid2 act as control points and the curve
            // does not pass through them.
            for (int i = 0; i < numPorts; i++)
            {
                // only display image if connected, or switching on draw grap 
                if ((portInfo[i].isEmpty == false))
                {
                    if (portInfo[i].isIxtabex == true)
                    {
                        backGraph.DrawImage(moduleImages.Images["USBinSyncSymbol"], new Rectangle(pathPoint[i].imageX, pathPoint[i].imageY, (int)(pathPoint[i].imageWidth * 0.95), (int)(pathPoint[i].imageHeight * 0.95)));
                    }
                    else
                    {
                        backGraph.DrawImage(moduleImages.Images["USBsymbol"], new Rectangle(pathPoint[i].imageX, pathPoint[i].imageY, (int)(pathPoint[i].imageWidth * 0.95), (int)(pathPoint[i].imageHeight * 0.95)));
                    }
                }
                Point[] pathArray = {new Point(pathPoint[i].start.X,pathPoint[i].start.Y),
                                            new Point(pathPoint[i].mid1.X,pathPoint[i].mid1.Y),
                                            new Point(pathPoint[i].mid2.X,pathPoint[i].mid2.Y),
                                            new Point(pathPoint[i].end.X,pathPoint[i].end.Y),
                                       };
                backGraph.DrawBeziers(new Pen(pathPoint[i].lineColour, 3), pathArray);
            }
            // The GPS curve is always drawn, while its symbol appears only when the last seen GPS
            // data was valid.
            if (isGPSDevice == true)
            {
                int i = pathPoint.Length - 1;
                if (oldGpsDataValid == true)
                {
                    backGraph.DrawImage(moduleImages.Images["GPS_Symbol"], new Rectangle(pathPoint[i].imageX, pathPoint[i].imageY, pathPoint[i].imageWidth, pathPoint[i].imageHeight));
                }
                Point[] pathArray = {new Point(pathPoint[i].start.X,pathPoint[i].start.Y),
                                            new Point(pathPoint[i].mid1.X,pathPoint[i].mid1.Y),
                                            new Point(pathPoint[i].mid2.X,pathPoint[i].mid2.Y),
                                            new Point(pathPoint[i].end.X,pathPoint[i].end.Y),
                                       };
                backGraph.DrawBeziers(new Pen(pathPoint[i].lineColour, 3), pathArray);
            }
            //
            // labels
            //
            Font TimesRom10 = new Font("Times New Roman", 10);
            Font TimesRom9 = new Font("Times New Roman", 9);
            SolidBrush darkBr = new SolidBrush(Color.Gray);
            SolidBrush ligthBr = new SolidBrush(Color.Silver);
            SolidBrush blueBrush = new SolidBrush(Color.Blue);
            // Labels are drawn only for ports that have a descriptor, which excludes empty ports.
            for (int i = 0; i < numPorts; i++)
            {
                if ((portInfo[i].descriptor != null) && (portInfo[i].descriptor != ""))
                {
                    if ((portInfo[i].isIxtabex == true) && (portInfo[i].syncDelayCapable == true))
                    {
                        // With a -90 degree rotation, drawing at (-tTop, tLeft) lands at (tLeft,
                        // tTop) on the picture, and the text runs upward along the gauge's left
                        // side; the transform is reset before the next text.
                        backGraph.RotateTransform(-90);
                        int tLeft = this.portInfo[i].graphX;
                        int tTop = this.portInfo[i].graphY + this.portInfo[i].graphHeight - (TimesRom10.Height * 3);
                        backGraph.DrawString("Propagation delay", TimesRom10, darkBr, -tTop, tLeft);
                        backGraph.ResetTransform();
                        // Three lines sit at the bottom of the graph area: the delay in
                        // nanoseconds, the descriptor clipped to the column width, and the user
                        // name in a smaller font.
                        backGraph.DrawString(this.portInfo[i].syncDelayTimeNs.ToString("#0.0") + " nS", TimesRom10, darkBr, new Point(this.portInfo[i].graphX, this.portInfo[i].graphY + this.portInfo[i].graphHeight - (TimesRom10.Height * 3)));
                        backGraph.DrawString(this.portInfo[i].descriptor, TimesRom10, darkBr, new Rectangle(this.portInfo[i].graphX, this.portInfo[i].graphY + this.portInfo[i].graphHeight - (TimesRom10.Height * 2), (int)columnSize, TimesRom10.Height));
                        backGraph.DrawString(this.portInfo[i].name, TimesRom9, darkBr, new Point(this.portInfo[i].graphX, this.portInfo[i].graphY + this.portInfo[i].graphHeight - (TimesRom10.Height)));

                        //
                        // now the half circle graph here
                        //
                        int halfCircleSize = (int)(portInfo[i].graphWidth / 3.0);
                        // The gauge is a third of the graph width wide, placed right of the
                        // rotated label. rectSpace is the area height minus the gauge width and
                        // three text lines, and the blue height is the delay's share of
                        // delayMaxNs; for example, 200 px and 250 ns give 50 px.
                        int halfCircleX = portInfo[i].graphX + TimesRom10.Height + 1;
                        int rectSpace = portInfo[i].graphHeight - halfCircleSize - (TimesRom10.Height * 3);
                        int barCode = (int)((rectSpace / delayMaxNs) * portInfo[i].syncDelayTimeNs);
                        // A grey half-disc caps the top of the bar and a blue half-disc caps the
                        // bottom. Between them, a grey bar covers the full range and a blue bar
                        // rises from the bottom by barCode.
                        backGraph.FillPie(ligthBr, new Rectangle(halfCircleX - 1, portInfo[i].graphY, halfCircleSize + 1, halfCircleSize), 180.0f, 180.0f);
                        backGraph.FillPie(blueBrush, new Rectangle(halfCircleX - 1, portInfo[i].graphY + rectSpace - 1, halfCircleSize + 1, halfCircleSize), 0.0f, 180.0f);
                        int lowerY = (int)(portInfo[i].graphY + (halfCircleSize / 2.0));
                        backGraph.FillRectangle(ligthBr, new Rectangle(halfCircleX, lowerY, halfCircleSize, rectSpace));
                        backGraph.FillRectangle(blueBrush, new Rectangle(halfCircleX, lowerY + rectSpace - barCode, halfCircleSize, barCode));
                        //
                        // draw the small barcode to right here
                        //
                        halfCircleX = halfCircleX + halfCircleSize + 1;
                        int barDivisions = 10;
                        for (int j = 0; j <= barDivisions; j++)
                        {
                            backGraph.DrawLine(new Pen(Color.Black), halfCircleX, lowerY + (float)(rectSpace / (float)barDivisions * j), halfCircleX + 10, lowerY + (float)(rectSpace / (float)barDivisions * j));

                        }
                        for (int j = 0; j <= barDivisions; j += 2)
                        {
                            backGraph.DrawString((delayMaxNs / (float)barDivisions * (barDivisions - j)).ToString("#0"), TimesRom10, darkBr, halfCircleX + 10, lowerY + (float)(rectSpace / (float)barDivisions * j) - (TimesRom10.Height / 2));

                        }
                    }
                    else
                    {
                        // Ports without a gauge show only their descriptor, in black on one line
                        // at the bottom of their area, clipped to the column width.
                        backGraph.DrawString(this.portInfo[i].descriptor, TimesRom10, new SolidBrush(Color.Black), new Rectangle(this.portInfo[i].graphX, this.portInfo[i].graphY + this.portInfo[i].graphHeight - (TimesRom10.Height), (int)columnSize, TimesRom10.Height));
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Passes the combo index straight to the parser as the GPS type; this also runs when SetUp
        /// sets SelectedIndex.
        /// </summary>
        private void gpsSelCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            gpsLib.SetGPSType(gpsSelCombo.SelectedIndex);
        }

        /// <summary>
        /// Both radios share this handler, which reads only the BNC radio, so each call sets BNC
        /// when it is checked and RJ45 otherwise. The designer sets Checked before attaching the
        /// handler, so it doesn't run during InitializeComponent, when masterSI is still null.
        /// </summary>
        private void ppsSourceBNCRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (this.ppsSourceBNCRadio.Checked == true)
            {
                masterSI.SetBncPpsSource();
            }
            else
            {
                masterSI.SetRj45PpsSource();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        private void button2_Click(object sender, EventArgs e)
        {
        }

        private void mh_debug_TimerTick()
        {
        }

        /// <summary>
        /// Resets the recorded maximum to 0 and the minimum to 0xFFFFFFFF in the boxes' Tag values.
        /// Each is shown as hex with at least six digits and as decimal, and the date and time
        /// boxes are cleared.
        /// </summary>
        private void debugSofCntrBut_Click(object sender, EventArgs e)
        {

            this.debugSofCntrMaxEdit.Tag = 0x0u;
            this.debugSofCntrMaxEdit.Text = "0x" + ((UInt32)this.debugSofCntrMaxEdit.Tag).ToString("X6");
            this.debugSofCntrMaxDEdit.Text = ((UInt32)this.debugSofCntrMaxEdit.Tag).ToString();
            this.debugSofCntrMaxDateEdit.Text = "";
            this.debugSofCntrMaxTimeEdit.Text = "";

            this.debugSofCntrMinEdit.Tag = 0xFFFFFFFFu;
            this.debugSofCntrMinEdit.Text = "0x" + ((UInt32)this.debugSofCntrMinEdit.Tag).ToString("X6");
            this.debugSofCntrMinDEdit.Text = ((UInt32)this.debugSofCntrMinEdit.Tag).ToString();
            this.debugSofCntrMinDateEdit.Text = "";
            this.debugSofCntrMinTimeEdit.Text = "";

        }

        private void debugSofGrph_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.White);
            Double xScale;
            Double yScale;

            Pen tPen = new Pen(Color.Red);
            Pen tPen3 = new Pen(Color.Silver);

            int xLeft = 10;
            int xRight = 10;
            int yTop = 10;
            int yBottom = 10;

            Double centerF = 2997000.0;
            Double diffMaxF = Convert.ToDouble(this.debugSofCntrMaxGraphEdit.Text);
            Double diffMinF = Convert.ToDouble(this.debugSofCntrMinGraphEdit.Text);
            // The plotted range is the fixed centre minus the Min box to the centre plus the Max
            // box. With 1000 in each and a 193 px picture, yScale is 173/2000, about 0.087 px per
            // count; a value at minF maps to yTop, and larger values lie lower.
            Double maxF = centerF + diffMaxF;
            Double minF = centerF - diffMinF;
            xScale = (this.debugSofGrph.Width - xLeft - xRight) / 20.0;
            yScale = (this.debugSofGrph.Height - yTop - yBottom) / 10.0;
            int i;
            //
            // grid
            //
            for (i = 0; i < 21; i++)
            {
                e.Graphics.DrawLine(tPen3, (int)Math.Round(xLeft + (i * xScale)), yTop, (int)Math.Round(xLeft + (i * xScale)), this.debugSofGrph.Height - yBottom);
            }
            for (i = 0; i < 11; i++)
            {
                e.Graphics.DrawLine(tPen3, xLeft, (int)Math.Round(yTop + (i * yScale)), this.debugSofGrph.Width - xRight, (int)Math.Round(yTop + (i * yScale)));
            }
            if (debugSofCntrList == null)
            {
                return;
            }
            if (debugSofCntrList.Count < 10)
            {
                return;
            }
            // The samples are spread evenly from the left to the right margin, so with 101 samples
            // and a 749 px picture each step is 7.29 px.
            xScale = ((Double)(this.debugSofGrph.Width - xLeft - xRight)) / ((Double)(debugSofCntrList.Count - 1));
            yScale = (this.debugSofGrph.Height - yTop - yBottom) / (maxF - minF);
            Point[] pathPoint = new Point[debugSofCntrList.Count];
            for (i = 0; i < debugSofCntrList.Count; i++)
            {
                int x = (int)Math.Round(((Double)i) * xScale) + xLeft;
                int y = (int)(Math.Round((debugSofCntrList[i] - minF) * yScale) + yTop);
                pathPoint[i].X = x;
                pathPoint[i].Y = y;
            }

            e.Graphics.DrawLines(tPen, pathPoint);

        }

        private void button3_Click(object sender, EventArgs e)
        {
        }

        #region designer
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.PictureBox satPictureBox;
        private System.Windows.Forms.TabPage tabSatellites;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ListView satListView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ComboBox gpsSelCombo;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelModStatus;
        private System.Windows.Forms.WebBrowser webBrowser2;
        private System.Windows.Forms.TabPage tabMap;
        private System.Windows.Forms.TabControl tabs;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.TextBox altitudeText;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox longitudeText;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox utcOffsetText;
        private System.Windows.Forms.Label labelz;
        private System.Windows.Forms.TextBox UTCTimeText;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox GPSTimeText;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox latitudeText;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ToolStripButton toolStripButMSelfTest;
        private System.Windows.Forms.ToolStripButton toolStripButMReset;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripButton toolStripButMPing;
        private System.Windows.Forms.ToolStripLabel toolStripLabelPowerOn;
        private System.Windows.Forms.TabPage tabHierarchy;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.PictureBox hierarchyPicture;
        private System.Windows.Forms.ImageList moduleImages;
        private System.Windows.Forms.ImageList hubImages;
        private System.Windows.Forms.TextBox ppsDetectedText;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.RadioButton ppsSourceRJ45Radio;
        private System.Windows.Forms.RadioButton ppsSourceBNCRadio;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label LocalTimeLabel;
        private System.Windows.Forms.TextBox LocalTimeText;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.TextBox gpsErrorsText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox gpsStatusText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tabDebug;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox debugTCXO_DC_text;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox debugHostClockPeriodCheck;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.PictureBox debugSofGrph;
        private System.Windows.Forms.TextBox debugSofCntrMinDateEdit;
        private System.Windows.Forms.TextBox debugSofCntrMaxDateEdit;
        private System.Windows.Forms.TextBox debugSofCntrMinTimeEdit;
        private System.Windows.Forms.TextBox debugSofCntrMaxTimeEdit;
        private System.Windows.Forms.TextBox debugSofCntrMinEdit;
        private System.Windows.Forms.TextBox debugSofCntrMaxEdit;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button debugSofCntrBut;
        private System.Windows.Forms.TextBox debugSofCntrMaxGraphEdit;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.TextBox debugSofCntrMinDEdit;
        private System.Windows.Forms.TextBox debugSofCntrMaxDEdit;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.TextBox debugSofCntrMinGraphEdit;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Button button3;

        /// <summary>
        /// Disposes the designer container, which owns the two image lists, before the base
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out all child controls and wires their events. The combo's items, the
        /// tabs present and panel3's docking are later changed by SetUp and the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(module_master_hub));
            this.panel2 = new System.Windows.Forms.Panel();
            this.satPictureBox = new System.Windows.Forms.PictureBox();
            this.tabSatellites = new System.Windows.Forms.TabPage();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.satListView = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.gpsSelCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelModStatus = new System.Windows.Forms.Label();
            this.webBrowser2 = new System.Windows.Forms.WebBrowser();
            this.tabMap = new System.Windows.Forms.TabPage();
            this.tabs = new System.Windows.Forms.TabControl();
            this.tabHierarchy = new System.Windows.Forms.TabPage();
            this.panel3 = new System.Windows.Forms.Panel();
            this.hierarchyPicture = new System.Windows.Forms.PictureBox();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.gpsErrorsText = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.gpsStatusText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.LocalTimeLabel = new System.Windows.Forms.Label();
            this.LocalTimeText = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.ppsSourceRJ45Radio = new System.Windows.Forms.RadioButton();
            this.ppsSourceBNCRadio = new System.Windows.Forms.RadioButton();
            this.label13 = new System.Windows.Forms.Label();
            this.ppsDetectedText = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.altitudeText = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.longitudeText = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.utcOffsetText = new System.Windows.Forms.TextBox();
            this.labelz = new System.Windows.Forms.Label();
            this.UTCTimeText = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.GPSTimeText = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.latitudeText = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tabDebug = new System.Windows.Forms.TabPage();
            this.label17 = new System.Windows.Forms.Label();
            this.debugSofCntrMinGraphEdit = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.debugSofCntrMinDEdit = new System.Windows.Forms.TextBox();
            this.debugSofCntrMaxDEdit = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.debugSofCntrMaxGraphEdit = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.debugSofCntrMinDateEdit = new System.Windows.Forms.TextBox();
            this.debugSofCntrBut = new System.Windows.Forms.Button();
            this.debugSofCntrMaxDateEdit = new System.Windows.Forms.TextBox();
            this.debugSofCntrMaxTimeEdit = new System.Windows.Forms.TextBox();
            this.debugSofCntrMinEdit = new System.Windows.Forms.TextBox();
            this.debugSofCntrMaxEdit = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.debugSofGrph = new System.Windows.Forms.PictureBox();
            this.debugHostClockPeriodCheck = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.debugTCXO_DC_text = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.debugSofCntrMinTimeEdit = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.toolStripButMSelfTest = new System.Windows.Forms.ToolStripButton();
            this.toolStripButMReset = new System.Windows.Forms.ToolStripButton();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripButMPing = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelPowerOn = new System.Windows.Forms.ToolStripLabel();
            this.moduleImages = new System.Windows.Forms.ImageList(this.components);
            this.hubImages = new System.Windows.Forms.ImageList(this.components);
            this.button3 = new System.Windows.Forms.Button();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.satPictureBox)).BeginInit();
            this.tabSatellites.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabMap.SuspendLayout();
            this.tabs.SuspendLayout();
            this.tabHierarchy.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.hierarchyPicture)).BeginInit();
            this.tabSettings.SuspendLayout();
            this.tabDebug.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.debugSofGrph)).BeginInit();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Size = new System.Drawing.Size(773, 23);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.satPictureBox);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(271, 3);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(491, 416);
            this.panel2.TabIndex = 5;
            this.panel2.Resize += new System.EventHandler(this.panel2_Resize);
            // 
            // satPictureBox
            // 
            this.satPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.satPictureBox.Location = new System.Drawing.Point(0, 0);
            this.satPictureBox.Name = "satPictureBox";
            this.satPictureBox.Size = new System.Drawing.Size(487, 412);
            this.satPictureBox.TabIndex = 5;
            this.satPictureBox.TabStop = false;
            // 
            // tabSatellites
            // 
            this.tabSatellites.Controls.Add(this.panel2);
            this.tabSatellites.Controls.Add(this.splitter1);
            this.tabSatellites.Controls.Add(this.panel1);
            this.tabSatellites.Location = new System.Drawing.Point(4, 22);
            this.tabSatellites.Name = "tabSatellites";
            this.tabSatellites.Padding = new System.Windows.Forms.Padding(3);
            this.tabSatellites.Size = new System.Drawing.Size(765, 422);
            this.tabSatellites.TabIndex = 2;
            this.tabSatellites.Text = "Satellites";
            this.tabSatellites.UseVisualStyleBackColor = true;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(260, 3);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(11, 416);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.satListView);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(257, 416);
            this.panel1.TabIndex = 1;
            // 
            // satListView
            // 
            this.satListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.satListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.satListView.GridLines = true;
            this.satListView.Location = new System.Drawing.Point(0, 0);
            this.satListView.Name = "satListView";
            this.satListView.Size = new System.Drawing.Size(257, 416);
            this.satListView.TabIndex = 2;
            this.satListView.UseCompatibleStateImageBehavior = false;
            this.satListView.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Sat.";
            this.columnHeader1.Width = 35;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Track";
            this.columnHeader2.Width = 40;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Strength";
            this.columnHeader3.Width = 55;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Elev.";
            this.columnHeader4.Width = 40;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Azimuth";
            // 
            // gpsSelCombo
            // 
            this.gpsSelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.gpsSelCombo.FormattingEnabled = true;
            this.gpsSelCombo.Items.AddRange(new object[] {
            "None",
            "Trimble Thunderbolt (TSIP protocol)",
            "Navsync CW45-TIM (NEMA 0183)"});
            this.gpsSelCombo.Location = new System.Drawing.Point(104, 14);
            this.gpsSelCombo.Name = "gpsSelCombo";
            this.gpsSelCombo.Size = new System.Drawing.Size(387, 21);
            this.gpsSelCombo.TabIndex = 1;
            this.gpsSelCombo.SelectedIndexChanged += new System.EventHandler(this.gpsSelCombo_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "GPS Time source";
            // 
            // labelModStatus
            // 
            this.labelModStatus.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelModStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelModStatus.Location = new System.Drawing.Point(168, 15);
            this.labelModStatus.Name = "labelModStatus";
            this.labelModStatus.Size = new System.Drawing.Size(56, 18);
            this.labelModStatus.TabIndex = 26;
            this.labelModStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // webBrowser2
            // 
            this.webBrowser2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser2.Location = new System.Drawing.Point(3, 3);
            this.webBrowser2.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser2.Name = "webBrowser2";
            this.webBrowser2.Size = new System.Drawing.Size(759, 416);
            this.webBrowser2.TabIndex = 1;
            this.webBrowser2.Resize += new System.EventHandler(this.webBrowser2_Resize);
            // 
            // tabMap
            // 
            this.tabMap.Controls.Add(this.webBrowser2);
            this.tabMap.Location = new System.Drawing.Point(4, 22);
            this.tabMap.Name = "tabMap";
            this.tabMap.Padding = new System.Windows.Forms.Padding(3);
            this.tabMap.Size = new System.Drawing.Size(765, 422);
            this.tabMap.TabIndex = 1;
            this.tabMap.Text = "Geographic Location";
            this.tabMap.UseVisualStyleBackColor = true;
            // 
            // tabs
            // 
            this.tabs.Controls.Add(this.tabHierarchy);
            this.tabs.Controls.Add(this.tabSettings);
            this.tabs.Controls.Add(this.tabSatellites);
            this.tabs.Controls.Add(this.tabMap);
            this.tabs.Controls.Add(this.tabDebug);
            this.tabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabs.Location = new System.Drawing.Point(0, 59);
            this.tabs.Name = "tabs";
            this.tabs.SelectedIndex = 0;
            this.tabs.Size = new System.Drawing.Size(773, 448);
            this.tabs.TabIndex = 27;
            this.tabs.SelectedIndexChanged += new System.EventHandler(this.tabs_SelectedIndexChanged);
            // 
            // tabHierarchy
            // 
            this.tabHierarchy.Controls.Add(this.panel3);
            this.tabHierarchy.Location = new System.Drawing.Point(4, 22);
            this.tabHierarchy.Name = "tabHierarchy";
            this.tabHierarchy.Padding = new System.Windows.Forms.Padding(3);
            this.tabHierarchy.Size = new System.Drawing.Size(765, 422);
            this.tabHierarchy.TabIndex = 3;
            this.tabHierarchy.Text = "USB Connections";
            this.tabHierarchy.UseVisualStyleBackColor = true;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.Controls.Add(this.hierarchyPicture);
            this.panel3.Location = new System.Drawing.Point(3, 3);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(576, 232);
            this.panel3.TabIndex = 1;
            // 
            // hierarchyPicture
            // 
            this.hierarchyPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hierarchyPicture.Location = new System.Drawing.Point(0, 0);
            this.hierarchyPicture.Name = "hierarchyPicture";
            this.hierarchyPicture.Size = new System.Drawing.Size(572, 228);
            this.hierarchyPicture.TabIndex = 1;
            this.hierarchyPicture.TabStop = false;
            this.hierarchyPicture.Paint += new System.Windows.Forms.PaintEventHandler(this.hierarchyPicture_Paint);
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.gpsErrorsText);
            this.tabSettings.Controls.Add(this.label3);
            this.tabSettings.Controls.Add(this.gpsStatusText);
            this.tabSettings.Controls.Add(this.label2);
            this.tabSettings.Controls.Add(this.LocalTimeLabel);
            this.tabSettings.Controls.Add(this.LocalTimeText);
            this.tabSettings.Controls.Add(this.label15);
            this.tabSettings.Controls.Add(this.ppsSourceRJ45Radio);
            this.tabSettings.Controls.Add(this.ppsSourceBNCRadio);
            this.tabSettings.Controls.Add(this.label13);
            this.tabSettings.Controls.Add(this.ppsDetectedText);
            this.tabSettings.Controls.Add(this.label10);
            this.tabSettings.Controls.Add(this.label14);
            this.tabSettings.Controls.Add(this.altitudeText);
            this.tabSettings.Controls.Add(this.label12);
            this.tabSettings.Controls.Add(this.longitudeText);
            this.tabSettings.Controls.Add(this.label11);
            this.tabSettings.Controls.Add(this.utcOffsetText);
            this.tabSettings.Controls.Add(this.labelz);
            this.tabSettings.Controls.Add(this.UTCTimeText);
            this.tabSettings.Controls.Add(this.label9);
            this.tabSettings.Controls.Add(this.GPSTimeText);
            this.tabSettings.Controls.Add(this.label8);
            this.tabSettings.Controls.Add(this.latitudeText);
            this.tabSettings.Controls.Add(this.label7);
            this.tabSettings.Controls.Add(this.gpsSelCombo);
            this.tabSettings.Controls.Add(this.label1);
            this.tabSettings.Location = new System.Drawing.Point(4, 22);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabSettings.Size = new System.Drawing.Size(765, 422);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.Text = "Settings";
            this.tabSettings.UseVisualStyleBackColor = true;
            // 
            // gpsErrorsText
            // 
            this.gpsErrorsText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gpsErrorsText.BackColor = System.Drawing.SystemColors.Window;
            this.gpsErrorsText.Enabled = false;
            this.gpsErrorsText.Location = new System.Drawing.Point(303, 163);
            this.gpsErrorsText.Multiline = true;
            this.gpsErrorsText.Name = "gpsErrorsText";
            this.gpsErrorsText.ReadOnly = true;
            this.gpsErrorsText.Size = new System.Drawing.Size(291, 253);
            this.gpsErrorsText.TabIndex = 36;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(307, 147);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 35;
            this.label3.Text = "Errors";
            // 
            // gpsStatusText
            // 
            this.gpsStatusText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.gpsStatusText.BackColor = System.Drawing.SystemColors.Window;
            this.gpsStatusText.Enabled = false;
            this.gpsStatusText.Location = new System.Drawing.Point(6, 163);
            this.gpsStatusText.Multiline = true;
            this.gpsStatusText.Name = "gpsStatusText";
            this.gpsStatusText.ReadOnly = true;
            this.gpsStatusText.Size = new System.Drawing.Size(291, 253);
            this.gpsStatusText.TabIndex = 34;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 147);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 33;
            this.label2.Text = "Status";
            // 
            // LocalTimeLabel
            // 
            this.LocalTimeLabel.AutoSize = true;
            this.LocalTimeLabel.Location = new System.Drawing.Point(497, 114);
            this.LocalTimeLabel.Name = "LocalTimeLabel";
            this.LocalTimeLabel.Size = new System.Drawing.Size(58, 13);
            this.LocalTimeLabel.TabIndex = 32;
            this.LocalTimeLabel.Text = "Time Zone";
            // 
            // LocalTimeText
            // 
            this.LocalTimeText.BackColor = System.Drawing.SystemColors.Window;
            this.LocalTimeText.Enabled = false;
            this.LocalTimeText.Location = new System.Drawing.Point(303, 111);
            this.LocalTimeText.Name = "LocalTimeText";
            this.LocalTimeText.ReadOnly = true;
            this.LocalTimeText.Size = new System.Drawing.Size(188, 20);
            this.LocalTimeText.TabIndex = 31;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(236, 114);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(65, 13);
            this.label15.TabIndex = 30;
            this.label15.Text = "Time (Local)";
            // 
            // ppsSourceRJ45Radio
            // 
            this.ppsSourceRJ45Radio.AutoSize = true;
            this.ppsSourceRJ45Radio.Location = new System.Drawing.Point(347, 42);
            this.ppsSourceRJ45Radio.Name = "ppsSourceRJ45Radio";
            this.ppsSourceRJ45Radio.Size = new System.Drawing.Size(101, 17);
            this.ppsSourceRJ45Radio.TabIndex = 29;
            this.ppsSourceRJ45Radio.Text = "RJ45 connector";
            this.ppsSourceRJ45Radio.UseVisualStyleBackColor = true;
            this.ppsSourceRJ45Radio.CheckedChanged += new System.EventHandler(this.ppsSourceBNCRadio_CheckedChanged);
            // 
            // ppsSourceBNCRadio
            // 
            this.ppsSourceBNCRadio.AutoSize = true;
            this.ppsSourceBNCRadio.Checked = true;
            this.ppsSourceBNCRadio.Location = new System.Drawing.Point(243, 42);
            this.ppsSourceBNCRadio.Name = "ppsSourceBNCRadio";
            this.ppsSourceBNCRadio.Size = new System.Drawing.Size(98, 17);
            this.ppsSourceBNCRadio.TabIndex = 28;
            this.ppsSourceBNCRadio.TabStop = true;
            this.ppsSourceBNCRadio.Text = "BNC connector";
            this.ppsSourceBNCRadio.UseVisualStyleBackColor = true;
            this.ppsSourceBNCRadio.CheckedChanged += new System.EventHandler(this.ppsSourceBNCRadio_CheckedChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(172, 44);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(65, 13);
            this.label13.TabIndex = 27;
            this.label13.Text = "PPS Source";
            // 
            // ppsDetectedText
            // 
            this.ppsDetectedText.BackColor = System.Drawing.SystemColors.Window;
            this.ppsDetectedText.Enabled = false;
            this.ppsDetectedText.Location = new System.Drawing.Point(104, 39);
            this.ppsDetectedText.Name = "ppsDetectedText";
            this.ppsDetectedText.ReadOnly = true;
            this.ppsDetectedText.Size = new System.Drawing.Size(60, 20);
            this.ppsDetectedText.TabIndex = 26;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(10, 44);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(73, 13);
            this.label10.TabIndex = 25;
            this.label10.Text = "PPS detected";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(164, 118);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(42, 13);
            this.label14.TabIndex = 24;
            this.label14.Text = "Altitude";
            // 
            // altitudeText
            // 
            this.altitudeText.BackColor = System.Drawing.SystemColors.Window;
            this.altitudeText.Enabled = false;
            this.altitudeText.Location = new System.Drawing.Point(104, 115);
            this.altitudeText.Name = "altitudeText";
            this.altitudeText.ReadOnly = true;
            this.altitudeText.Size = new System.Drawing.Size(60, 20);
            this.altitudeText.TabIndex = 23;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(164, 92);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(54, 13);
            this.label12.TabIndex = 21;
            this.label12.Text = "Longitude";
            // 
            // longitudeText
            // 
            this.longitudeText.BackColor = System.Drawing.SystemColors.Window;
            this.longitudeText.Enabled = false;
            this.longitudeText.Location = new System.Drawing.Point(104, 89);
            this.longitudeText.Name = "longitudeText";
            this.longitudeText.ReadOnly = true;
            this.longitudeText.Size = new System.Drawing.Size(60, 20);
            this.longitudeText.TabIndex = 20;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(164, 66);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(45, 13);
            this.label11.TabIndex = 18;
            this.label11.Text = "Latitude";
            // 
            // utcOffsetText
            // 
            this.utcOffsetText.BackColor = System.Drawing.SystemColors.Window;
            this.utcOffsetText.Enabled = false;
            this.utcOffsetText.Location = new System.Drawing.Point(564, 86);
            this.utcOffsetText.Name = "utcOffsetText";
            this.utcOffsetText.ReadOnly = true;
            this.utcOffsetText.Size = new System.Drawing.Size(48, 20);
            this.utcOffsetText.TabIndex = 17;
            // 
            // labelz
            // 
            this.labelz.AutoSize = true;
            this.labelz.Location = new System.Drawing.Point(497, 89);
            this.labelz.Name = "labelz";
            this.labelz.Size = new System.Drawing.Size(60, 13);
            this.labelz.TabIndex = 16;
            this.labelz.Text = "UTC Offset";
            // 
            // UTCTimeText
            // 
            this.UTCTimeText.BackColor = System.Drawing.SystemColors.Window;
            this.UTCTimeText.Enabled = false;
            this.UTCTimeText.Location = new System.Drawing.Point(303, 86);
            this.UTCTimeText.Name = "UTCTimeText";
            this.UTCTimeText.ReadOnly = true;
            this.UTCTimeText.Size = new System.Drawing.Size(188, 20);
            this.UTCTimeText.TabIndex = 15;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(236, 89);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(61, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "Time (UTC)";
            // 
            // GPSTimeText
            // 
            this.GPSTimeText.BackColor = System.Drawing.SystemColors.Window;
            this.GPSTimeText.Enabled = false;
            this.GPSTimeText.Location = new System.Drawing.Point(303, 60);
            this.GPSTimeText.Name = "GPSTimeText";
            this.GPSTimeText.ReadOnly = true;
            this.GPSTimeText.Size = new System.Drawing.Size(188, 20);
            this.GPSTimeText.TabIndex = 13;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(236, 63);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(61, 13);
            this.label8.TabIndex = 12;
            this.label8.Text = "Time (GPS)";
            // 
            // latitudeText
            // 
            this.latitudeText.BackColor = System.Drawing.SystemColors.Window;
            this.latitudeText.Enabled = false;
            this.latitudeText.Location = new System.Drawing.Point(104, 63);
            this.latitudeText.Name = "latitudeText";
            this.latitudeText.ReadOnly = true;
            this.latitudeText.Size = new System.Drawing.Size(60, 20);
            this.latitudeText.TabIndex = 11;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 68);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(86, 13);
            this.label7.TabIndex = 10;
            this.label7.Text = "Position .............";
            // 
            // tabDebug
            // 
            this.tabDebug.Controls.Add(this.button3);
            this.tabDebug.Controls.Add(this.label17);
            this.tabDebug.Controls.Add(this.debugSofCntrMinGraphEdit);
            this.tabDebug.Controls.Add(this.label18);
            this.tabDebug.Controls.Add(this.debugSofCntrMinDEdit);
            this.tabDebug.Controls.Add(this.debugSofCntrMaxDEdit);
            this.tabDebug.Controls.Add(this.label16);
            this.tabDebug.Controls.Add(this.debugSofCntrMaxGraphEdit);
            this.tabDebug.Controls.Add(this.label5);
            this.tabDebug.Controls.Add(this.debugSofCntrMinDateEdit);
            this.tabDebug.Controls.Add(this.debugSofCntrBut);
            this.tabDebug.Controls.Add(this.debugSofCntrMaxDateEdit);
            this.tabDebug.Controls.Add(this.debugSofCntrMaxTimeEdit);
            this.tabDebug.Controls.Add(this.debugSofCntrMinEdit);
            this.tabDebug.Controls.Add(this.debugSofCntrMaxEdit);
            this.tabDebug.Controls.Add(this.label4);
            this.tabDebug.Controls.Add(this.panel4);
            this.tabDebug.Controls.Add(this.debugHostClockPeriodCheck);
            this.tabDebug.Controls.Add(this.button2);
            this.tabDebug.Controls.Add(this.debugTCXO_DC_text);
            this.tabDebug.Controls.Add(this.button1);
            this.tabDebug.Controls.Add(this.debugSofCntrMinTimeEdit);
            this.tabDebug.Location = new System.Drawing.Point(4, 22);
            this.tabDebug.Name = "tabDebug";
            this.tabDebug.Padding = new System.Windows.Forms.Padding(3);
            this.tabDebug.Size = new System.Drawing.Size(765, 422);
            this.tabDebug.TabIndex = 4;
            this.tabDebug.Text = "Debug";
            this.tabDebug.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(152, 200);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(39, 13);
            this.label17.TabIndex = 64;
            this.label17.Text = "counts";
            // 
            // debugSofCntrMinGraphEdit
            // 
            this.debugSofCntrMinGraphEdit.Location = new System.Drawing.Point(100, 197);
            this.debugSofCntrMinGraphEdit.Name = "debugSofCntrMinGraphEdit";
            this.debugSofCntrMinGraphEdit.Size = new System.Drawing.Size(46, 20);
            this.debugSofCntrMinGraphEdit.TabIndex = 63;
            this.debugSofCntrMinGraphEdit.Text = "1000";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(11, 200);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(78, 13);
            this.label18.TabIndex = 62;
            this.label18.Text = "Min: 2997000 -";
            // 
            // debugSofCntrMinDEdit
            // 
            this.debugSofCntrMinDEdit.Location = new System.Drawing.Point(300, 70);
            this.debugSofCntrMinDEdit.Name = "debugSofCntrMinDEdit";
            this.debugSofCntrMinDEdit.Size = new System.Drawing.Size(85, 20);
            this.debugSofCntrMinDEdit.TabIndex = 61;
            // 
            // debugSofCntrMaxDEdit
            // 
            this.debugSofCntrMaxDEdit.AcceptsReturn = true;
            this.debugSofCntrMaxDEdit.Location = new System.Drawing.Point(209, 70);
            this.debugSofCntrMaxDEdit.Name = "debugSofCntrMaxDEdit";
            this.debugSofCntrMaxDEdit.Size = new System.Drawing.Size(85, 20);
            this.debugSofCntrMaxDEdit.TabIndex = 60;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(152, 182);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(39, 13);
            this.label16.TabIndex = 59;
            this.label16.Text = "counts";
            // 
            // debugSofCntrMaxGraphEdit
            // 
            this.debugSofCntrMaxGraphEdit.Location = new System.Drawing.Point(100, 179);
            this.debugSofCntrMaxGraphEdit.Name = "debugSofCntrMaxGraphEdit";
            this.debugSofCntrMaxGraphEdit.Size = new System.Drawing.Size(46, 20);
            this.debugSofCntrMaxGraphEdit.TabIndex = 58;
            this.debugSofCntrMaxGraphEdit.Text = "1000";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(11, 182);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(84, 13);
            this.label5.TabIndex = 57;
            this.label5.Text = "Max: 2997000 +";
            // 
            // debugSofCntrMinDateEdit
            // 
            this.debugSofCntrMinDateEdit.Location = new System.Drawing.Point(300, 90);
            this.debugSofCntrMinDateEdit.Name = "debugSofCntrMinDateEdit";
            this.debugSofCntrMinDateEdit.Size = new System.Drawing.Size(57, 20);
            this.debugSofCntrMinDateEdit.TabIndex = 55;
            // 
            // debugSofCntrBut
            // 
            this.debugSofCntrBut.Location = new System.Drawing.Point(100, 58);
            this.debugSofCntrBut.Name = "debugSofCntrBut";
            this.debugSofCntrBut.Size = new System.Drawing.Size(103, 23);
            this.debugSofCntrBut.TabIndex = 56;
            this.debugSofCntrBut.Text = "Clear";
            this.debugSofCntrBut.UseVisualStyleBackColor = true;
            this.debugSofCntrBut.Click += new System.EventHandler(this.debugSofCntrBut_Click);
            // 
            // debugSofCntrMaxDateEdit
            // 
            this.debugSofCntrMaxDateEdit.Location = new System.Drawing.Point(209, 90);
            this.debugSofCntrMaxDateEdit.Name = "debugSofCntrMaxDateEdit";
            this.debugSofCntrMaxDateEdit.Size = new System.Drawing.Size(57, 20);
            this.debugSofCntrMaxDateEdit.TabIndex = 54;
            // 
            // debugSofCntrMaxTimeEdit
            // 
            this.debugSofCntrMaxTimeEdit.Location = new System.Drawing.Point(209, 110);
            this.debugSofCntrMaxTimeEdit.Name = "debugSofCntrMaxTimeEdit";
            this.debugSofCntrMaxTimeEdit.Size = new System.Drawing.Size(57, 20);
            this.debugSofCntrMaxTimeEdit.TabIndex = 52;
            // 
            // debugSofCntrMinEdit
            // 
            this.debugSofCntrMinEdit.Location = new System.Drawing.Point(300, 50);
            this.debugSofCntrMinEdit.Name = "debugSofCntrMinEdit";
            this.debugSofCntrMinEdit.Size = new System.Drawing.Size(85, 20);
            this.debugSofCntrMinEdit.TabIndex = 51;
            // 
            // debugSofCntrMaxEdit
            // 
            this.debugSofCntrMaxEdit.AcceptsReturn = true;
            this.debugSofCntrMaxEdit.Location = new System.Drawing.Point(209, 50);
            this.debugSofCntrMaxEdit.Name = "debugSofCntrMaxEdit";
            this.debugSofCntrMaxEdit.Size = new System.Drawing.Size(85, 20);
            this.debugSofCntrMaxEdit.TabIndex = 50;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(206, 36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 13);
            this.label4.TabIndex = 49;
            this.label4.Text = "sof cntr: max, min";
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel4.BackColor = System.Drawing.Color.White;
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel4.Controls.Add(this.debugSofGrph);
            this.panel4.Location = new System.Drawing.Point(6, 219);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(753, 197);
            this.panel4.TabIndex = 45;
            // 
            // debugSofGrph
            // 
            this.debugSofGrph.Dock = System.Windows.Forms.DockStyle.Fill;
            this.debugSofGrph.Location = new System.Drawing.Point(0, 0);
            this.debugSofGrph.Name = "debugSofGrph";
            this.debugSofGrph.Size = new System.Drawing.Size(749, 193);
            this.debugSofGrph.TabIndex = 0;
            this.debugSofGrph.TabStop = false;
            this.debugSofGrph.Paint += new System.Windows.Forms.PaintEventHandler(this.debugSofGrph_Paint);
            // 
            // debugHostClockPeriodCheck
            // 
            this.debugHostClockPeriodCheck.AutoSize = true;
            this.debugHostClockPeriodCheck.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.debugHostClockPeriodCheck.Location = new System.Drawing.Point(6, 35);
            this.debugHostClockPeriodCheck.Name = "debugHostClockPeriodCheck";
            this.debugHostClockPeriodCheck.Size = new System.Drawing.Size(194, 17);
            this.debugHostClockPeriodCheck.TabIndex = 3;
            this.debugHostClockPeriodCheck.Text = "Enable Host Controller Clock Period";
            this.debugHostClockPeriodCheck.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(321, 6);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(203, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "Set TCXO control voltage";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // debugTCXO_DC_text
            // 
            this.debugTCXO_DC_text.Location = new System.Drawing.Point(215, 8);
            this.debugTCXO_DC_text.Name = "debugTCXO_DC_text";
            this.debugTCXO_DC_text.Size = new System.Drawing.Size(100, 20);
            this.debugTCXO_DC_text.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(6, 6);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(203, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Read default TCXO control voltage";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // debugSofCntrMinTimeEdit
            // 
            this.debugSofCntrMinTimeEdit.Location = new System.Drawing.Point(300, 110);
            this.debugSofCntrMinTimeEdit.Name = "debugSofCntrMinTimeEdit";
            this.debugSofCntrMinTimeEdit.Size = new System.Drawing.Size(57, 20);
            this.debugSofCntrMinTimeEdit.TabIndex = 53;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.SystemColors.ControlLight;
            this.label6.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label6.Location = new System.Drawing.Point(176, 2);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(37, 12);
            this.label6.TabIndex = 25;
            this.label6.Text = "Status";
            // 
            // toolStripButMSelfTest
            // 
            this.toolStripButMSelfTest.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMSelfTest.Image")));
            this.toolStripButMSelfTest.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMSelfTest.Name = "toolStripButMSelfTest";
            this.toolStripButMSelfTest.Size = new System.Drawing.Size(32, 33);
            this.toolStripButMSelfTest.Text = "Test";
            this.toolStripButMSelfTest.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // toolStripButMReset
            // 
            this.toolStripButMReset.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMReset.Image")));
            this.toolStripButMReset.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMReset.Name = "toolStripButMReset";
            this.toolStripButMReset.Size = new System.Drawing.Size(39, 33);
            this.toolStripButMReset.Text = "Reset";
            this.toolStripButMReset.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // toolStrip2
            // 
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButMReset,
            this.toolStripButMSelfTest,
            this.toolStripButMPing,
            this.toolStripLabelPowerOn});
            this.toolStrip2.Location = new System.Drawing.Point(0, 23);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip2.Size = new System.Drawing.Size(773, 36);
            this.toolStrip2.TabIndex = 24;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripButMPing
            // 
            this.toolStripButMPing.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButMPing.Image")));
            this.toolStripButMPing.ImageTransparentColor = System.Drawing.Color.Olive;
            this.toolStripButMPing.Name = "toolStripButMPing";
            this.toolStripButMPing.Size = new System.Drawing.Size(39, 33);
            this.toolStripButMPing.Text = "Focus";
            this.toolStripButMPing.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            // 
            // toolStripLabelPowerOn
            // 
            this.toolStripLabelPowerOn.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.toolStripLabelPowerOn.Name = "toolStripLabelPowerOn";
            this.toolStripLabelPowerOn.Size = new System.Drawing.Size(54, 33);
            this.toolStripLabelPowerOn.Text = "Power On";
            // 
            // moduleImages
            // 
            this.moduleImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("moduleImages.ImageStream")));
            this.moduleImages.TransparentColor = System.Drawing.Color.Transparent;
            this.moduleImages.Images.SetKeyName(0, "USBsymbol");
            this.moduleImages.Images.SetKeyName(1, "USBinSyncSymbol");
            this.moduleImages.Images.SetKeyName(2, "GPS_Symbol");
            // 
            // hubImages
            // 
            this.hubImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("hubImages.ImageStream")));
            this.hubImages.TransparentColor = System.Drawing.Color.Transparent;
            this.hubImages.Images.SetKeyName(0, "Maestro-GS");
            this.hubImages.Images.SetKeyName(1, "Maestro-iS");
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(6, 107);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(75, 23);
            this.button3.TabIndex = 65;
            this.button3.Text = "Load FPGA";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // module_master_hub
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabs);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.labelModStatus);
            this.Controls.Add(this.label6);
            this.Name = "module_master_hub";
            this.Size = new System.Drawing.Size(773, 507);
            this.Controls.SetChildIndex(this.label6, 0);
            this.Controls.SetChildIndex(this.labelModStatus, 0);
            this.Controls.SetChildIndex(this.label, 0);
            this.Controls.SetChildIndex(this.toolStrip2, 0);
            this.Controls.SetChildIndex(this.tabs, 0);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.satPictureBox)).EndInit();
            this.tabSatellites.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabMap.ResumeLayout(false);
            this.tabs.ResumeLayout(false);
            this.tabHierarchy.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.hierarchyPicture)).EndInit();
            this.tabSettings.ResumeLayout(false);
            this.tabSettings.PerformLayout();
            this.tabDebug.ResumeLayout(false);
            this.tabDebug.PerformLayout();
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.debugSofGrph)).EndInit();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using Com.Ixtabex;
using System.Xml;


using Modules;
using System.ComponentModel;
using ixtabex_com.sync;

namespace Modules
{
    /// <summary>
    /// Base panel for a hardware module. The defaults describe a module with no hardware:
    /// HasModule, Synced and Sync are false, while Start and Stop report success.
    /// </summary>
    public class module_base : UserControl
    {
        public enum ModState { modStateUnknown, modStateConfiguration, modStateRunning, modStateError };

        /// <summary>
        /// Divisor from ns to us, e.g. 5000 ns / 1000 = 5 us.
        /// </summary>
        public const int nanoToMicro = 1000;
        /// <summary>
        /// Factor from mega-samples/s to samples/s, e.g. 2 * 1,000,000 = 2,000,000. Int arithmetic
        /// with this overflows above 2147 mega-samples/s.
        /// </summary>
        public const int megaSS_to_SS = 1000 * 1000;

        protected FbUsbTree.IUsbDev usbDev = null;
        protected String serialString = "???";
        protected String userName = "";
        protected String shortTypeDescriptor = "Ixtabex Module";
        public Object lastAcquisitionData;
        
        protected MessageForm.MessageDelegate messDelegate = null;     // call back to pass messages to host
        public delegate void ModChangedDelegate(module_base sender);
        protected ModChangedDelegate  configChangedDelegate = null;       // call back when module changes its config
        protected ixtabex_com.sync.ISystem  syncSystem;
        /// <summary>
        /// Private, so derived classes read it through SyncDelayTime and change it only through
        /// SetSyncDelayTime or ClearSyncDelayTime.
        /// </summary>
        private Double syncDelayTime = 0.0;

        protected ulong startRefNs = 0;         // ticks at start
        protected DateTime startRefDate;        // time at start
        protected int syncStartRefPCTick;       // PC time at start, in ms
        /// <summary>
        /// Set only by SetSyncDelayTime and reset by ClearSyncDelayTime.
        /// </summary>
        protected bool syncDelayTimeSet = false;
        protected bool inTimerTick = false; // to avoid recursive calls (because DoEvents is called)

        public module_base()
        {
            InitializeComponent();
        }

        public FbUsbTree.IUsbDev UsbDev
        {
            get
            {
                return usbDev;
            }
        }

        public String SerialString
        {
            get
            {
                return serialString;
            }
        }

        public String ShortTypeDescriptor
        {
            get
            {
                return shortTypeDescriptor;
            }
        }

        public String UserName
        {
            get
            {
                // An empty user name falls back to the serial, which is "???" when no device was
                // given to SetUp.
                if (userName == "")
                {
                    return serialString;
                }
                else
                {
                    return userName;
                }
            }
            set
            {
                userName = value;
                // set this also to DLL!
                if (usbDev != null)
                {
                    // Passes the getter rather than value, so assigning "" sends the serial string
                    // to the device instead of an empty name.
                    usbDev.SetText(UserName);
                }
            }
        }

        /// <summary>
        /// -1 if no USB dev is present (only simulation)
        /// </summary>
        public int Index
        {
            get
            {
                if (usbDev != null)
                {
                    // Returns -1 when no device is attached (simulation only).
                    return usbDev.Index();
                }
                else
                {
                    return -1;
                }
            }
        }

        public bool SelectedMod()
        {
            // Selection is read back from the label colour. InitializeComponent starts the label
            // as ActiveCaption, so this reports true until SelectedModUpdate has run once.
            if (label.BackColor == SystemColors.ActiveCaption)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// updates the status of the selection
        /// </summary>
        public void SelectedModUpdate()
        {
            // Without a device the label always shows unselected, so SelectedMod then returns
            // false.
            if (usbDev == null)
            {
                // fake module (not real test case)
                label.BackColor = System.Drawing.SystemColors.InactiveCaption;
                return;
            }
            if (usbDev.IsSelected())
            {
                label.BackColor = System.Drawing.SystemColors.ActiveCaption;
            }
            else
            {
                label.BackColor = System.Drawing.SystemColors.InactiveCaption;
            }
        }

        /// <summary>
        /// theUSBDev May be null if no USB device is present
        /// </summary>
        public virtual bool SetUp(ISystem theSyncSystem, FbUsbTree.IUsbDev theUSBDev, MessageForm.MessageDelegate newMmessDelegate, ModChangedDelegate newConfigChangedDelegate)
        {
            // Derived overrides that read usbDev or syncSystem need base.SetUp to run first, since
            // these fields are only assigned here.
            messDelegate = newMmessDelegate;
            configChangedDelegate = newConfigChangedDelegate;
            syncSystem = theSyncSystem;

            usbDev = theUSBDev;
            // Each SetUp call replaces the serial, so a repeated SetUp with null resets it to
            // "???".
            if (usbDev!=null)
            {
                serialString = theUSBDev.SerialNum();
            }
            else
            {
                serialString = "???";
            }
            // The base never fails, with or without a device.
            return true;
        }

        public virtual void Close()
        {
        }

        /// <summary>
        /// returns the file name of the PDF file with the getting started manual
        /// returns a empty string if not available
        /// </summary>
        public static String GettingStartedManualFileName
        {
            // Static, so it cannot be overridden; a derived class can only hide it with its own
            // static member. "" means no manual.
            get
            {
                return "";
            }
        }

        /// <summary>
        /// returns the file name of the PDF file with the user manual
        /// returns a empty string if not available
        /// </summary>
        public static String UserManualFileName
        {
            get
            {
                return "";
            }
        }


        // functions intended for dummy modules (fake for setup purpose only)
        /// <summary>
        /// sets the delay time for a dummy module
        /// for normal modules this is a dummy
        /// </summary>
        public virtual void DummyDelayTime(Double theDelaySec)
        {
            // do nothing
        }

        /// <summary>
        /// switches a dummy module of a demo mode
        /// for normal modules this is a dummy that returns false
        /// </summary>
        public virtual bool DummyDemoMode()
        {
            return false;
        }

        /// <summary>
        /// switches a dummy module of a demo mode
        /// for normal modules this a dummy that returns false
        /// </summary>
        public virtual bool DummyUnDemoMode()
        {
            return false;
        }

        /// <summary>
        /// returns if there is a module attached to USB
        /// </summary>
        public virtual bool HasModule
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// updates the latest data from the USB dev
        /// is intended for dummy modules to generate some dummy data
        /// </summary>
        public virtual bool DataUpdate()
        {
            return false;
        }

        public virtual bool SyncSelected
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// - DoEvents will only called if for example an update needs to be done
        /// synchronizes the module to the reference clock
        /// Returns false if failed or stopped
        /// </summary>
        public virtual bool Sync( IMasterHub theMH, IProgress theOwner )
        {
            return false;
        }

     
        /// <summary>
        /// determines if sync delay time commands are working (module with hardware that supports such)
        /// </summary>
        public virtual bool SyncDelayCapable
        {
            // Defaults to true; the delay from SetSyncDelayTime is stored even though this base
            // never syncs.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// determines of a module if the synchronisation has been performed
        /// </summary>
        public virtual bool Synced
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Sets a delay time. Will only be used in sync start mode
        /// 0<=delay<=1 [s]. 
        /// start time = theDelayTimeSecs + theSyncFrame*theCount_uFrame
        /// only call when module was syncronized!
        /// </summary>
        public virtual void SetSyncDelayTime(Double theDelayTimeSecs, UInt64 theSyncFrame, UInt64 theCount_uFrame)
        {
            // The base keeps only the seconds; the frame arguments are ignored and the 0 to 1 s
            // range is not checked here.
            syncDelayTime = theDelayTimeSecs;
            // The flag separates an explicit delay of 0 from the cleared state, where the value is
            // also 0.
            syncDelayTimeSet = true;
        }

        /// <summary>
        /// resets the delay time to default. The vaule should be gotten after syncronisation
        /// </summary>
        public virtual void ClearSyncDelayTime()
        {
            syncDelayTime = 0;
            syncDelayTimeSet = false;
        }

        public virtual Double SyncDelayTime
        {
            get
            {
                return syncDelayTime;
            }
        }

        /// <summary>
        /// returns if cable compensation is available
        /// </summary>
        public virtual bool CableCompEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// returns the propagation dealys compensation times in us or null if not available!
        /// </summary>
        public virtual Double[] GetPropagationDelays
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// returns an error string or "". In case of an error the theDelayRef will be 0 but there may be partially results in theDelays
        /// the return delay times are the average in us.
        /// </summary>
        public virtual String SetPropagationDelayComp(Double[] theDelays, out Double[] actDelays)
        {
            // The out parameter must be assigned; null tells the caller that no delays were
            // measured.
            actDelays = null;
            return "";
        }

        /// <summary>
        /// sets the acq. sample rate [Hz], logFileName needs to be a full
        /// path name. Returns an error string or "" if ok.
        /// </summary>
        public virtual String SetAcq(Int32 theAcqRate, Boolean theLogFile, String theLogFileName,
            Boolean theOutputDelayCompFlag)
        {
            return "";
        }

        /// <summary>
        /// returns true if the button which starts the focusing is pressed.
        /// false otherwise.
        /// </summary>
        public virtual Boolean FocusButtonPressed
        {
            get
            {
                return false;
            }
        }

        public virtual ModState ModuleState
        {
            get
            {
                // The base never leaves the unknown state.
                return ModState.modStateUnknown;
            }
        }

        /// <summary>
        /// needs to be called every second or so to update the module state to keep it alive in the computer
        /// </summary>
        public virtual void TimerTick(bool updateAll)
        {
        }

        /// <summary>
        /// displays the lastest data in the graph and on text boxes
        /// </summary>
        public virtual void DispLatestData()
        {
        }

        /// <summary>
        /// tales the action theAction that has been adviced by the master object. Returns true if allowed
        /// performing the action would take place, false otherwise. sender is the sender of the action that either
        /// may be a dummy forced trigger or similar or requests to the main hub object
        /// </summary>
        public virtual bool RequestAction(object sender, ExternalActions theAction)
        {
            // The base refuses every requested action.
            return false;
        }

        /// <summary>
        /// returns what external action (dummy trigger) is performed and if this action could be requested.
        /// Usually only the central processor requests external actions and returns true.
        /// </summary>
        public virtual bool IsRequestPossible(ExternalActions theAction)
        {
            // The base accepts no external action request.
            return false;
        }

        public enum ExternalActions { actStart, actStop, actReset, actTest, actPing };

        /// <summary>
        /// after start, all modules are called with this method to check if for theri corresponding hubs the
        /// request of an action (like activating a trigger) on a hub is really possible and to check cross limitations.
        /// If there is a reason not to allow the action, a string is returned why theis action is not possible
        /// otherwise "" is returned. No modification must be done in this method!
        /// </summary>
        public virtual String ConfirmAcqStart()
        {
            // "" means the start is allowed; the base raises no objection.
            return "";
        }

        /// <summary>
        /// returns the current ns tick. Method should be called by hub class only. Return 0 if not available
        /// </summary>
        public virtual ulong GetCurrent10NsTick()
        {
            // 0 means no tick is available.
            return 0;
        }

        /// <summary>
        /// starts aquisition. Returns false if not successfull. Needs to be synced
        /// </summary>
        public virtual bool Start()
        {
            // Succeeds without doing anything, whether or not the module was synced.
            return true;
        }

        /// <summary>
        /// stops aquisition. Statistics have to be gathered before calling this method
        /// </summary>
        public virtual bool Stop()
        {
            // Succeeds without doing anything.
            return true;
        }

        /// <summary>
        /// adjusts the ns/10 tick to the supplied value (used for sync start) on next acquisition event,
        /// date is used to sync start wall clock time
        /// </summary>
        public virtual bool StartOn10NsTick(ulong the10NsTick, int theWinTickCount, DateTime theStartDate)
        {
            // The base cannot start on a tick and reports failure.
            return false;
        }

        /// <summary>
        /// returns the number of sample gaps (nothing dropped, just overloaded)
        /// </summary>
        public virtual int GapsCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// returns the percentage of sample gaps (nothing dropped just overloaded), 0 is no gaps, 1 is all gaps, null if not gaps available.
        /// watch division by 0
        /// </summary>
        public virtual double GapsPercent
        {
            get
            {
                // Range is 0 (no gaps) to 1 (all gaps); the base reports no gaps.
                return 0;
            }
        }

        /// <summary>
        /// called before saving to XML file. xRootElement might be null. Return false if failed
        /// </summary>
        public virtual bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            // default is just return true
            return true;
        }

        /// <summary>
        /// called after loading from XML file. xRootElement might be null. Return false if failed
        /// </summary>
        public virtual bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            // default is just return true
            return true;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only disposes components that were actually created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected System.Windows.Forms.Label label;
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.label.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label.Dock = System.Windows.Forms.DockStyle.Top;
            this.label.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.label.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(410, 23);
            this.label.TabIndex = 23;
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // module_base
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label);
            this.Name = "module_base";
            this.Size = new System.Drawing.Size(410, 150);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

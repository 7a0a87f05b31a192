/*
 * Builds the Master Hub panel on a simulated bus and checks it in three ways. First, its port
 * diagram and its free-running 10 ns clock. Second, the GPS text boxes on a GPS hub and on a plain
 * hub. Third, the PPS-source and GPS-select controls reaching the device object behind the panel.
 * Each test opens a DeviceList inside a using block, makes the panel on a throwaway Form through
 * HubPanel and reads controls by name with Find.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Com.Ixtabex;
using ixtabex_com.sync;
using Modules;
using Modules.MasterHub;
using Xunit;

namespace Tests
{
    /// <summary>The Master Hub panel, made as MainForm makes it when the tree reports a hub.</summary>
    public class MasterHubTest
    {
        /// <summary>
        /// 0xFB11 is the product id carried by each hub entry of the DeviceList strings below;
        /// messages collects whatever the panel reports while it is built.
        /// </summary>
        private static module_master_hub HubPanel(Form host, List<string> messages)
        {
            return DeviceList.ModulePanel<module_master_hub>(host, messages, 0xFB11);
        }

        /// <summary>
        /// Searches the whole control tree below panel; Single throws when no control or more than
        /// one has the name, so every name used here must be unique within the panel.
        /// </summary>
        private static T Find<T>(Control panel, string name) where T : Control
        {
            return (T)panel.Controls.Find(name, true).Single();
        }

        [Fact]
        public void PanelShowsThePortsAndTheClockRuns()
        {
            // Each entry reads serial, product id, parent serial ('-' for the bus root) and port:
            // the Legato sits on hub port 2 and the DAQ on port 4.
            using (new DeviceList("MH0061 FB11 - 1", "LG0061 FB12 MH0061 2", "DQ0061 FB13 MH0061 4"))
            using (Form host = new Form())
            {
                List<string> messages = new List<string>();
                module_master_hub hub = HubPanel(host, messages);
                Assert.Empty(messages);

                // the "USB Connections" diagram is drawn from the port records
                Array ports = (Array)typeof(module_master_hub).GetField("portInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hub);
                // Maps a port record to its descriptor text, or to an empty string when its
                // isEmpty flag is set; both fields are read by reflection, like the private
                // portInfo array itself.
                Func<int, string> port = i =>
                {
                    object p = ports.GetValue(i);
                    return (bool)p.GetType().GetField("isEmpty").GetValue(p) ? "" : (string)p.GetType().GetField("descriptor").GetValue(p);
                };
                // With modules on ports 2 and 4, the expected array puts the port-2 module first
                // and the port-4 module third, so the record between them must be empty.
                Assert.Equal(new[] { "Legato", "", "DAQ-2500X GII" }, Enumerable.Range(0, ports.Length).Select(port));

                ulong first = hub.GetCurrent10NsTick();
                Thread.Sleep(50);
                ulong second = hub.GetCurrent10NsTick();
                // A 50 ms sleep is 5,000,000 ticks of 10 ns; the accepted range of 4,000,000 to
                // 50,000,000 ticks allows 40 ms to 500 ms, leaving room for sleep overshoot on a
                // busy machine.
                Assert.InRange(second - first, 4000000UL, 50000000UL);
            }
        }

        [Fact]
        public void GpsHubFillsTheGpsBoxesAndOtherHubsDoNot()
        {
            using (DeviceList list = new DeviceList("MH0062GS FB11 - 1"))
            using (Form host = new Form())
            {
                module_master_hub hub = HubPanel(host, new List<string>());
                // Every GPS read sleeps just over a second and then forces a tick with
                // TimerTick(true); the same pair precedes each assertion on the GPS boxes in this
                // file.
                Thread.Sleep(1100);
                hub.TimerTick(true);
                Assert.Equal("51.500", Find<TextBox>(hub, "latitudeText").Text);
                Assert.Equal("-0.120", Find<TextBox>(hub, "longitudeText").Text);
                Assert.Equal("45", Find<TextBox>(hub, "altitudeText").Text);
                Assert.Equal("18", Find<TextBox>(hub, "utcOffsetText").Text);
                DateTime utc = DateTime.Parse(Find<TextBox>(hub, "UTCTimeText").Text);
                // The UTC box must parse as a date within three seconds either side of the
                // machine's UTC clock.
                Assert.InRange((DateTime.UtcNow - utc).TotalSeconds, -3, 3);
                Assert.NotEqual("", Find<TextBox>(hub, "gpsStatusText").Text);
                // the Geographic Location tab writes its map page, centred on the position, to the temp folder, with
                // a dot in the numbers also where the culture writes a comma
                string map = Path.Combine(Path.GetTempPath(), "temp.html");
                // File.Delete does nothing when the file is missing; removing an old page makes
                // the Contains check below read a page written in this run.
                File.Delete(map);
                System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // Under de-DE the boxes show a decimal comma, as the next assertion checks, while
                // the map page must still use a dot.
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                Thread.Sleep(1100);
                hub.TimerTick(true);
                Assert.Equal("51,500", Find<TextBox>(hub, "latitudeText").Text);
                Find<TabControl>(hub, "tabs").SelectedTab = Find<TabPage>(hub, "tabMap");
                // The culture is restored only after the tab switch, so the page is written while
                // de-DE is still current.
                Thread.CurrentThread.CurrentCulture = culture;
                Assert.Contains("new GLatLng(51.500, -0.120)", File.ReadAllText(map));
            }
            // A hub serial without the GS suffix, after the same wait and forced tick, leaves the
            // GPS boxes empty.
            using (new DeviceList("MH0063 FB11 - 1"))
            using (Form host = new Form())
            {
                module_master_hub hub = HubPanel(host, new List<string>());
                Thread.Sleep(1100);
                hub.TimerTick(true);
                Assert.Equal("", Find<TextBox>(hub, "latitudeText").Text);
                Assert.Equal("", Find<TextBox>(hub, "UTCTimeText").Text);
            }
        }

        [Fact]
        public void SettingsReachTheHub()
        {
            using (new DeviceList("MH0064GS FB11 - 1"))
            using (Form host = new Form())
            {
                module_master_hub hub = HubPanel(host, new List<string>());
                // The panel's SyncInterface is the simulated hub object, so each radio button
                // change is checked directly on its PpsSource right after it is made.
                SimMasterHub device = (SimMasterHub)hub.SyncInterface;
                RadioButton bnc = Find<RadioButton>(hub, "ppsSourceBNCRadio"), rj45 = Find<RadioButton>(hub, "ppsSourceRJ45Radio");
                rj45.Checked = true;
                Assert.Equal(SimMasterHub.PpsInput.Rj45, device.PpsSource);
                bnc.Checked = true;
                Assert.Equal(SimMasterHub.PpsInput.Bnc, device.PpsSource);

                // "No GPS" ignores the receiver's stream
                Find<ComboBox>(hub, "gpsSelCombo").SelectedIndex = 0;
                // Index 0 keeps latitude empty even after a fresh tick; switching back to index 1
                // brings the value back on the next forced tick.
                Thread.Sleep(1100);
                hub.TimerTick(true);
                Assert.Equal("", Find<TextBox>(hub, "latitudeText").Text);
                Find<ComboBox>(hub, "gpsSelCombo").SelectedIndex = 1;
                Thread.Sleep(1100);
                hub.TimerTick(true);
                Assert.Equal("51.500", Find<TextBox>(hub, "latitudeText").Text);
            }
        }
    }
}

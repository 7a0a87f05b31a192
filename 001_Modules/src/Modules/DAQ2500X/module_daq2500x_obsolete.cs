using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Com.Ixtabex;
using ixtabex_com.sync;
using static Modules.FbUsbTree;

namespace Modules.DAQ2500X
{
    /// <summary>
    /// The DAQ-2500X on the hsi engine: hosts the panel of that generation (DaqModule.Module_Base)
    /// and joins it to the program. Module_Base keeps its state in a tree node of its own; this
    /// module copies that node's colour to the device tree and the sync tick into the node, and
    /// hands the module's name to the panel and a loaded name back.
    /// </summary>
    public class module_daq2500x_obsolete : module_base
    {
        DaqModule.Module_Base daqPanel;
        TreeNode dispNode = new TreeNode();

        public module_daq2500x_obsolete()
        {
            shortTypeDescriptor = DaqModule.Module_Base.ModType;
            label.Visible = false;      // Module_Base shows its own header
            daqPanel = new DaqModule.Module_Base();
            daqPanel.Dock = DockStyle.Fill;
            Controls.Add(daqPanel);
            daqPanel.BringToFront();
        }

        /// <summary>Throws the engine's COMException for a serial it does not know.</summary>
        public override bool SetUp(ISystem theSyncSystem, IUsbDev theUSBDev, MessageForm.MessageDelegate newMmessDelegate, ModChangedDelegate newConfigChangedDelegate)
        {
            bool retval = base.SetUp(theSyncSystem, theUSBDev, newMmessDelegate, newConfigChangedDelegate);
            hsi2.IEngine2 engine = new hsi.EngineInstanceClass();
            daqPanel.SetDaq(engine, serialString, dispNode, messDelegate);
            return retval;
        }

        public override void TimerTick(bool updateAll)
        {
            dispNode.Checked = usbDev.SyncChecked();
            // the module's name (a rename in the tree) is the panel's; an empty name stays empty, as both fall back to the serial
            if (daqPanel.UserName != UserName) daqPanel.UserName = userName;
            daqPanel.TimerTick(updateAll);
            if (usbDev.BackColour() != dispNode.BackColor) usbDev.SetBackColour(dispNode.BackColor);
        }

        public override bool DataUpdate()
        {
            bool retval = daqPanel.DataUpdate();
            lastAcquisitionData = daqPanel.lastAcquisitionData;
            return retval;
        }

        public override void DispLatestData() { daqPanel.DispLatestData(); }

        private static DaqModule.Module_Base.ExternalActions PanelAction(ExternalActions theAction)
        {
            return (DaqModule.Module_Base.ExternalActions)Enum.Parse(typeof(DaqModule.Module_Base.ExternalActions), theAction.ToString());
        }

        public override bool IsRequestPossible(ExternalActions theAction) { return daqPanel.IsRequestPossible(PanelAction(theAction)); }

        public override bool RequestAction(object sender, ExternalActions theAction) { return daqPanel.RequestAction(sender, PanelAction(theAction)); }

        public override string ConfirmAcqStart() { return daqPanel.ConfirmAcqStart(); }

        public override bool SyncSelected { get { return daqPanel.SyncSelected; } }

        public override int GapsCount { get { return daqPanel.GapsCount; } }

        public override double GapsPercent { get { return daqPanel.GapsPercent; } }

        public override bool SaveToXML(XmlDocument xDoc, XmlElement xRootElement) { return daqPanel.SaveToXML(xDoc, xRootElement); }

        /// <summary>The panel's loaded name becomes the module's, so the tree shows it.</summary>
        public override bool LoadFromXML(XmlDocument xDoc, XmlElement xRootElement)
        {
            bool retval = daqPanel.LoadFromXML(xDoc, xRootElement);
            UserName = (daqPanel.UserName == serialString) ? "" : daqPanel.UserName;
            return retval;
        }

        /// <summary>Stops a running acquisition.</summary>
        public override void Close()
        {
            if (daqPanel.ModState != hsi.DaqState.Stopped) daqPanel.Stop(null);
        }
    }
}

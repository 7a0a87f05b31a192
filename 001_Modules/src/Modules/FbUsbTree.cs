/*
 * Shows the machine's USB devices as a checkable tree in a Windows Forms control and reports
 * Fiberbyte devices to the host through events. Init starts a USB monitor whose callback restarts
 * a two-second timer. When the timer fires, RefreshTree enumerates hubs and devices and links each
 * hub port to the device with the same driver key. It then drops root trees without a Fiberbyte
 * device, lifts each master hub into its parent's place, and merges the result into the TreeView
 * by device path. Nodes that survive a refresh keep their UsbDevice objects, so index, reference
 * object, colour and check state persist; after each merge, new Fiberbyte devices are numbered,
 * the flat device and module lists are rebuilt, and FiberbyteUsbTreeChanged is raised. Handlers
 * for selection, checking and label editing turn TreeView events into the Fiberbyte events.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using fiberbyte_com.usb;

namespace Modules
{
    /// <summary>
    /// Implements IEvent so the USB monitor created in Init can call back into the control.
    /// </summary>
    public class FbUsbTree : UserControl, IEvent
    {
        // API interface
        public interface IUsbDev
        {
            /// <summary>
            /// Vid and Pid read -1 for a device that no hub port reports, such as a root hub; every
            /// setter returns true.
            /// </summary>
            int Vid();
            int Pid();
            byte ConnSpeed();
            string SerialNum();
            bool SetRefObject(object newRefObj);
            object RefObject();
            bool SetText(string newText);
            /// <summary>
            /// Returns the description read at enumeration; SetText changes only the node label, so
            /// Text does not reflect it.
            /// </summary>
            string Text();
            bool SetBackColour(Color newColour);
            Color BackColour();
            bool SetSyncChecked(bool newSyncChecked);
            bool SyncChecked();
            bool SetSelected();
            bool IsSelected();
            bool IsFiberbyte();
            /// <summary>
            /// -1 until a refresh gives the Fiberbyte device a number; non-Fiberbyte devices keep
            /// -1.
            /// </summary>
            int Index();
            IUsbDev Parent();
            int PortCount();
            /// <summary>
            /// Slots follow the hub's port numbers from zero, so slot 0 is port 1; an empty or
            /// unresolved port, or an index out of range, gives null.
            /// </summary>
            IUsbDev Port(int portNdx);
        }

        /// <summary>
        /// Raised at the end of every refresh, after the device and module lists are rebuilt.
        /// </summary>
        public delegate void FiberbyteUsbTreeChangedEventHandler(object sender);
        public event FiberbyteUsbTreeChangedEventHandler FiberbyteUsbTreeChanged;
        /// <summary>
        /// Raised once per Fiberbyte device, when it first receives an index; a handler can attach
        /// its object with SetRefObject, which the module list and the rename, delete and sub-node
        /// events depend on.
        /// </summary>
        public delegate void FiberbyteNodeAddedEventHandler(object sender, IUsbDev theUsbDevice);
        public event FiberbyteNodeAddedEventHandler FiberbyteNodeAdded;
        /// <summary>
        /// Raised only for a Fiberbyte device that has a reference object when its node is removed;
        /// descendants are reported before their parent.
        /// </summary>
        public delegate void FiberbyteNodeDeletedEventHandler(object sender, IUsbDev theUsbDevice);
        public event FiberbyteNodeDeletedEventHandler FiberbyteNodeDeleted;
        /// <summary>
        /// Raised only for nodes whose device has the Fiberbyte vendor id.
        /// </summary>
        public delegate void FiberbyteNodeSelectedEventHandler(object sender, IUsbDev theUsbDevice);
        public event FiberbyteNodeSelectedEventHandler FiberbyteNodeSelected;
        /// <summary>
        /// A handler sets Cancel to veto a check change; it is raised for non-Fiberbyte device
        /// nodes too.
        /// </summary>
        public delegate void FiberbyteNodeCheckedEventHandler(object sender, IUsbDev theUsbDevice, ref bool Cancel);
        public event FiberbyteNodeCheckedEventHandler FiberbyteNodeChecked;
        /// <summary>
        /// Raised only for Fiberbyte devices that have a reference object.
        /// </summary>
        public delegate void FiberbyteNodeEditedEventHandler(object sender, IUsbDev theUsbDevice, ref string newText, ref bool Cancel);
        public event FiberbyteNodeEditedEventHandler FiberbyteNodeEdited;
        /// <summary>
        /// Raised for a master hub with a reference object when one of its child nodes is removed,
        /// and on every refresh once for each of its child nodes.
        /// </summary>
        public delegate void FiberbyteSubNodeChangedEventHandler(object sender, IUsbDev theUsbDevice);
        public event FiberbyteSubNodeChangedEventHandler FiberbyteSubNodeChanged;

        /// <summary>
        /// Parameterless delegate used to marshal the monitor callback onto the UI thread with
        /// Invoke.
        /// </summary>
        private delegate void Delegate();

        /// <summary>
        /// Null when nothing is selected or the selected node carries no UsbDevice.
        /// </summary>
        public IUsbDev SelectedDevice
        {
            get
            {
                if (usbTree.SelectedNode == null)
                    return null;
                if (!(usbTree.SelectedNode.Tag is UsbDevice))
                    return null;
                UsbDevice            UsbDev;
                UsbDev = (UsbDevice)(usbTree.SelectedNode.Tag);
                return (IUsbDev)UsbDev;
            }
        }

        /// <summary>
        /// Both walk fbUsbDevList, so they see the tree as of the latest refresh.
        /// </summary>
        public IUsbDev NextFiberByteDevice(IUsbDev targetDevice)
        {
            return NearFiberByteDevice(targetDevice, 1);
        }
        
        public IUsbDev PrevFiberByteDevice(IUsbDev targetDevice)
        {
            return NearFiberByteDevice(targetDevice, -1);
        }

        /// <summary>
        /// The nearest device after (step 1) or before (step -1) the target in tree order that
        /// holds a module panel; null when there is none.
        /// </summary>
        private IUsbDev NearFiberByteDevice(IUsbDev targetDevice, int step)
        {
            if (fbUsbDevList == null)
                return null;
            // IndexOf compares by reference, as UsbDevice does not override Equals; the target
            // must be an object this control handed out, and it stays valid while its node
            // survives refreshes.
            int i = fbUsbDevList.IndexOf(targetDevice);
            if (i < 0)
                return null;
            for (i += step; i >= 0 && i < fbUsbDevList.Count; i += step)
            {
                if (fbUsbDevList[i].RefObject() is module_base)
                    return fbUsbDevList[i];
            }
            return null;
        }

        /// <summary>
        /// Despite the name, collects every device node in pre-order, Fiberbyte or not, and
        /// separately the reference objects that are module_base; both lists replace the old ones
        /// whole, and the index accessors and NearFiberByteDevice read them.
        /// </summary>
        private List<IUsbDev>           BuildListFiberbyteDevices()
        {
            List<IUsbDev>        theList;
            List<module_base>    theFbList;
            int                             i;

            theList = new List<IUsbDev>(0);
            theFbList = new List<module_base>(0);
            for (i = 0; i < usbTree.Nodes.Count; i++)
            {
                RecurseListFiberbyteDevices(usbTree.Nodes[i], ref theList, ref theFbList);
            }
            fbUsbDevList = theList;
            fbModuleList = theFbList;
            return theList;
        }

        /// <summary>
        /// Parent before children, so list order matches top-to-bottom display order.
        /// </summary>
        private void                        RecurseListFiberbyteDevices(TreeNode targetNode, ref List<IUsbDev> theList, ref List<module_base> theFbList)
        {
            if (targetNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice;

                tmpDevice = (UsbDevice)(targetNode.Tag);
                theList.Add((IUsbDev)tmpDevice);
                if (tmpDevice.refObject is module_base)
                    theFbList.Add((module_base)tmpDevice.refObject);
            }
            for (int i = 0; i < targetNode.Nodes.Count; i++)
            {
                RecurseListFiberbyteDevices(targetNode.Nodes[i], ref theList, ref theFbList);
            }
        }

        /// <summary>
        /// Counts read 0 and the accessors return null before the first refresh or for an index out
        /// of range.
        /// </summary>
        public int                      FbUsbDevCount
        {
            get
            {
                if (fbUsbDevList == null)
                    return 0;
                return fbUsbDevList.Count;
            }
        }
        public IUsbDev                  FbUsbDev(int theNdx)
        {
            if (fbUsbDevList == null)
                return null;
            if (theNdx < 0 || theNdx >= fbUsbDevList.Count)
                return null;
            return fbUsbDevList[theNdx];
        }
        public int                      FbModuleCount
        {
            get
            {
                if (fbModuleList == null)
                    return 0;
                return fbModuleList.Count;
            }
        }
        public module_base              FbModule(int theNdx)
        {
            if (fbModuleList == null)
                return null;
            if (theNdx < 0 || theNdx >= fbModuleList.Count)
                return null;
            return fbModuleList[theNdx];
        }

        // Private members
        private ISystem                     usbSystem;
        /// <summary>
        /// Monitor whose Event is this control; detached in Dispose and in the finalizer.
        /// </summary>
        private IMonitor                    usbMonitor;
        /// <summary>
        /// Debounce timer: restarted by every USB event and stopped before each refresh.
        /// </summary>
        private System.Windows.Forms.Timer  updateTimer;
        /// <summary>
        /// Null until the first refresh; rebuilt by BuildListFiberbyteDevices.
        /// </summary>
        private List<IUsbDev>               fbUsbDevList;
        private List<module_base>           fbModuleList;
		protected Com.Ixtabex.MessageForm.MessageDelegate messDelegate;

        // Designer members
        private System.ComponentModel.IContainer        components;
        private System.Windows.Forms.TreeView           usbTree;
        private System.Windows.Forms.ImageList          imageList1;
        private System.Windows.Forms.ContextMenuStrip   usbTreeMenu;
        private System.Windows.Forms.ToolStripMenuItem  usbTreeMenu_Rename;

        /// <summary>
        /// Which enumeration set a device came from; chooses the hub or device icon.
        /// </summary>
        enum BaseUsbType { Hub, Device };

        /// <summary>
        /// One enumerated hub or device. children holds the raw connection data per hub port and
        /// ports the resolved device per port; both use slot 0 for port 1 and hold null for empty
        /// ports. Objects kept by SyncTree carry index, refObject, colour and check state across
        /// refreshes, while fresh objects for an already shown path only lend their port data.
        /// </summary>
        private class UsbDevice : IUsbDev
        {
            public string desc;
            public string driver;
            /// <summary>
            /// SyncTree's identity for a device across refreshes.
            /// </summary>
            public string path = null;
            public BaseUsbType usbType;
            /// <summary>
            /// -1 until a parent hub port reports this device.
            /// </summary>
            public int vid = -1;
            public int pid = -1;
            public byte connSpeed;
            /// <summary>
            /// Assigned once, by AddFiberbyteModule, for Fiberbyte devices only.
            /// </summary>
            public int index = -1;
            public string serialNum = "";
            public object refObject;
            public System.Drawing.Color backColour = System.Drawing.SystemColors.Window;
            public bool syncChecked = false;
            public UsbDevice parent;
            public List<UsbDevice> ports = null;
            public Port[] children = null;
            /// <summary>
            /// Set when SyncTree creates the node; SetText, SetBackColour, SetSelected and
            /// IsSelected need it, so the device must have a node in the tree.
            /// </summary>
            public TreeNode dispNode = null;

            int IUsbDev.Vid()
            {
                return vid;
            }
            int IUsbDev.Pid()
            {
                return pid;
            }
            byte IUsbDev.ConnSpeed()
            {
                return connSpeed;
            }
            string IUsbDev.SerialNum()
            {
                return serialNum;
            }
            string IUsbDev.Text()
            {
                return desc;
            }
            bool IUsbDev.SetRefObject(object newRefObj)
            {
                refObject = newRefObj;
                return true;
            }
            object IUsbDev.RefObject()
            {
                return refObject;
            }
            bool IUsbDev.SetText(string newText)
            {
                dispNode.Text = newText;
                return true;
            }
            bool IUsbDev.SetBackColour(Color newColour)
            {
                backColour = newColour;
                dispNode.BackColor = backColour;
                return true;
            }
            Color IUsbDev.BackColour()
            {
                return backColour;
            }
            bool IUsbDev.SetSyncChecked(bool newSyncChecked)
            {
                syncChecked = newSyncChecked;
                // Checked is only written when it differs, so a call from usbTree_AfterCheck,
                // where it already matches, does not write it again.
                if (dispNode != null)
                {
                    if (dispNode.Checked != newSyncChecked)
                        dispNode.Checked = newSyncChecked;
                }
                return true;
            }
            bool IUsbDev.SyncChecked()
            {
                return syncChecked;
            }
            bool IUsbDev.SetSelected()
            {
                // Setting SelectedNode raises AfterSelect, which reports a Fiberbyte device
                // through FiberbyteNodeSelected.
                dispNode.TreeView.SelectedNode = dispNode;
                return true;
            }
            bool IUsbDev.IsSelected()
            {
                if (dispNode.TreeView == null)
                    return false;
                if (dispNode.TreeView.SelectedNode == null)
                    return false;
                // Reference comparison of the selected node's Tag with this device.
                return dispNode.TreeView.SelectedNode.Tag == (object)this;
            }
            bool IUsbDev.IsFiberbyte()
            {
                return (vid == FbUsbTree.vid_Fiberbyte);
            }
            int IUsbDev.Index()
            {
                return index;
            }
            IUsbDev IUsbDev.Parent()
            {
                return parent;
            }
            int IUsbDev.PortCount()
            {
                return ports.Count;
            }
            IUsbDev IUsbDev.Port(int portNdx)
            {
                if (portNdx < 0 || portNdx >= ports.Count)
                    return null;
                return ports[portNdx];
            }
        }

        /// <summary>
        /// Snapshot of one connected hub port: ids and speed from the connection information, the
        /// driver key used to match the port to an enumerated device, and string descriptors per
        /// language.
        /// </summary>
        private class Port
        {
            public string driver;
            public ushort vid;
            public ushort pid;
            public byte connSpeed;
            public Descriptor[] descriptorList;

            public Port(IPort port, NodeConnectionInformation connectionInformation)
            {
                pid = connectionInformation.DeviceDescriptor.idProduct;
                vid = connectionInformation.DeviceDescriptor.idVendor;
                connSpeed = connectionInformation.LowSpeed;
                // RefreshTree and AddChildNode compare this key with each device's Driver to link
                // ports to devices.
                driver = port.GetNodeConnectionDriverkeyName();

                ushort[] languageList = null;
                int i;

                try
                {
                    languageList = port.GetLanguageList();
                }
                catch (System.Exception)
                {
                    ushort[] t = new ushort[1];
                    languageList = t;
                }
                // A failed read and an empty list both fall back to one entry of language 0, so
                // descriptorList always has at least one element; AddChildNode reads
                // descriptorList[0] on that basis.
                if (languageList == null || languageList.Length == 0)
                {
                    ushort[] t = new ushort[1];
                    languageList = t;
                }

                descriptorList = new Descriptor[languageList.Length];

                for (
                    i = 0;
                    i < languageList.Length;
                    ++i)
                {
                    descriptorList[i] = new Descriptor(port, connectionInformation.DeviceDescriptor, languageList[i]);
                }
            }

            /// <summary>
            /// Strings for one language; each is null when the device gives no string index or the
            /// read throws.
            /// </summary>
            public class Descriptor
            {
                public ushort languageId;
                public string serialNumber;
                public string manufacturer;
                public string product;

                public Descriptor(IPort port, DeviceDescriptor deviceDescriptor, ushort languageId)
                {
                    this.languageId = languageId;
                    this.serialNumber = GetDescriptorFromNodeConnection(port, deviceDescriptor.iSerialNumber);
                    this.manufacturer = GetDescriptorFromNodeConnection(port, deviceDescriptor.iManufacturer);
                    this.product = GetDescriptorFromNodeConnection(port, deviceDescriptor.iProduct);
                }

                private string GetDescriptorFromNodeConnection(IPort port, byte index)
                {
                    // String index 0 means the device has no such string, so no read is tried.
                    if (index == 0)
                        return null;
                    try
                    {
                        return port.GetDescriptorFromNodeConnection(index, languageId);
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }
                }
            }
        }

        // Fiberbyte Private        
        private const int           vid_Fiberbyte = 0x0ed5;
        /// <summary>
        /// Master hub product id; ShiftMasterHub matches it alone, while RemoveNode and
        /// AddFiberbyteModule also require the Fiberbyte vendor id.
        /// </summary>
        private const int           pid_MasterHub = 0xfb11;

        // Actual data stuff
        private bool                    showOnlyFiberbyte = true;
        /// <summary>
        /// Turns on the ShiftMasterHub pass in RefreshTree.
        /// </summary>
        private bool                    hackMasterHubPosition = true;
        
        /// <summary>
        /// Builds the controls only; nothing is enumerated until Init.
        /// </summary>
        public FbUsbTree()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before the control shows devices: it creates the USB system and monitor and
        /// starts the timer, so the first refresh happens about two seconds later. Always returns
        /// true.
        /// </summary>
        public bool Init(Com.Ixtabex.MessageForm.MessageDelegate newMmessDelegate)
        {
            messDelegate = newMmessDelegate;

            // Init event stuff
            usbSystem = new SystemClass();
            usbMonitor = usbSystem.CreateMonitor();
            usbMonitor.Event = (IEvent)this;

            updateTimer = new System.Windows.Forms.Timer();
            updateTimer.Interval = 2000; // msec
            updateTimer.Tick += new EventHandler(TimerEventProcessor);
            updateTimer.Start();
            return true;
        }
        /// <summary>
        /// Finalizer: detaches the monitor callback and stops the timer when they were created.
        /// </summary>
        ~FbUsbTree()
        {
            if (usbSystem != null)
            {
                usbMonitor.Event = null;
            }
            if (updateTimer != null)
            {
                updateTimer.Stop();
            }
        }

        // Actual USB stuff
        void IEvent.CallBack()
        {
            // Invoke runs UsbEvent on the control's UI thread, which owns the Windows Forms timer,
            // and blocks the caller until it finishes.
            this.Invoke(new Delegate(() => UsbEvent()));
        }

        /// <summary>
        /// Stop then Start restarts the countdown, so a burst of events yields one refresh two
        /// seconds after the last one.
        /// </summary>
        private void UsbEvent()
        {
            updateTimer.Stop();
            updateTimer.Start();            
        }
        /// <summary>
        /// The timer is stopped first, so each burst causes one refresh rather than one every two
        /// seconds.
        /// </summary>
        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            updateTimer.Stop();
            RefreshTree();
        }

        // the tree stuff
        private bool                     RefreshTree()
        {
            List<UsbDevice>             hubList;

            hubList = new List<UsbDevice>();

            // Devices are enumerated before hubs; every entry of both sets takes part in the root
            // search and port matching below.
            AddUsbDev(hubList, usbSystem.Device, BaseUsbType.Device);
            AddUsbDev(hubList, usbSystem.Hub, BaseUsbType.Hub);

            List<UsbDevice>     actualHubList;
            bool            isPresent;
            int             i;

            actualHubList = new List<UsbDevice>();
            // An entry is a root when no port of any entry has its driver key. Roots get a null
            // parent and an empty ports list, which AddChildNode needs before it adds slots.
            // Example: for a root hub whose port 2 holds hub H, H's key is found among the root's
            // children, so only the root enters actualHubList.
            for (i = 0; i < hubList.Count; i++)
            {
                isPresent = false;
                for (int j = 0; j < hubList.Count; j++)
                {
                    if (hubList[j].children != null)
                    {
                        for (int k = 0; k < hubList[j].children.Length; k++)
                        {
                            if (hubList[j].children[k] != null && hubList[j].children[k].driver == hubList[i].driver)
                            {
                                isPresent = true;
                            }
                        }
                    }
                }
                if (!isPresent)
                {
                    hubList[i].parent = null;
                    hubList[i].ports = new List<UsbDevice>();
                    actualHubList.Add(hubList[i]);
                }
            }

            // Links each root's ports to devices recursively, filling vid, pid, speed, serial and
            // parent for each matched device.
            for (i = 0; i < actualHubList.Count; ++i)
            {
                AddChildNode(hubList, actualHubList[i]);
            }

            i = 0;
            bool    hasFiberbyte;        
            // Removes whole root trees with no Fiberbyte vendor id anywhere; a tree that keeps one
            // also keeps its other devices.
            if (showOnlyFiberbyte)
            {
                while (i < actualHubList.Count)
                {
                    hasFiberbyte = false;
                    ContainsFiberbyte(actualHubList[i], ref hasFiberbyte);
                    if (!hasFiberbyte)
                    {
                        // i stays unchanged, so the root shifted into slot i is checked next.
                        actualHubList.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }

            UsbDevice   tmpDevice2;
            // ShiftMasterHub may replace a root with its master hub, so each result is written
            // back to the list.
            if (hackMasterHubPosition)
            {
                for (i = 0; i < actualHubList.Count; i++)
                {
                    tmpDevice2 = actualHubList[i];
                    ShiftMasterHub(ref tmpDevice2);
                    actualHubList[i] = tmpDevice2;
                }
            }

            // Do sync thingo            
            SyncTree(usbTree.Nodes, actualHubList);

            // The counter starts above the highest index already held, and only devices without an
            // index take a number.
            int FiberbyteIndex = 0;
            // The first pass finds the next free number across the whole tree; the second numbers
            // new Fiberbyte devices in display order and raises FiberbyteNodeAdded. Example:
            // existing indexes 0 and 3 give a counter of 4, so two new devices get 4 and 5, and 1
            // and 2 stay unused.
            for (int j = 0; j < usbTree.Nodes.Count; j++)
            {
                NextFiberbyteIndex(usbTree.Nodes[j], ref FiberbyteIndex);
            }
            for (int j = 0; j < usbTree.Nodes.Count; j++)
            {
                AddFiberbyteModule(usbTree.Nodes[j], ref FiberbyteIndex);
            }

            // Lists are rebuilt after numbering, so handlers of FiberbyteUsbTreeChanged see the
            // new devices and modules.
            BuildListFiberbyteDevices();

            if (FiberbyteUsbTreeChanged != null)
                FiberbyteUsbTreeChanged(this);

            return true;
        }

        /// <summary>
        /// Enumerates the set for guid until EnumDevices returns null, making one UsbDevice per
        /// device with its driver key, description, type and first interface path. A device that
        /// opens as a hub also gets one Port per connected port; when CreateHub or a port read
        /// throws, the exception is swallowed, and children stays null or keeps the ports read so
        /// far.
        /// </summary>
        private void                     AddUsbDev(List<UsbDevice> devices, System.Guid guid, BaseUsbType theType)
        {
            ISet theSet;
            uint i;

            theSet = usbSystem.GetSet(guid);
            for (i = 0; ; ++i)
            {
                IDevice device = theSet.EnumDevices(i);
                if (device == null)
                    break;

                UsbDevice u = new UsbDevice();
                u.driver = device.Driver;
                u.desc = device.DeviceDesc;
                u.usbType = theType;

                IInterface theInterface = device.EnumInterfaces(guid, 0);
                u.path = theInterface.Path;
                
                try
                {
                    IHub hub = usbSystem.CreateHub(device);
                    int numberOfPorts = hub.GetNodeInformation().Hub.HubDescriptor.bNumberOfPorts;
                    u.children = new Port[numberOfPorts];
                    // Hub ports are numbered from 1 and stored at j - 1; ports without a connected
                    // device stay null.
                    for (uint j = 1; j <= numberOfPorts; ++j)
                    {
                        IPort port = hub.GetPort(j);
                        NodeConnectionInformation connectionInformation = port.GetNodeConnectionInformation();
                        if (connectionInformation.ConnectionStatus == ConnectionStatus.DeviceConnected)
                        {
                            u.children[j - 1] = new Port(port, connectionInformation);
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Not a hub (it can thrown InvalidCastExceptino, COMException, or others depending on the types involved)
                }
                devices.Add(u);
            }
        }

        /// <summary>
        /// For each port slot of parentDevice, finds the first device whose driver key equals the
        /// port's, copies the port's ids, speed and first-language serial into it, makes it a child
        /// and recurses. Every slot adds exactly one entry to ports, null when the port is empty or
        /// no device matches, so ports.Count equals children.Length. parentDevice.ports must
        /// already be an empty list.
        /// </summary>
        private void                        AddChildNode(List<UsbDevice> devices, UsbDevice parentDevice)
        {
            if (parentDevice.children == null)
                return;            

            for (int j = 0; j < parentDevice.children.Length; ++j)
            {
                if (parentDevice.children[j] != null)
                {
                    bool    isPresent;
                    isPresent = false;
                    for (int i = 0; i < devices.Count; i++)
                    {
                        if (parentDevice.children[j].driver == devices[i].driver)
                        {
                            isPresent = true;

                            devices[i].vid = parentDevice.children[j].vid;
                            devices[i].pid = parentDevice.children[j].pid;
                            devices[i].connSpeed = parentDevice.children[j].connSpeed;
                            // descriptorList always has at least one entry; see the Port
                            // constructor.
                            devices[i].serialNum = parentDevice.children[j].descriptorList[0].serialNumber;
                            devices[i].parent = parentDevice;
                            // Reset before the recursive call, which appends this device's own
                            // slots.
                            devices[i].ports = new List<UsbDevice>();
                            parentDevice.ports.Add(devices[i]);

                            AddChildNode(devices, devices[i]);
                            break;
                        }
                    }
                    if (!isPresent)
                    {
                        parentDevice.ports.Add(null);
                    }
                }
                else
                {
                    parentDevice.ports.Add(null);
                }
            }
        }

        /// <summary>
        /// Where a port of targetDev holds a device with the master hub product id, that device
        /// takes targetDev's place. It inherits targetDev's parent, the other port devices
        /// (re-parented to it) and a copy of the first children.Length - 1 port entries; its own
        /// former ports are dropped. Only the first such port is handled at each level. Example:
        /// root R with ports [A, M, B], where M is the master hub, becomes M with ports [A, B] and
        /// a null parent.
        /// </summary>
        private void                         ShiftMasterHub(ref UsbDevice      targetDev)
        {
            if (targetDev == null)
                return;

            for (int i = 0; i < targetDev.ports.Count; i++)
            {
                UsbDevice   tmpDevice = targetDev.ports[i];
                if (tmpDevice != null)
                {
                    if (tmpDevice.pid == pid_MasterHub)
                    {
                        if (targetDev.children.Length > 0)
                        {
                            tmpDevice.children = new Port[targetDev.children.Length - 1];
                            for (int j = 0; j < tmpDevice.children.Length; j++)
                            {
                                tmpDevice.children[j] = targetDev.children[j];
                            }
                        }
                        else
                        {
                            tmpDevice.children = null;
                        }
                        tmpDevice.ports.Clear();
                        for (int j = 0; j < targetDev.ports.Count; j++)
                        {
                            if (j != i)
                            {
                                if (targetDev.ports[j] != null)
                                {
                                    targetDev.ports[j].parent = tmpDevice;
                                }
                                tmpDevice.ports.Add(targetDev.ports[j]);
                            }
                        }
                        tmpDevice.parent = targetDev.parent;
                        targetDev = tmpDevice;
                        break;
                    }
                }
            }
            // Recurses after the swap, so the new device's ports, including any further master
            // hub, are handled too; each result is written back because the call can replace the
            // entry.
            for (int i = 0; i < targetDev.ports.Count; i++)
            {
                UsbDevice   tmpDevice = targetDev.ports[i];
                ShiftMasterHub(ref tmpDevice);
                targetDev.ports[i] = tmpDevice;
            }
        }

        /// <summary>
        /// Sets isPresent when any device in the subtree has the Fiberbyte vendor id. It never
        /// clears the flag, so callers reset it first; null slots are skipped and the return value
        /// is always true.
        /// </summary>
        private bool                         ContainsFiberbyte(UsbDevice targetDev, ref bool        isPresent)
        {
            if (targetDev == null)
                return true;

            if (targetDev.vid == vid_Fiberbyte)
            {
                isPresent = true;
            }
            for (int i = 0; i < targetDev.ports.Count; i++)
            {
                ContainsFiberbyte(targetDev.ports[i], ref isPresent);
            }
            return true;
        }

        /// <summary>
        /// Picks icons by key: vendor id 0 gets the root hub icon, and the Fiberbyte vendor id gets
        /// the Fiberbyte hub or device icon. Any other id, including -1 for devices no port
        /// reported, gets the plain hub or device icon. The selected image follows the normal one,
        /// and child nodes are set recursively.
        /// </summary>
        private void                     SetNodeImages(TreeNode theNode)
        {
            if (theNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice;

                tmpDevice = (UsbDevice)(theNode.Tag);
                if (tmpDevice.vid == 0)
                {
                    theNode.ImageIndex = usbTree.ImageList.Images.IndexOfKey("imageRootHubDef");
                }
                else if (tmpDevice.vid == vid_Fiberbyte)
                {
                    if (tmpDevice.usbType == BaseUsbType.Hub)
                        theNode.ImageIndex = usbTree.ImageList.Images.IndexOfKey("imageHubFbDef");
                    else if (tmpDevice.usbType == BaseUsbType.Device)
                        theNode.ImageIndex = usbTree.ImageList.Images.IndexOfKey("imageDevFbDef");                    
                }
                else
                {
                    if (tmpDevice.usbType == BaseUsbType.Hub)
                        theNode.ImageIndex = usbTree.ImageList.Images.IndexOfKey("imageHubDef");
                    else if (tmpDevice.usbType == BaseUsbType.Device)
                        theNode.ImageIndex = usbTree.ImageList.Images.IndexOfKey("imageDevDef");
                }
            }
            theNode.SelectedImageIndex = theNode.ImageIndex;
            if (theNode.Nodes != null)
            {
                for (int i = 0; i < theNode.Nodes.Count; i++)
                {
                    SetNodeImages(theNode.Nodes[i]);
                }
            }
        }

        /// <summary>
        /// Merges one level of the fresh forest into a node collection by device path, then
        /// recurses into children. Nodes whose path is gone are removed, fresh devices without a
        /// node get a new node, and retained nodes keep their existing UsbDevice object. Null
        /// entries in refDeviceTree, from empty ports, are skipped throughout; every node's Tag
        /// must be a UsbDevice.
        /// </summary>
        private bool                    SyncTree(TreeNodeCollection targetNodes, List<UsbDevice> refDeviceTree)
        {            
            UsbDevice           tmpUsbDevice;
            int                 tmpNdx;
            int                 i;

            // remove unwanted nodes
            i = 0;
            while (i < targetNodes.Count)
            {
                tmpNdx = -1;
                tmpUsbDevice = (UsbDevice)(targetNodes[i].Tag);
                for (int j = 0; j < refDeviceTree.Count; j++)
                {
                    if (refDeviceTree[j] != null)
                    {
                        if (refDeviceTree[j].path == tmpUsbDevice.path)
                        {
                            tmpNdx = j;
                            break;
                        }
                    }
                }
                if (tmpNdx < 0)
                {
                    // RemoveNode takes the node out of the collection, so i is not advanced.
                    RemoveNode(targetNodes[i]);
                }
                else
                {
                    i++;
                }
            }
            // add missing nodes
            for (int j = 0; j < refDeviceTree.Count; j++)
            {
                // New nodes are appended, so a device that appears later shows below existing
                // siblings whatever its port number.
                if (refDeviceTree[j] != null)
                {
                    tmpNdx = -1;
                    for (i = 0; i < targetNodes.Count; i++)
                    {
                        tmpUsbDevice = (UsbDevice)(targetNodes[i].Tag);
                        if (tmpUsbDevice.path == refDeviceTree[j].path)
                        {
                            tmpNdx = i;
                            break;
                        }
                    }
                    if (tmpNdx < 0)
                    {
                        // The node is tagged with the fresh device, which from now on is the
                        // object kept for this path.
                        TreeNode    newTreeNode = new TreeNode();
                        refDeviceTree[j].dispNode = newTreeNode;
                        newTreeNode.Text = refDeviceTree[j].desc;
                        newTreeNode.Tag = (object)(refDeviceTree[j]);
                        SetNodeImages(newTreeNode);
                        targetNodes.Add(newTreeNode);

                        // do parent and index stuff
                        refDeviceTree[j].parent = null;
                        // Parent is read after Add, when the node already sits under its parent
                        // node; at top level it stays null.
                        if (newTreeNode.Parent != null)
                        {
                            if (newTreeNode.Parent.Tag is UsbDevice)
                            {
                                refDeviceTree[j].parent = (UsbDevice)(newTreeNode.Parent.Tag);
                            }
                        }
                    }
                }
            }
            // make everything stay consistant
            for (i = 0; i < targetNodes.Count; i++)
            {
                // sync port stuff
                tmpUsbDevice = (UsbDevice)(targetNodes[i].Tag);
                // Retained devices take the fresh hub port data. In the port list a retained entry
                // is kept only when the fresh slot holds a device with the same path; otherwise
                // the fresh entry, or null, replaces it. Example: old ports [X, Y] and fresh [X',
                // null, Z], with X' on X's path, give [X, null, Z].
                for (int j = 0; j < refDeviceTree.Count; j++)
                {
                    if (refDeviceTree[j] != null)
                    {
                        if (tmpUsbDevice.path == refDeviceTree[j].path)
                        {
                            tmpUsbDevice.children = refDeviceTree[j].children;
                            // The retained list is first brought to the fresh list's length, so
                            // both can be indexed together.
                            while (tmpUsbDevice.ports.Count > refDeviceTree[j].ports.Count)
                                tmpUsbDevice.ports.RemoveAt(tmpUsbDevice.ports.Count - 1);
                            while (tmpUsbDevice.ports.Count < refDeviceTree[j].ports.Count)
                                tmpUsbDevice.ports.Add(null);
                            for (int k = 0; k < tmpUsbDevice.ports.Count; k++)
                            {
                                if (tmpUsbDevice.ports[k] != null && refDeviceTree[j].ports[k] != null)
                                {
                                    if (tmpUsbDevice.ports[k].path != refDeviceTree[j].ports[k].path)
                                    {
                                        tmpUsbDevice.ports[k] = refDeviceTree[j].ports[k];
                                    }
                                }
                                else
                                {
                                    tmpUsbDevice.ports[k] = refDeviceTree[j].ports[k];
                                }
                            }
                            // do children stuff
                                SyncTree(targetNodes[i].Nodes, refDeviceTree[j].ports);                        
                            break;
                        }
                    }
                }
                // Every node at this level is expanded after each refresh.
                targetNodes[i].Expand();
            }
            return true;
        }
        /// <summary>
        /// Removes the subtree bottom-up: children go first through the recursion, so their events
        /// come before the parent's. For a removed node under a master hub with a reference object
        /// it raises FiberbyteSubNodeChanged, and for a Fiberbyte device with a reference object
        /// FiberbyteNodeDeleted, before the node leaves the tree.
        /// </summary>
        private bool                     RemoveNode(TreeNode targetNode)
        {
            while (targetNode.Nodes.Count > 0)
            {
                RemoveNode(targetNode.Nodes[0]);
            }
            if (targetNode.Parent != null)
            {
                if (targetNode.Parent.Tag is UsbDevice)
                {
                    UsbDevice      tmpDevice;

                    tmpDevice = (UsbDevice)(targetNode.Parent.Tag);
                    if (tmpDevice.vid == vid_Fiberbyte && tmpDevice.pid == pid_MasterHub)
                    {
                        if (tmpDevice.refObject != null)
                        {
                            if (FiberbyteSubNodeChanged != null)
                                FiberbyteSubNodeChanged(this, tmpDevice);
                        }
                    }
                }
            }
            if (targetNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice;

                tmpDevice = (UsbDevice)(targetNode.Tag);
                if (tmpDevice.vid == vid_Fiberbyte)
                {
                    if (tmpDevice.refObject != null)
                    {
                        if (FiberbyteNodeDeleted != null)
                            FiberbyteNodeDeleted(this, tmpDevice);
                    }
                }
            }
            targetNode.Remove();
            return true;
        }
        /// <summary>
        /// Walks the subtree parent first. A Fiberbyte device with index -1 takes the counter value
        /// and raises FiberbyteNodeAdded; because this happens before its children are visited, a
        /// reference object a handler sets on a master hub already counts in the child checks. Any
        /// node under a master hub with a reference object raises FiberbyteSubNodeChanged on every
        /// refresh. Always returns false.
        /// </summary>
        private bool                     AddFiberbyteModule(TreeNode targetNode, ref int fiberbyteIndex)
        {
            if (targetNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice;

                tmpDevice = (UsbDevice)(targetNode.Tag);
                if (tmpDevice.vid == vid_Fiberbyte)
                {
                    if (tmpDevice.index < 0)
                    {
                        tmpDevice.index = fiberbyteIndex;
                        fiberbyteIndex++;
                        if (FiberbyteNodeAdded != null)
                            FiberbyteNodeAdded(this, tmpDevice);
                    }
                }
            }
            if (targetNode.Parent != null)
            {
                if (targetNode.Parent.Tag is UsbDevice)
                {
                    UsbDevice      tmpDevice;

                    tmpDevice = (UsbDevice)(targetNode.Parent.Tag);
                    if (tmpDevice.vid == vid_Fiberbyte && tmpDevice.pid == pid_MasterHub)
                    {
                        if (tmpDevice.refObject != null)
                        {
                            if (FiberbyteSubNodeChanged != null)
                                FiberbyteSubNodeChanged(this, tmpDevice);
                        }
                    }
                }
            }
            for (int i = 0; i < targetNode.Nodes.Count; i++)
            {
                AddFiberbyteModule(targetNode.Nodes[i], ref fiberbyteIndex);
            }
            return false;
        }

        /// <summary>
        /// Raises nextIndex to one above the largest index in the subtree; devices at -1 leave it
        /// unchanged.
        /// </summary>
        private void                     NextFiberbyteIndex(TreeNode targetNode, ref int nextIndex)
        {
            if (targetNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice = (UsbDevice)(targetNode.Tag);
                if (tmpDevice.index >= nextIndex)
                    nextIndex = tmpDevice.index + 1;
            }
            for (int i = 0; i < targetNode.Nodes.Count; i++)
            {
                NextFiberbyteIndex(targetNode.Nodes[i], ref nextIndex);
            }
        }

        /// <summary>
        /// Selecting a non-Fiberbyte node raises nothing.
        /// </summary>
        private void usbTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!(e.Node.Tag is UsbDevice))
                return;
            UsbDevice  usbDevice = (UsbDevice)(e.Node.Tag);
            if (usbDevice.vid == vid_Fiberbyte)
            {
                // FIBERBYTE DEVICE ONLY
                if (FiberbyteNodeSelected != null)
                {
                    FiberbyteNodeSelected(this, (IUsbDev)usbDevice);
                }
            }
        }

        /// <summary>
        /// Runs for every check change, including ones made by code, so a handler can also veto
        /// cascaded and programmatic changes.
        /// </summary>
        private void usbTree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node.Tag is UsbDevice)
            {
                UsbDevice  usbDevice = (UsbDevice)(e.Node.Tag);
                bool    Cancel = false;

                if (FiberbyteNodeChecked != null)
                {
                    FiberbyteNodeChecked(this, (IUsbDev)usbDevice, ref Cancel);
                    if (Cancel)
                        e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Writing a child's Checked raises its own BeforeCheck and AfterCheck, so the change
        /// spreads through the whole subtree; a handler's Cancel stops it only at that child and
        /// below.
        /// </summary>
        private void usbTree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Go ahead and set/clear all the children
            for (int i = 0; i < e.Node.Nodes.Count; i++)
            {
                e.Node.Nodes[i].Checked = e.Node.Checked;
            }

            if (!(e.Node.Tag is UsbDevice))
                return;
            UsbDevice  usbDevice = (UsbDevice)(e.Node.Tag);
            // Only Fiberbyte devices record the state; SetSyncChecked finds Checked already
            // matching and leaves the node alone.
            if (usbDevice.vid == vid_Fiberbyte)
            {
                ((IUsbDev)(usbDevice)).SetSyncChecked(e.Node.Checked);
            }
            return;
        }

        /// <summary>
        /// Accepts an edit only for a Fiberbyte device with a reference object; every other case
        /// cancels it. With a handler, Cancel rejects the edit, and a non-null newText cancels the
        /// typed label and shows newText through SetText instead. Without a handler the typed label
        /// stands. LabelEdit is switched off on every path, so editing happens only through the
        /// Rename menu.
        /// </summary>
        private void usbTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (!(e.Node.Tag is UsbDevice))
            {
                e.CancelEdit = true;
                e.Node.TreeView.LabelEdit = false;
                return;
            }
            UsbDevice  usbDevice = (UsbDevice)e.Node.Tag;
            if (usbDevice.vid == vid_Fiberbyte)
            {
                if (usbDevice.refObject != null)
                {
                    // FIBERBYTE MODULE ONLY
                    bool    Cancel = false;
                    string  newText = e.Label;

                    if (FiberbyteNodeEdited != null)
                    {
                        FiberbyteNodeEdited(this, (IUsbDev)usbDevice, ref newText, ref Cancel);
                        if (Cancel)
                        {
                            e.CancelEdit = true;
                            e.Node.TreeView.LabelEdit = false;
                            return;
                        }
                        if (newText != null)
                        {
                            e.CancelEdit = true;
                            ((IUsbDev)(usbDevice)).SetText(newText);
                        }
                    }
                }
                else
                {
                    e.CancelEdit = true;
                    e.Node.TreeView.LabelEdit = false;
                    return;
                }
            }
            else
            {
                e.CancelEdit = true;
                e.Node.TreeView.LabelEdit = false;
                return;
            }
            e.Node.TreeView.LabelEdit = false;
            return;
        }

        /// <summary>
        /// Rename is enabled only for a selected Fiberbyte device that has a reference object.
        /// </summary>
        private void usbTreeMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TreeNode tmpNode;
            bool        oldState;
            bool        newState;

            tmpNode = usbTree.SelectedNode;

            oldState = false;
            if (tmpNode != null && tmpNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice;

                tmpDevice = (UsbDevice)(tmpNode.Tag);
                if (tmpDevice.vid == vid_Fiberbyte)
                {
                    if (tmpDevice.refObject != null)
                    {
                        oldState = true;
                    }
                }
            }
            newState = oldState;

            this.usbTreeMenu_Rename.Enabled = newState;
        }

        /// <summary>
        /// Repeats the Opening test; the item is enabled only when a node is selected, which the
        /// Tag access relies on. LabelEdit must be on before BeginEdit, which throws otherwise;
        /// AfterLabelEdit turns it off again.
        /// </summary>
        private void renameToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeNode tmpNode;
            bool        tmpState;

            tmpNode = usbTree.SelectedNode;

            tmpState = false;
            if (tmpNode.Tag is UsbDevice)
            {
                UsbDevice      tmpDevice;

                tmpDevice = (UsbDevice)(tmpNode.Tag);
                if (tmpDevice.vid == vid_Fiberbyte)
                {
                    if (tmpDevice.refObject != null)
                    {
                        tmpState = true;
                    }
                }
            }

            if (tmpState)
            {
                usbTree.LabelEdit = true;
                tmpNode.BeginEdit();
            }
            else
            {
                usbTree.LabelEdit = false;                
            }
        }

        // Protected .NET stuff
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Detaches the monitor callback and stops and disposes the timer, so no refresh stays
            // scheduled for a disposed control.
            if (disposing)
            {
                if (usbMonitor != null)
                    usbMonitor.Event = null;
                if (updateTimer != null)
                {
                    updateTimer.Stop();
                    updateTimer.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: the image keys named here are the ones SetNodeImages looks up, and the
        /// TreeView and menu events are wired to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FbUsbTree));
            this.usbTree = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.usbTreeMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.usbTreeMenu_Rename = new System.Windows.Forms.ToolStripMenuItem();
            this.usbTreeMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // usbTree
            // 
            this.usbTree.CheckBoxes = true;
            this.usbTree.ContextMenuStrip = this.usbTreeMenu;
            this.usbTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.usbTree.HideSelection = false;
            this.usbTree.ImageIndex = 0;
            this.usbTree.ImageList = this.imageList1;
            this.usbTree.Location = new System.Drawing.Point(0, 0);
            this.usbTree.Name = "usbTree";
            this.usbTree.SelectedImageIndex = 0;
            this.usbTree.Size = new System.Drawing.Size(194, 150);
            this.usbTree.TabIndex = 0;
            this.usbTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.usbTree_AfterCheck);
            this.usbTree.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.usbTree_BeforeCheck);
            this.usbTree.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.usbTree_AfterLabelEdit);
            this.usbTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.usbTree_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "imageRootHubDef");
            this.imageList1.Images.SetKeyName(1, "imageHubDef");
            this.imageList1.Images.SetKeyName(2, "imageDevDef");
            this.imageList1.Images.SetKeyName(3, "imageHubFbDef");
            this.imageList1.Images.SetKeyName(4, "imageDevFbDef");
            // 
            // usbTreeMenu
            // 
            this.usbTreeMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.usbTreeMenu_Rename});
            this.usbTreeMenu.Name = "usbTreeMenu";
            this.usbTreeMenu.Size = new System.Drawing.Size(125, 26);
            this.usbTreeMenu.Opening += new System.ComponentModel.CancelEventHandler(this.usbTreeMenu_Opening);
            // 
            // usbTreeMenu_Rename
            // 
            this.usbTreeMenu_Rename.Name = "usbTreeMenu_Rename";
            this.usbTreeMenu_Rename.Size = new System.Drawing.Size(152, 22);
            this.usbTreeMenu_Rename.Text = "Rename";
            this.usbTreeMenu_Rename.Click += new System.EventHandler(this.renameToolStripMenuItem_Click);
            // 
            // FbUsbTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.usbTree);
            this.Name = "FbUsbTree";
            this.Size = new System.Drawing.Size(194, 150);
            this.usbTreeMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

// Stand-in for the USB enumeration library's system object (fiberbyte_com.usb.SystemClass), the COM
// server that lists the machine's USB devices and hubs, opens hubs and reads their ports'
// connection information and string descriptors, and reports plug and unplug events.
// This replacement enumerates a simulated bus built from the shared device list (Stubs.SimDevices),
// read again at each enumeration:
//   - one host root hub (Hub set), whose ports hold the top-level devices (parent "-");
//   - for each Master Hub (pid 0xFB11) a hub chip (Hub set, a generic hub vid/pid) on its parent's
//     port; port 1 of the chip holds the Master Hub function (Device set), ports 2 to 4 hold the
//     devices whose parent is that Master Hub;
//   - every other device is a function (Device set) with vid 0x0ED5, its product id, high speed,
//     and manufacturer, product and serial-number strings (language 0x0409); its description
//     (DeviceDesc, the tree's first label) is the product name.
// A device whose parent is not on the bus, or whose port is taken, is not plugged in.
// Driver keys and interface paths are made from the serial number, so they stay the same across
// scans. The monitor polls the list file every 500 ms and calls IEvent.CallBack when it changes;
// like a COM callback to an apartment-threaded object, the call is posted to the synchronization
// context of the thread that set Event, when it has one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Stubs;

namespace fiberbyte_com.usb
{
    /// <summary>The library's system object: device sets, hubs and the plug/unplug monitor.</summary>
    public class SystemClass : ISystem
    {
        // The Windows device interface classes of USB devices and USB hubs.
        private static readonly Guid DeviceClass = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        private static readonly Guid HubClass = new Guid("F18A0E88-C30C-11D0-8815-00A0C906BED8");

        public Guid Device { get { return DeviceClass; } }
        public Guid Hub { get { return HubClass; } }

        public ISet GetSet(Guid interfaceClass)
        {
            SimBus bus = new SimBus(SimDevices.Read());
            List<IDevice> devices = new List<IDevice>();
            foreach (SimNode node in bus.Nodes)
            {
                if ((node.IsHub ? HubClass : DeviceClass) == interfaceClass)
                    devices.Add(new SimUsbDevice(node, interfaceClass));
            }
            return new SimSet(devices);
        }

        public IHub CreateHub(IDevice device)
        {
            SimUsbDevice simDevice = device as SimUsbDevice;
            if (simDevice == null || !simDevice.Node.IsHub)
                throw new COMException("The device is not a hub.", unchecked((int)0x80070001));
            return new SimHub(simDevice.Node);
        }

        public IMonitor CreateMonitor()
        {
            return new SimMonitor();
        }
    }

    /// <summary>One device or hub of the simulated bus, with the nodes on its ports.</summary>
    internal class SimNode
    {
        public const ushort VidMaker = 0x0ED5;
        public const ushort VidHubChip = 0x0424, PidHubChip = 0x2514;
        private const int MinPorts = 4;

        public bool IsHub;
        public string Key;              // unique, made from the role and the serial number
        public string Serial;           // null for the root hub and hub chips
        public ushort Vid, Pid;
        public string Description;
        /// <summary>Port i+1 holds Ports[i]; null is an empty port.</summary>
        public SimNode[] Ports;

        public string Driver { get { return "{36FC9E60-C465-11CF-8056-444553540000}\\" + Key; } }

        public string Path(Guid interfaceClass)
        {
            return "\\\\?\\usb#vid_" + Vid.ToString("x4") + "&pid_" + Pid.ToString("x4") + "#" + Key
                + "#{" + interfaceClass.ToString() + "}";
        }

        public static string Name(int pid)
        {
            switch (pid)
            {
                case ixtabex_com.sync.SimMasterHub.ProductId: return "Master Hub";
                case ixtabex_com.sync.SimLegato.ProductId: return "Legato";
                case ixtabex_com.sync.SimDaqGII.ProductId: return "DAQ-2500X GII";
                case hsi.EngineInstanceClass.ProductId: return "DAQ-2500X";
                case 0xDB10: return "Board36";
                default: return "USB device";
            }
        }

        /// <summary>Plugs a node into port (from 1); false when the port is taken or out of range.</summary>
        public bool Plug(int port, SimNode node)
        {
            if (port < 1 || port > Ports.Length || Ports[port - 1] != null)
                return false;
            Ports[port - 1] = node;
            return true;
        }

        public static SimNode NewHub(string key, string description, int ports)
        {
            return new SimNode
            {
                IsHub = true, Key = key, Description = description, Vid = VidHubChip, Pid = PidHubChip,
                Ports = new SimNode[Math.Min(Math.Max(ports, MinPorts), 255)]
            };
        }
    }

    /// <summary>The bus as the device list describes it now.</summary>
    internal class SimBus
    {
        /// <summary>Root hub first, then every plugged node, parents before children.</summary>
        public readonly List<SimNode> Nodes = new List<SimNode>();
        private readonly List<SimDevice> list;

        public SimBus(List<SimDevice> list)
        {
            this.list = list;
            SimNode root = SimNode.NewHub("ROOT_HUB", "USB Root Hub", MaxPort(null));
            root.Vid = 0;
            root.Pid = 0;
            Nodes.Add(root);
            PlugChildren(root, null);
        }

        private int MaxPort(string parent)
        {
            int max = 0;
            foreach (SimDevice d in list)
            {
                if (d.Parent == parent)
                    max = Math.Max(max, d.Port);
            }
            return max;
        }

        /// <summary>Plugs the devices whose parent is parentSerial into the hub's free ports.</summary>
        private void PlugChildren(SimNode hub, string parentSerial)
        {
            foreach (SimDevice d in list)
            {
                if (d.Parent != parentSerial || Nodes.Exists(n => n.Serial == d.Serial))
                    continue;
                SimNode function = new SimNode
                {
                    Key = d.Serial, Serial = d.Serial, Vid = SimNode.VidMaker, Pid = (ushort)d.Pid,
                    Description = SimNode.Name(d.Pid)
                };
                if (d.Pid != ixtabex_com.sync.SimMasterHub.ProductId)
                {
                    if (hub.Plug(d.Port, function))
                        Nodes.Add(function);
                    continue;
                }
                // A Master Hub is a hub chip with the Master Hub function on its port 1.
                SimNode chip = SimNode.NewHub("HUB_" + d.Serial, "Generic USB Hub", MaxPort(d.Serial));
                if (!hub.Plug(d.Port, chip))
                    continue;
                chip.Plug(1, function);
                Nodes.Add(chip);
                Nodes.Add(function);
                PlugChildren(chip, d.Serial);
            }
        }
    }

    internal class SimSet : ISet
    {
        private readonly List<IDevice> devices;

        public SimSet(List<IDevice> devices) { this.devices = devices; }

        public IDevice EnumDevices(uint index)
        {
            return index < devices.Count ? devices[(int)index] : null;
        }
    }

    internal class SimUsbDevice : IDevice, IInterface
    {
        public readonly SimNode Node;
        private readonly Guid interfaceClass;

        public SimUsbDevice(SimNode node, Guid interfaceClass)
        {
            Node = node;
            this.interfaceClass = interfaceClass;
        }

        public string Driver { get { return Node.Driver; } }
        /// <summary>The product name.</summary>
        public string DeviceDesc { get { return Node.Description; } }
        public string Path { get { return Node.Path(interfaceClass); } }

        public IInterface EnumInterfaces(Guid interfaceClass, uint index)
        {
            return interfaceClass == this.interfaceClass && index == 0 ? this : null;
        }
    }

    internal class SimHub : IHub
    {
        private readonly SimNode node;

        public SimHub(SimNode node) { this.node = node; }

        public NodeInformation GetNodeInformation()
        {
            NodeInformation info = new NodeInformation();
            info.Hub.HubDescriptor.bNumberOfPorts = (byte)node.Ports.Length;
            return info;
        }

        public IPort GetPort(uint portNumber)
        {
            if (portNumber < 1 || portNumber > node.Ports.Length)
                throw new COMException("No such hub port.", unchecked((int)0x80070057));
            return new SimPort(node.Ports[portNumber - 1]);
        }
    }

    internal class SimPort : IPort
    {
        private const byte StrManufacturer = 1, StrProduct = 2, StrSerial = 3;
        private const ushort English = 0x0409;
        private readonly SimNode node;          // null: nothing connected

        public SimPort(SimNode node) { this.node = node; }

        public NodeConnectionInformation GetNodeConnectionInformation()
        {
            NodeConnectionInformation info = new NodeConnectionInformation();
            if (node == null)
                return info;
            info.ConnectionStatus = ConnectionStatus.DeviceConnected;
            info.LowSpeed = 2;
            info.DeviceDescriptor.idVendor = node.Vid;
            info.DeviceDescriptor.idProduct = node.Pid;
            info.DeviceDescriptor.iProduct = StrProduct;
            if (node.Serial != null)
            {
                info.DeviceDescriptor.iManufacturer = StrManufacturer;
                info.DeviceDescriptor.iSerialNumber = StrSerial;
            }
            return info;
        }

        public string GetNodeConnectionDriverkeyName()
        {
            Connected();
            return node.Driver;
        }

        public ushort[] GetLanguageList()
        {
            Connected();
            return new ushort[] { English };
        }

        public string GetDescriptorFromNodeConnection(byte index, ushort languageId)
        {
            Connected();
            if (languageId == English)
            {
                if (index == StrProduct)
                    return node.Description;
                if (index == StrManufacturer && node.Serial != null)
                    return "Vendor 0x0ED5";
                if (index == StrSerial && node.Serial != null)
                    return node.Serial;
            }
            throw new COMException("No such string descriptor.", unchecked((int)0x8007001F));
        }

        private void Connected()
        {
            if (node == null)
                throw new COMException("No device is connected to the port.", unchecked((int)0x8007048F));
        }
    }

    /// <summary>Polls the device list and calls Event.CallBack when it changes.</summary>
    internal class SimMonitor : IMonitor
    {
        private const int PollMs = 500;
        private readonly object sync = new object();
        private IEvent callback;
        private SynchronizationContext context;
        private Thread watcher;

        public IEvent Event
        {
            get { lock (sync) return callback; }
            set
            {
                lock (sync)
                {
                    callback = value;
                    context = SynchronizationContext.Current;
                    if (value != null && watcher == null)
                    {
                        watcher = new Thread(Watch) { IsBackground = true, Name = "usb monitor" };
                        watcher.Start(ReadList());
                    }
                }
            }
        }

        /// <summary>The list's text, or null when it cannot be read now.</summary>
        private static string ReadList()
        {
            try
            {
                string path = SimDevices.ListPath;
                return File.Exists(path) ? File.ReadAllText(path) : "";
            }
            catch (IOException)
            {
                return null;
            }
        }

        private void Watch(object first)
        {
            string last = (string)first;
            while (true)
            {
                Thread.Sleep(PollMs);
                IEvent target;
                SynchronizationContext post;
                lock (sync)
                {
                    if (callback == null)
                    {
                        watcher = null;
                        return;
                    }
                    target = callback;
                    post = context;
                }
                string now = ReadList();
                if (now == null || now == last)
                    continue;
                if (last != null)
                {
                    if (post != null)
                        post.Post(state => { if (Event == target) target.CallBack(); }, null);
                    else
                        target.CallBack();
                }
                last = now;
            }
        }
    }
}

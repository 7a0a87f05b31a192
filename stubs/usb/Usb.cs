// Stand-in for the USB enumeration library (namespace fiberbyte_com.usb), a COM server that lists
// the machine's USB devices, hubs and hub ports on Windows. This replacement enumerates a simulated
// bus built from the shared device list (Stubs.SimDevices); see SimBus.cs.
using System;

namespace fiberbyte_com.usb
{
    /// <summary>Told by the monitor when devices are plugged or unplugged.</summary>
    public interface IEvent { void CallBack(); }
    public interface IMonitor { IEvent Event { get; set; } }

    public interface ISystem
    {
        /// <summary>Interface class of USB functions (non-hub devices).</summary>
        Guid Device { get; }
        /// <summary>Interface class of USB hubs (root hubs and external hubs).</summary>
        Guid Hub { get; }
        ISet GetSet(Guid interfaceClass);
        /// <summary>Opens a device as a hub; throws when it is not one.</summary>
        IHub CreateHub(IDevice device);
        IMonitor CreateMonitor();
    }

    /// <summary>The devices of one interface class.</summary>
    public interface ISet
    {
        /// <summary>The index-th device, or null past the end.</summary>
        IDevice EnumDevices(uint index);
    }

    public interface IDevice
    {
        /// <summary>Driver key; the parent hub's port names the same key.</summary>
        string Driver { get; }
        string DeviceDesc { get; }
        IInterface EnumInterfaces(Guid interfaceClass, uint index);
    }

    public interface IInterface { string Path { get; } }

    public interface IHub
    {
        NodeInformation GetNodeInformation();
        /// <summary>Port 1 to bNumberOfPorts.</summary>
        IPort GetPort(uint portNumber);
    }

    public interface IPort
    {
        NodeConnectionInformation GetNodeConnectionInformation();
        string GetNodeConnectionDriverkeyName();
        ushort[] GetLanguageList();
        string GetDescriptorFromNodeConnection(byte index, ushort languageId);
    }

    public enum ConnectionStatus { NoDeviceConnected = 0, DeviceConnected = 1 }

    public struct DeviceDescriptor
    {
        public ushort idVendor;
        public ushort idProduct;
        public byte iManufacturer;
        public byte iProduct;
        public byte iSerialNumber;
    }

    public struct NodeConnectionInformation
    {
        public ConnectionStatus ConnectionStatus;
        public DeviceDescriptor DeviceDescriptor;
        /// <summary>Connection speed: 0 low, 1 full, 2 high.</summary>
        public byte LowSpeed;
    }

    public struct HubDescriptor { public byte bNumberOfPorts; }
    public struct HubInformation { public HubDescriptor HubDescriptor; }
    public struct NodeInformation { public HubInformation Hub; }
}

// Stand-in for the sync server library (namespace ixtabex_com.sync), the COM server that talks to
// the timing modules (Master Hub, Legato, DAQ). This replacement gives, for a serial in the shared
// device list (Stubs.SimDevices), a simulated device of the kind its product id names.
namespace ixtabex_com.sync
{
    public enum DeviceSpeed { NotPresent = 0, FullSpeed = 1, HighSpeed = 2, high_speed = HighSpeed }

    /// <summary>Told of the progress of a long operation, as a fraction 0..1.</summary>
    public interface IProgress { void SetProgress(double fraction); }

    public interface ISystem
    {
        /// <summary>The device object for a serial: IMasterHub for a Master Hub, ILegato for a Legato, IDaq for a DAQ-2500X GII.</summary>
        object Create(string serialNumber);
    }

    /// <summary>The Master Hub: USB hub with the sync clock and an optional GPS receiver.</summary>
    public interface IMasterHub
    {
        DeviceSpeed Speed { get; }
        /// <summary>Throws when the device does not answer.</summary>
        void Check();
        /// <summary>The clock, in 10 ns ticks.</summary>
        ulong GetCurrentTime();
        void GpsEnable(bool enable);
        bool GpsPulsePresent();
        /// <summary>Bytes received from the GPS receiver since the last call, or null.</summary>
        byte[] GetGpsStream();
        void SetBncPpsSource();
        void SetRj45PpsSource();
    }

    /// <summary>The sync server: opens the module device of a serial in the device list.</summary>
    public class System : ISystem
    {
        public System() { }

        /// <summary>The simulated device of the serial's product id; throws a COMException for a
        /// serial that is not plugged in or of no sync kind.</summary>
        public object Create(string serialNumber)
        {
            Stubs.SimDevice dev = Stubs.SimDevices.Find(serialNumber);
            switch (dev == null ? 0 : dev.Pid)
            {
                case SimMasterHub.ProductId:
                    return new SimMasterHub(serialNumber);
                case SimLegato.ProductId:
                    return new SimLegato(serialNumber);
                case SimDaqGII.ProductId:
                    return new SimDaqGII(serialNumber);
                default:
                    throw new global::System.Runtime.InteropServices.COMException(
                        "No sync module with serial number '" + serialNumber + "' is connected.", unchecked((int)0x80004005));
            }
        }
    }
}

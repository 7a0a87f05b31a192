// Stand-in for the DAQ engine driver library (namespaces hsi and hsi2) and the DAQ-2500X module
// it drives. The real library is a COM server for the hardware and can't be had; this one
// simulates the module: it lists the DAQ-2500X entries (product id 0xF201) of the shared device
// list (Stubs.SimDevices) and computes each record from the configuration and a clock.
// Several editions of the library spell some names differently; each spelling the programs use
// is kept, with one value where they mean the same.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Stubs;

namespace hsi
{
    public enum DaqState { Unknown = 0, Stopped = 1, Idle = Stopped, DaqStop = Stopped, Running = 2, DataReady = 3, Transfering = 4, Undefined = 5 }
    public enum DaqAnalogChannelMode { Disabled = 0, AnalogNotUsed = Disabled, SingleEnded = 1, Sigle = SingleEnded, AnalogIndividualWithGainRanging = SingleEnded, Differential = 2 }
    public enum DaqAcquisitionMode { Continuous = 0, Finite = 1 }

    public interface ITrigger { }
    public interface IExternalTrigger : ITrigger { bool RisingEdge { get; set; } }
    public interface ITime { int UsbFrame { get; } uint PcClock { get; } DateTime Date { get; } }
    public interface IModuleInfo { string SerialString { get; } }
    public interface IModulesInfo { void UsbUpdate(); int Count { get; } IModuleInfo this[int index] { get; } }
    /// <summary>Base of the input and output targets that CreateIo returns.</summary>
    public interface IIo { }
    public interface IEngine { IModulesInfo ModulesInfo { get; } IIo CreateIo(string serial); }

    public interface IDaqGainInfo { int Value { get; } double Offset { get; } double Multiplier { get; } }
    public interface IDaqGainsInfo { int Count { get; } IDaqGainInfo this[int index] { get; } }
    public interface IDaqAnalogChannelInfo { int InputsCount { get; } bool IsBipolar { get; } double VoltageMax { get; } bool IsFilterPresent { get; } IDaqGainsInfo Gains { get; } }
    public interface IDaqAnalogChannelsInfo { int Count { get; } IDaqAnalogChannelInfo this[int index] { get; } }
    public interface IDaqDioInfo { int Count { get; } }
    public interface IDaqInfo
    {
        string SerialString { get; }
        string Type { get; }
        int SamplePeriodResolution { get; }
        int SamplePeriodMin { get; }
        int SamplePeriodMax { get; }
        int TimeSlotsCount { get; }
        int BufferSize { get; }
        IDaqAnalogChannelsInfo AnalogChannels { get; }
        IDaqDioInfo Dio { get; }
    }

    public interface IDaqTimeSlotConfig { int Input { get; set; } }
    public interface IDaqTimeSlotsConfig { int Count { get; } IDaqTimeSlotConfig this[int index] { get; } }
    public interface IDaqAnalogChannelConfig { DaqAnalogChannelMode Mode { get; set; } int GainSetting { get; set; } bool Filter { get; set; } IDaqTimeSlotsConfig TimeSlots { get; } }
    public interface IDaqAnalogChannelsConfig { int Count { get; } IDaqAnalogChannelConfig this[int index] { get; } }
    public interface IDaqDioBitConfig { bool Output { get; set; } }
    public interface IDaqDioConfig { bool InputEnable { get; set; } }
    /// <summary>Configuration; AcquisitionMode 0 = continuous, 1 = finite (burst).</summary>
    public interface IDaqConfig
    {
        int SamplePeriod { get; set; }
        int AcquisitionMode { get; set; }
        int AcquisitionCyclesCount { get; set; }
        IDaqDioConfig Dio { get; }
        IDaqAnalogChannelsConfig AnalogChannels { get; }
    }
    /// <summary>The configuration as the IDaqDevice edition spells it: AcquisitionMode is an enum.</summary>
    public interface IDaqDeviceConfig
    {
        int SamplePeriod { get; set; }
        DaqAcquisitionMode AcquisitionMode { get; set; }
        int AcquisitionCyclesCount { get; set; }
        IDaqDioConfig Dio { get; }
        IDaqAnalogChannelsConfig AnalogChannels { get; }
    }

    public interface IDaqAnalogChannelsData { int Count { get; } int this[int index] { get; } }
    public interface IDaqTimeSlotData { IDaqAnalogChannelsData AnalogChannels { get; } bool[] DigitalInputs { get; } }
    public interface IDaqAcquisitionCycleData { int Count { get; } IDaqTimeSlotData this[int slot] { get; } }
    /// <summary>Records of one transfer: per record two counter words (high first), then per time
    /// slot one word per enabled channel and the digital word when digital inputs are enabled.</summary>
    public interface IDaqData
    {
        int Count { get; }
        ushort[] GetRawData();
        int AnalogChannelsCount { get; }
        ITime StartTime { get; }
        int GetAnalogChannelNumber(int index);
        int GetAnalogChannelInput(int index, int timeSlot);
    }

    public interface IDaqIo : IIo
    {
        IDaqInfo Info { get; }
        IDaqConfig Config { get; }
        DaqState State { get; }
        bool PowerState { get; }
        bool FrontButtonState { get; }
        void Start(ITrigger trigger);
        void Stop(ITrigger trigger);
        IDaqData GetData();
        IDaqAcquisitionCycleData GetCurrentData();
        double[] GetCurrentCalibration();
        void DeviceReset(bool reload);
        bool DeviceSelfTest();
    }
    /// <summary>The I/O interface as the IDaqDevice edition spells it.</summary>
    public interface IDaqDevice : IIo
    {
        IDaqDeviceConfig Config { get; }
        DaqState State { get; }
        void Start(ITrigger trigger);
        void Stop(ITrigger trigger);
        IDaqData GetData();
        double[] GetCurrentCalibration();
    }

    /// <summary>The engine: lists the simulated modules and opens them.</summary>
    public class EngineInstanceClass : IEngine, hsi2.IEngine2
    {
        public const int ProductId = 0xF201;
        private readonly ModulesInfoList modules = new ModulesInfoList();
        private Exception lastError;

        public IModulesInfo ModulesInfo { get { return modules; } }

        public IIo CreateIo(string serial)
        {
            SimDevice dev = SimDevices.Find(serial);
            if (dev == null || dev.Pid != ProductId)
            {
                lastError = new COMException("No DAQ module with serial number '" + serial + "' is connected.", unchecked((int)0x80004005));
                throw lastError;
            }
            lastError = null;
            return new SimDaq(serial);
        }

        public IExternalTrigger CreateExternalTrigger() { return new ExternalTrigger(); }

        public void CheckLastError()
        {
            Exception e = lastError;
            lastError = null;
            if (e != null)
                throw e;
        }

        private class ExternalTrigger : IExternalTrigger { public bool RisingEdge { get; set; } }

        private class ModulesInfoList : IModulesInfo
        {
            private List<IModuleInfo> list = new List<IModuleInfo>();
            public void UsbUpdate()
            {
                List<IModuleInfo> found = new List<IModuleInfo>();
                foreach (SimDevice d in SimDevices.Read())
                    if (d.Pid == ProductId)
                        found.Add(new ModuleInfo(d.Serial));
                list = found;
            }
            public int Count { get { return list.Count; } }
            public IModuleInfo this[int index] { get { return list[index]; } }
        }

        private class ModuleInfo : IModuleInfo
        {
            public ModuleInfo(string serial) { SerialString = serial; }
            public string SerialString { get; private set; }
        }
    }
}

namespace hsi2
{
    using hsi;
    public interface IEngine2 : IEngine { IExternalTrigger CreateExternalTrigger(); void CheckLastError(); }
    /// <summary>A trigger with an offset, in ms, from the synchronised start.</summary>
    public interface IOffsetTrigger2 : ITrigger { double Offset2 { get; } }
    public interface IDaqDioConfig2 : IDaqDioConfig
    {
        int Count { get; }
        IDaqDioBitConfig this[int index] { get; }
        byte AcquisitionOutput2 { get; set; }
        bool AcquisitionOutputEnabled2 { get; set; }
    }
    public interface IDaqConfig2 : IDaqConfig { IDaqDioConfig2 Dio2 { get; } }
    public interface IDaqIo2 : IDaqIo { IDaqConfig2 Config2 { get; } void Ping2(); }
}

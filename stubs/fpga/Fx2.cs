// Stand-in for the FX2 USB-chip library (namespace fiberbyte_com.fx2) through which a module's
// FPGA is reached: the FPGA register file (IFPGAlowCpt), endpoint 0 that loads an FPGA image
// (IEndPoint0) and the sync slave's debug readings (Slave.InSync). The simulated FPGA holds 256
// byte registers; loading an image clears them. While the command log is on, each register command
// whose kind is in the log mask is appended to CommandLogPath.
using System;
using System.Globalization;
using System.IO;

namespace fiberbyte_com.fx2
{
    /// <summary>Access to a block of FPGA registers.</summary>
    public struct FPGAArrayF
    {
        public byte Address;
        public byte Number;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] Val;
    }

    public interface IFPGAlowCpt
    {
        void SetByte(byte address, byte data);
        void GetByte(byte address, ref byte data);
        /// <summary>Reads Number registers from Address into Val; status 0 is success.</summary>
        void GetArray(ref FPGAArrayF array, ref byte status);
        void SetArray(ref FPGAArrayF array, ref byte status);
        /// <summary>1 starts the command log, 0 stops it.</summary>
        void EnableFileLog(int enable);
        void SetLogMask(int mask);
    }

    public interface IEndPoint0 { void LoadFpga(byte[] image); }

    public interface IDevice
    {
        IFPGAlowCpt FPGAlowCpt { get; }
        IEndPoint0 EndPoint0 { get; }
    }

    public interface IInSync
    {
        /// <summary>The phase integrator, with the PWM and VCXO control values.</summary>
        ushort GetPhIntegratorDBG(ref byte pwm, ref ushort vcxo);
    }

    /// <summary>The module's sync slave.</summary>
    public class Slave
    {
        public Slave(IInSync inSync) { InSync = inSync; }
        public IInSync InSync { get; private set; }
    }

    /// <summary>The simulated FX2 chip and FPGA of one module.</summary>
    public class SimFx2 : IDevice, IFPGAlowCpt, IEndPoint0
    {
        /// <summary>Log mask bits: byte commands, block commands, image loads.</summary>
        public const int LogBytes = 1, LogArrays = 2, LogLoads = 4;

        private readonly byte[] registers = new byte[256];
        private bool logging;
        private int logMask;

        public SimFx2(string serial)
        {
            CommandLogPath = Path.Combine(Path.GetTempPath(), "fx2_" + serial + ".log");
        }

        public IFPGAlowCpt FPGAlowCpt { get { return this; } }
        public IEndPoint0 EndPoint0 { get { return this; } }
        public string CommandLogPath { get; private set; }
        /// <summary>The image last loaded, or null.</summary>
        public byte[] FpgaImage { get; private set; }

        public void SetByte(byte address, byte data)
        {
            registers[address] = data;
            Log(LogBytes, "SetByte 0x{0:X2} 0x{1:X2}", address, data);
        }

        public void GetByte(byte address, ref byte data)
        {
            data = registers[address];
            Log(LogBytes, "GetByte 0x{0:X2} 0x{1:X2}", address, data);
        }

        public void GetArray(ref FPGAArrayF array, ref byte status)
        {
            for (int i = 0; i < array.Number; i++)
                array.Val[i] = registers[(byte)(array.Address + i)];
            status = 0;
            Log(LogArrays, "GetArray 0x{0:X2} {1}", array.Address, array.Number);
        }

        public void SetArray(ref FPGAArrayF array, ref byte status)
        {
            for (int i = 0; i < array.Number; i++)
                registers[(byte)(array.Address + i)] = array.Val[i];
            status = 0;
            Log(LogArrays, "SetArray 0x{0:X2} {1}", array.Address, array.Number);
        }

        public void LoadFpga(byte[] image)
        {
            FpgaImage = (byte[])image.Clone();
            Array.Clear(registers, 0, registers.Length);
            Log(LogLoads, "LoadFpga {0} bytes", image.Length);
        }

        public void EnableFileLog(int enable) { logging = enable != 0; }
        public void SetLogMask(int mask) { logMask = mask; }

        private void Log(int kind, string format, params object[] args)
        {
            if (logging && (logMask & kind) != 0)
                File.AppendAllText(CommandLogPath, string.Format(CultureInfo.InvariantCulture, format, args) + Environment.NewLine);
        }
    }

    /// <summary>The sync loop's debug values, swinging slowly with the module's clock (10 ns ticks)
    /// about mid-scale: phase integrator 16 bits, PWM 8 bits, VCXO 12 bits.</summary>
    public class SimInSync : IInSync
    {
        private readonly Func<ulong> clock;

        public SimInSync(Func<ulong> clock) { this.clock = clock; }

        public ushort GetPhIntegratorDBG(ref byte pwm, ref ushort vcxo)
        {
            double phase = clock() / 1e8 * 2 * Math.PI / 60.0;   // one swing a minute
            pwm = (byte)(0x80 + 0x30 * Math.Sin(phase));
            vcxo = (ushort)(0x800 + 0x200 * Math.Cos(phase));
            return (ushort)(0x8000 + 0x1000 * Math.Sin(phase));
        }
    }
}

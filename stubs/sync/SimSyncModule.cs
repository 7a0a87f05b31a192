// Stand-in support: what the simulated modules of the sync server (SimLegato, SimDaqGII) share as
// devices: the link, the power from the device list, a 10 ns clock that reads the Master Hub's
// clock once Sync has run, a start now or on a tick of the clock, and GetData, which hands out the
// 16-bit words (low byte first) that the module has made for the time since its start.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ixtabex_com.sync
{
    public abstract class SimSyncModule
    {
        protected readonly object sync = new object();
        protected readonly Queue<ushort> pending = new Queue<ushort>();
        private readonly string serial;
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private IMasterHub hub;
        private bool running;
        private ulong startTick;

        protected SimSyncModule(string serial) { this.serial = serial; }

        public DeviceSpeed Speed { get { return DeviceSpeed.HighSpeed; } }
        public bool IsPowerOn { get { return Stubs.SimDevices.Find(serial) != null; } }

        /// <summary>Its own clock, or the Master Hub's once synced.</summary>
        public ulong GetCurrentTime()
        {
            if (hub != null)
                return hub.GetCurrentTime();
            return SimMasterHub.TenNsTicks(clock);
        }

        public void Sync(IMasterHub masterHub, IProgress owner)
        {
            ReportProgress(owner);
            hub = masterHub;
        }

        /// <summary>Reports a measurement's progress to its owner, if any, in four steps.</summary>
        internal static void ReportProgress(IProgress owner)
        {
            if (owner == null)
                return;
            for (int step = 1; step <= 4; step++)
                owner.SetProgress(step / 4.0);
        }

        /// <summary>Synced to a Master Hub that still answers.</summary>
        public bool InSync
        {
            get
            {
                if (hub == null)
                    return false;
                try { hub.Check(); return true; }
                catch (COMException) { return false; }
            }
        }

        public void Start() { StartAt(GetCurrentTime()); }
        public void PostponedStart(ulong the10NsTick) { StartAt(the10NsTick); }

        private void StartAt(ulong tick)
        {
            lock (sync)
            {
                pending.Clear();
                Started();
                startTick = tick;
                running = true;
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                running = false;
                pending.Clear();
            }
        }

        public void GetData(ref byte[] buffer, ref uint nBytes)
        {
            lock (sync)
            {
                ulong now = GetCurrentTime();
                if (running && now >= startTick)
                    Produce(now - startTick);
                int words = Math.Min(pending.Count, (int)(nBytes / 2));
                for (int i = 0; i < words; i++)
                {
                    ushort word = pending.Dequeue();
                    buffer[2 * i] = (byte)word;
                    buffer[2 * i + 1] = (byte)(word >> 8);
                }
                nBytes = (uint)(words * 2);
            }
        }

        /// <summary>Forgets what an earlier run made.</summary>
        protected abstract void Started();

        /// <summary>Queues the words made by elapsed 10 ns ticks since the start.</summary>
        protected abstract void Produce(ulong elapsed);
    }
}

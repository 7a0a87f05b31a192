/*
 * Two small value types: one pairs a tick count with a flag, and the other holds a description and
 * three delays, with ToString returning the description.
 */
namespace Modules.Legato
{
	public struct EventType
	{
		public ulong tick;
		public bool tickEvent;
		public EventType(ulong theTick, bool theEvent)
		{
			this.tick = theTick;
			this.tickEvent = theEvent;
		}
	}
    public struct SondaProbeType
    {
        private double probeOutDelay;
        private double probeInDelay;
        /// <summary>
        /// Unlike the other delays this is a public field, so it can be changed directly as well as
        /// read through ProbeConnDelay.
        /// </summary>
        public double probeConnDelay;
        private string desc;
        public SondaProbeType(string theDesc, double theOutDelay, double theInDelay,
            double theConnDelay)
        {
            this.probeOutDelay = theOutDelay;
            this.probeInDelay = theInDelay;
            this.probeConnDelay = theConnDelay;
            this.desc = theDesc;
        }
        public double ProbeOutDelay
        {
            get { return this.probeOutDelay; }
        }
        public double ProbeInDelay
        {
            get { return this.probeInDelay; }
        }
        public double ProbeConnDelay
        {
            get { return this.probeConnDelay; }
        }
        public override string ToString()
        {
            return this.desc;
        }
    }
}

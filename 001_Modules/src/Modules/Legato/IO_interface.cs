namespace Modules.Legato
{
    /// <summary>How an output channel makes its pattern: the user's own pattern, as a new channel
    /// does (userPattern is the same mode under its other name), or a square wave of a set frequency.</summary>
    public enum OutputModeType { userDefined, setFreq, userPattern = userDefined }

    /// <summary>
    /// One Legato I/O channel as the module's tabs see it: its mode, output pattern, delays and
    /// start confirmation. Times are in seconds, pattern times in ns unless a name says ticks.
    /// </summary>
    public interface IO_interface
    {
        string IoName();
        string IoDesc();
        int IoIndex();
        bool SetOutputMode(OutputModeType theOutputType);
        OutputModeType OutputMode();
        void SetOutputInitialState(bool theState);
        bool OutputInitialState();
        double PropogationDelayTx();
        double PropogationDelayRx();
        /// <summary>Sends the channel's settings to the device; "" when the start may go on.</summary>
        string ConfirmAcqStart();
        double InternalTxDelay();
        double InternalRxDelay();
        SondaProbeType SondaProbe();
        double ValidateOutputFreq(double theFreq);
        double OutputFreq();
        bool SetOutputFreq(double theFreq);
        bool SetOutputFreqBase(Com.Ixtabex.DataDef.FreqBase theFreqBase);
        Com.Ixtabex.DataDef.FreqBase OutputFreqBase();
        bool LastInState();
        bool SetLastInState(bool theState);
        bool SetOutput(bool isOutput);
        bool IsOutput();
        ixtabex_com.sync.LegatoTick TimeBase();
        int TimeBaseNs();
        EventType PatternEvent(int theEventNdx);
        int PatternEventCount();
        bool PatternEventsClear();
        bool PatternEventsSetRepeat(ulong theNs);
        string PatternNsCoarseToggle(ulong theNs);
        string PatternNsCoarseHiLo(ulong theNs, bool theState);
        string PatternNsShiftFineOut(ulong theNs, ulong theShiftNs);
        string PatternNsShiftFineIn(ulong theNs, ulong theShiftNs);
        string PatternNsFineMove(ulong theStartNs, ulong theEndNs);
        bool PatternNsIsEvent(ulong theNs, out bool isLowHigh);
        bool PatternEventAdd(ulong theTick, bool theState);
        bool PatternEmptyModeSet(legato_engine.PatternEmptyBehavour theBehaviour);
        legato_engine.PatternEmptyBehavour PatternEmptyMode();
    }
}

namespace Com.Ixtabex.DataDef
{
    /// <summary>The unit a frequency is shown in. The order is that of the output wizard's units list.</summary>
    public enum FreqBase { MHz, KHz, Hz }
}

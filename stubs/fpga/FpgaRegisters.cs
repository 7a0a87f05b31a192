// Stand-in for the FPGA register map library (namespace gov.nist.isd.smi.private1): the addresses
// of the sync FPGA's read registers.
namespace gov.nist.isd.smi.private1
{
    public enum FpgaRead : byte
    {
        pll_status = 0x10,
        dac_register_cint_h = 0x14,
        packet_buffer_1pps_count = 0x20
    }
}

/*
 * Holds one input channel's name, enabled flag and I/O number; ToString returns only the name.
 */
namespace Modules.Legato
{
    internal struct InputChannelStruct
    {
        public override string ToString()
        {
            return name;
        }

        public string name;
        public bool enabled;
        public int ioNum;
    }
}

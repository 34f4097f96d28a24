/*
 * Reads a fixed 20-byte header from an in-memory block: two bytes, four little-endian 32-bit
 * integers, then two bytes.
 */
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOOcrReader
    {
        public ELOOcrReader(byte[] data)
        {
            readInternal(data);
        }

        private void readInternal(byte[] data)
        {

            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    byte[] sigHeader = reader.ReadBytes(2);
                    // ReadInt32 throws EndOfStreamException on short input, while ReadBytes just
                    // returns fewer bytes.
                    int range = reader.ReadInt32();
                    int pages = reader.ReadInt32();
                    int dataLen = reader.ReadInt32();
                    int checkLen = reader.ReadInt32();

                    byte[] sigEnd = reader.ReadBytes(2);
                }
            }
        }
    }
}

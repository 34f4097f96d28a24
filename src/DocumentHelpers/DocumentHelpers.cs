/*
 * Two static checks classify a file by its leading bytes rather than its name; each opens the file
 * read-only and closes it before returning.
 */
using EloixClient.IndexServer;
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.DocumentHelpers
{
    public class DocumentHelpers
    {
        public static bool IsPDFFile(string fileName)
        {
            bool retVal = false;

            using (FileStream fs = File.OpenRead(fileName))
            {
                byte[] header = new byte[10];
                fs.Read(header, 0, 10);

                // Only the first two bytes decide; a file shorter than that leaves zeros in the
                // buffer, so the test fails.
                if ((header[0] == 0x25) && (header[1] == 0x50))
                {
                    retVal = true;
                }
            }
            return retVal;
        }
        public static bool IsMSGFile(string path)
        {
            FileInfo file = new FileInfo(path);
            byte[] buffer = new byte[4096];
            bool MSGFile = false;

            using (FileStream fileStream = file.OpenRead())
            {
                fileStream.Read(buffer, 0, buffer.Length);

                // Only four of the up to 4096 bytes read are compared; an empty file leaves zeros
                // and yields false.
                if (buffer[0] == 0xD0 && buffer[1] == 0xCF && buffer[2] == 0x11 && buffer[3] == 0xE0)
                {
                    MSGFile = true;
                }
            }
            return MSGFile;
        }

    }
}

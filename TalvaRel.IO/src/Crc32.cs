using System;
using System.IO;

namespace TalvaRel.IO
{
    /// <summary>
    /// Standard CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320), as zip archives use it.
    /// Feed blocks with Update; Value holds the checksum of everything fed since Reset.
    /// </summary>
    public class Crc32
    {
        private static readonly uint[] table = CreateTable();

        private uint crc = 0;

        /// <summary>
        /// The checksum of the data fed so far.
        /// </summary>
        public long Value
        {
            get { return crc; }
        }

        public void Reset()
        {
            crc = 0;
        }

        public void Update(byte[] buffer, int offset, int count)
        {
            uint value = crc ^ 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                value = table[(value ^ buffer[i]) & 0xFF] ^ (value >> 8);
            }
            crc = value ^ 0xFFFFFFFF;
        }

        /// <summary>
        /// The CRC-32 of a whole file's content.
        /// </summary>
        public static long GetComputedFileHash(FileInfo fileInfo)
        {
            Crc32 crc32 = new Crc32();
            byte[] buffer = new byte[32768];
            using (FileStream stream = fileInfo.OpenRead())
            {
                int bytesRead;
                while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    crc32.Update(buffer, 0, bytesRead);
                }
            }
            return crc32.Value;
        }

        private static uint[] CreateTable()
        {
            uint[] crcTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = ((c & 1) != 0) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                }
                crcTable[n] = c;
            }
            return crcTable;
        }
    }
}

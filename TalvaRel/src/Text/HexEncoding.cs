using System;
using System.Globalization;

namespace TalvaRel.Text
{
    /// <summary>
    /// Hex text to bytes, e.g. a MAC address: "00-1A-2b-3C-4d-5E", "00:1a:2b:3c:4d:5e" or
    /// "001A2B3C4D5E". Separators ('-', ':', ' ') are skipped; case does not matter.
    /// </summary>
    public static class HexEncoding
    {
        public static byte[] GetBytes(string hexString)
        {
            string hex = hexString.Replace("-", "").Replace(":", "").Replace(" ", "");
            if (hex.Length % 2 != 0)
                throw new FormatException("The hex string must hold an even number of digits.");

            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return bytes;
        }
    }
}

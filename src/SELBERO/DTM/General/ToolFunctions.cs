/*
 * String, byte and label helpers used across the DTM, all parsing with the invariant culture.
 * ToLong is the one parser behind every integer extension, and each of them narrows its result by
 * keeping the low bits. The bit helpers count bit 0 as the lowest bit. GetLabel takes a text from
 * a DianavLoc and fills in its numbered placeholders.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace SELBERO.DTM.General
{
    /// <summary>
    /// Conversions used across the DTM. Number texts may be decimal or hex ("0x1F"); a text that
    /// is no number gives 0.
    /// </summary>
    public static class ToolFunctions
    {
        private static long ToLong(string value)
        {
            long result = 0;
            value = (value ?? "").Trim();
            // "0x1F" gives 31; if the hex digits don't parse, TryParse leaves result at 0.
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                long.TryParse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
            }
            else if (!long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                double d;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    result = (long)d;
                }
            }
            return result;
        }
        /// <summary>
        /// unchecked casts keep the low bits instead of throwing: "0x1FF".ToByte() is 255, and
        /// "-1".ToUShort() is 65535.
        /// </summary>
        public static byte ToByte(this string value) { return unchecked((byte)ToLong(value)); }
        public static short ToShort(this string value) { return unchecked((short)ToLong(value)); }
        public static ushort ToUShort(this string value) { return unchecked((ushort)ToLong(value)); }
        public static int ToInt(this string value) { return unchecked((int)ToLong(value)); }
        public static uint ToUInt(this string value) { return unchecked((uint)ToLong(value)); }
        /// <summary>
        /// Strings use ToLong and so cut toward zero, while other values go through
        /// Convert.ToInt32, which rounds: "2.7" gives 2, but the double 2.7 gives 3, and null gives
        /// 0.
        /// </summary>
        public static int ToInt(this object value)
        {
            if (value is string)
            {
                return ToInt((string)value);
            }
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
        public static float ToFloat(this string value)
        {
            float result;
            // Only the point is a decimal separator here, so "1,5" fails to parse and gives 0.
            float.TryParse((value ?? "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
            return result;
        }
        /// <summary>Like ToFloat, but a decimal comma is read as a decimal point.</summary>
        public static float ToFloatCommaOrPoint(this string value)
        {
            return ToFloat((value ?? "").Replace(',', '.'));
        }
        public static T ParseEnum<T>(this string value, T defaultvalue) where T : struct
        {
            T result;
            // TryParse also accepts numbers, so IsDefined is what turns "99" into defaultvalue
            // when 99 has no named member; names are matched ignoring case.
            return Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result) ? result : defaultvalue;
        }

        public static byte LowByte(this int value) { return (byte)(value & 0xFF); }
        /// <summary>
        /// Takes bits 8 to 15: 0x1234 gives 0x12.
        /// </summary>
        public static byte HighByte(this int value) { return (byte)((value >> 8) & 0xFF); }
        /// <summary>The first byte is the high byte: MakeWord(0x12, 0x34) is 0x1234.</summary>
        public static int MakeWord(this byte high, byte low) { return (high << 8) | low; }
        public static int LowWord(long value) { return (int)(value & 0xFFFF); }
        /// <summary>Puts the low bits of value into bits from..to of target.</summary>
        public static void PutBitRange(ref byte target, int from, int to, byte value)
        {
            // For bits 2 to 4 the mask is 7 << 2 = 0x1C; value bits wider than the range are cut
            // off, and the other target bits stay, so 0xFF with value 0 becomes 0xE3.
            int mask = ((1 << (to - from + 1)) - 1) << from;
            target = (byte)((target & ~mask) | ((value << from) & mask));
        }
        public static byte GetBitRange(byte value, int from, int to)
        {
            // Reads back what PutBitRange wrote: bits 2 to 4 of 0x1C give 7.
            return (byte)((value >> from) & ((1 << (to - from + 1)) - 1));
        }
        public static void PutBit(ref byte target, int bit, byte value)
        {
            // Any non-zero value sets the bit.
            PutBitRange(ref target, bit, bit, (byte)(value != 0 ? 1 : 0));
        }

        public static string ByteToHexString(byte[] data)
        {
            var sb = new StringBuilder();
            foreach (byte b in data ?? new byte[0])
            {
                // Two upper-case digits per byte with no separator; null gives "".
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
        /// <summary>Hex text, pairs with or without separators ("01 0A" or "010A"), to bytes.</summary>
        public static byte[] ConvertStringToByteArray(string hex)
        {
            var digits = new StringBuilder();
            foreach (char c in hex ?? "")
            {
                // Every non-hex character is dropped, so any separator works; an odd digit count
                // loses its last digit, and "ABC" gives one byte, 0xAB.
                if (Uri.IsHexDigit(c)) digits.Append(c);
            }
            var result = new byte[digits.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(digits.ToString(i * 2, 2), NumberStyles.HexNumber);
            }
            return result;
        }

        public static string GetXmlAttribute(XmlElement element, string name, string defaultvalue)
        {
            // An attribute that is present but empty gives "", not defaultvalue.
            return element.HasAttribute(name) ? element.GetAttribute(name) : defaultvalue;
        }

        /// <summary>
        /// The text of key from the language data in resource (else defaultlabel), with %1, %2 …
        /// replaced by the '|'-separated parameters.
        /// </summary>
        public static string GetLabel(object resource, string scope, string key, string defaultlabel, string parameters, bool unused)
        {
            var language = resource as SELBERO.Language.DianavLoc;
            // A resource that is not a DianavLoc (null, for example) gives defaultlabel.
            string text = language != null ? language.GetLabel(key, 0, defaultlabel, scope) : defaultlabel;
            string[] items = (parameters ?? "").Split('|');
            // Goes from the highest index down so that "%10" is replaced before "%1" can take its
            // first two characters; with no parameters there is one empty item, so "%1" becomes
            // "".
            for (int i = items.Length; i >= 1; i--)
            {
                text = text.Replace("%" + i, items[i - 1]);
            }
            return text;
        }
    }
}

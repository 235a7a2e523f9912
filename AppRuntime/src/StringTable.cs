/*
 * Loads a decompressed byte table once, in the static constructor, from an embedded resource. It
 * then reads length-prefixed UTF-16 strings from it by byte offset and interns each result.
 */
using System;
using System.Reflection;
using System.Text;

namespace App.Runtime
{
    internal sealed class StringTable
    {
        internal static readonly Byte[] Data;

        static StringTable()
        {
            if (Data == null)
            {
                var name = "WFNwbGl0TG9nUmVwb3J0ZXIk";
                var nameBytes = Convert.FromBase64String(name);
                name = Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);

                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
                Data = Decompressor.Decompress(97L, stream);
            }
        }

        public StringTable() { }

        /// <summary>
        /// The length prefix takes one, two or four bytes, chosen by its top bits: 0xxxxxxx,
        /// 10xxxxxx plus one byte, or 11xxxxxx plus three. For example, 0x81 then 0x02 gives 258
        /// bytes, or 129 characters after the prefix.
        /// </summary>
        internal static String GetString(int index)
        {
            Int32 num = 0;

            if ((StringTable.Data[index] & 128) == 0)
            {
                num = StringTable.Data[index];
                index++;
            }
            else if ((StringTable.Data[index] & 64) == 0)
            {
                num = ((StringTable.Data[index] & ~128) << 8);
                num |= StringTable.Data[index + 1];
                index += 2;
            }
            else
            {
                num = ((StringTable.Data[index] & ~192) << 24);
                num |= StringTable.Data[index + 1] << 16;
                num |= StringTable.Data[index + 2] << 8;
                num |= StringTable.Data[index + 3];
                index += 4;
            }

            if (num < 1) { return String.Empty; }

            var str = Encoding.Unicode.GetString(StringTable.Data, index, num);

            return String.Intern(str);
        }
    }
}

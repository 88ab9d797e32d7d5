using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ActivePlayer.Encodings
{
    /// <summary>
    /// A single-byte code page driven by its table of the characters for bytes 0x80 to 0xFF, since the
    /// phone has no code pages; bytes below 0x80 are ASCII. A character outside the table becomes '?'.
    /// </summary>
    public abstract class CodePageEncoding : Encoding
    {
        private readonly string _high;
        private readonly Dictionary<char, byte> _bytes;

        protected CodePageEncoding(string high)
        {
            _high = high;
            _bytes = high.Select((c, i) => new { c, b = (byte)(0x80 + i) }).ToDictionary(p => p.c, p => p.b);
        }

        public override int GetByteCount(char[] chars, int index, int count)
        {
            return count;
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            for (var i = 0; i < charCount; i++)
            {
                var c = chars[charIndex + i];
                byte b;
                bytes[byteIndex + i] = c < 0x80 ? (byte)c : _bytes.TryGetValue(c, out b) ? b : (byte)'?';
            }
            return charCount;
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            return count;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            for (var i = 0; i < byteCount; i++)
            {
                var b = bytes[byteIndex + i];
                chars[charIndex + i] = b < 0x80 ? (char)b : _high[b - 0x80];
            }
            return byteCount;
        }

        public override int GetMaxByteCount(int charCount)
        {
            return charCount;
        }

        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount;
        }
    }
}

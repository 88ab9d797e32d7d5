using System.Linq;

namespace ActivePlayer.Encodings
{
    /// <summary>
    /// Windows-1252, the Western European code page: its own characters for 0x80 to 0x9F, then Latin-1.
    /// </summary>
    public class Windows1252 : CodePageEncoding
    {
        public Windows1252() : base("€\u0081‚ƒ„…†‡ˆ‰Š‹Œ\u008DŽ\u008F\u0090‘’“”•–—˜™š›œ\u009DžŸ" + new string(Enumerable.Range(0xA0, 0x60).Select(c => (char)c).ToArray()))
        {
        }
    }
}

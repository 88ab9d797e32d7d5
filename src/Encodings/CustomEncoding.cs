/*
 * Both code page instances are shared for callers such as Decoder.
 */
namespace ActivePlayer.Encodings
{
    public class CustomEncoding
    {
        public static readonly Windows1251 Windows1251 = new Windows1251();
        public static readonly Windows1252 Windows1252 = new Windows1252();
    }
}

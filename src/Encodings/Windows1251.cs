namespace ActivePlayer.Encodings
{
    /// <summary>
    /// Windows-1251, the Cyrillic code page.
    /// </summary>
    public class Windows1251 : CodePageEncoding
    {
        public Windows1251() : base("ЂЃ‚ѓ„…†‡€‰Љ‹ЊЌЋЏђ‘’“”•–—\u0098™љ›њќћџ\u00A0ЎўЈ¤Ґ¦§Ё©Є«¬\u00AD®Ї°±Ііґµ¶·ё№є»јЅѕїАБВГДЕЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдежзийклмнопрстуфхцчшщъыьэюя")
        {
        }
    }
}

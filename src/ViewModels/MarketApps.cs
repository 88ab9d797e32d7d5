/*
 * Store product identifiers for related apps, most in paid and free pairs, kept as compile-time
 * constants so they can be used wherever a constant string is required.
 */
namespace ActivePlayer.ViewModels
{
    public static class MarketApps
    {
        public const string SparrowPad = "00000000-0000-0000-0000-000000000001";
        public const string ActivePlayer = "00000000-0000-0000-0000-000000000002";                
        /// <summary>
        /// This is an alias, so the free and paid builds resolve to the same store identifier.
        /// </summary>
        public const string ActivePlayerFree = ActivePlayer;
        public const string GeoMap = "00000000-0000-0000-0000-000000000003";
        public const string GeoMapFree = "00000000-0000-0000-0000-000000000004";
        public const string Solfeggio = "00000000-0000-0000-0000-000000000005";
        public const string SolfeggioFree = "00000000-0000-0000-0000-000000000006";
        public const string Easel = "00000000-0000-0000-0000-000000000007";
        public const string EaselFree = "00000000-0000-0000-0000-000000000008";
    }
}

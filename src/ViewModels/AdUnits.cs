/*
 * Shared constants giving the advertising application and ad unit identifiers for the paid and
 * free builds.
 */
namespace ActivePlayer.ViewModels
{
    public static class AdAppIds
    {
        public const string ActivePlayer = "00000000-0000-0000-0000-000000000000";
        public const string ActivePlayerFree = "00000000-0000-0000-0000-000000000000";
    }

    public static class AdUnitIds
    {
        public const string ActivePlayer = "000000";
        public const string ActivePlayerFree = "000000";
    }
}

// Stand-in for the publisher framework's HUD ids: the HUD element a star drop names, counted as the drop's
// star count.
namespace TabTale
{
    public static class IDs
    {
        public static class HUDElementType
        {
            public const int CURRENCY_GOLD = 1;
        }
    }
}

/*
 * Names of the UI groups that forms open into; the loading panel opens into Tip.
 */
namespace PrivoNix
{
    public static class Constant
    {
        public static class UIGroupNames
        {
            public const string DefaultGroup = "Default";
            public const string TipGroup = "Tip";
        }
    }
}

/*
 * Suffixes appended to the icon font family name to choose its weight.
 */
namespace Elvaren.Mobile.Resources.Fonts
{
    public static class Styles
    {
        public const string Solid = "S";
        public const string Regular = "R";
    }
}

/*
 * Extension shorthand that lets any string be passed as a localization key.
 */
namespace Milelix.Rpg
{
    public static class StringExtension
    {
        public static string Localize(this string str)
        {
            return LocalizeAdapter.GetText(str);
        }
    }
}

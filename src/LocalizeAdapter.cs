/*
 * Looks a key up through I2 Localization and falls back to the key itself when the translation
 * comes back empty.
 */
using I2.Loc;

namespace Milelix.Rpg
{
    public class LocalizeAdapter
    {
        public static string GetText(string key)
        {
            var result = LocalizationManager.GetTranslation(key);
           if (string.IsNullOrEmpty(result))
                return key;
            return result;

        }
    }
}

/*
 * Byte-backed enum marking a translation as normal or automatically translated; no member is zero.
 */
using UnityEngine;
using I2.Loc;

namespace I2.Loc
{
    public enum TranslationFlag : byte
    {
        Normal = 1,
        AutoTranslated = 2,
    }
}

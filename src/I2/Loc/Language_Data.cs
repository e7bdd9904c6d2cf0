/*
 * Enums for plural categories, spreadsheet update modes and language flags whose values are
 * separate bits.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace I2.Loc
{
    public enum ePluralType { Zero, One, Two, Few, Many, Plural}
    public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }
    public enum eLanguageDataFlags { DISABLED=1, KEEP_LOADED=2, NOT_LOADED=4 }
}

/*
 * Integer language-pack keys as compile-time constants, each named DATAKEY_ plus its own value, so
 * a constant's name and the key it sends always agree. Changing a value without its name breaks
 * that match. Because they are const, the values are copied into calling code when that code
 * compiles, so a changed value only reaches callers that are rebuilt.
 */
namespace SysaTix.Core.Language
{
    /// <summary>
    /// Language pack keys (FileManager.GetLanguageData)
    /// </summary>
    public static class LanguageDataType
    {
        public const int DATAKEY_80019 = 80019;
        public const int DATAKEY_80022 = 80022;
        public const int DATAKEY_80023 = 80023;
        public const int DATAKEY_81001 = 81001;
        public const int DATAKEY_81002 = 81002;
        public const int DATAKEY_91014 = 91014;
        public const int DATAKEY_91015 = 91015;
        public const int DATAKEY_91016 = 91016;
        public const int DATAKEY_91026 = 91026;
        public const int DATAKEY_91027 = 91027;
        public const int DATAKEY_91028 = 91028;
        public const int DATAKEY_91033 = 91033;
        public const int DATAKEY_91079 = 91079;
        public const int DATAKEY_91089 = 91089;
        public const int DATAKEY_91090 = 91090;
        public const int DATAKEY_91094 = 91094;
        public const int DATAKEY_91095 = 91095;
        public const int DATAKEY_93003 = 93003;
        public const int DATAKEY_93004 = 93004;
        public const int DATAKEY_93007 = 93007;
        public const int DATAKEY_99006 = 99006;
        public const int DATAKEY_99019 = 99019;
    }
}

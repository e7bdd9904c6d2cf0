/*
 * Both methods return their input unchanged, so compressing and then decompressing always gives
 * back the original string.
 */
namespace Milelix.Rpg
{
    internal static class StringCompressor
    {
        public static string CompressString(string text)
        {
            return text;
        }

        public static string DecompressString(string compressedText)
        {
            return compressedText;
        }
    }
}

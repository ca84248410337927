// Stand-in for the outside Utility string helpers (as extension methods of string) and the
// Utility.FileExtension names. (A class named Utility.String would make `String` ambiguous in every
// file that imports both System and Utility.)
using System;
using System.IO;

namespace Utility
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for a non-empty path that can name a file: no invalid path characters, a file name
        /// without invalid characters, and a full path can be made of it (its folder need not exist).
        /// </summary>
        public static bool IsValidFilePath(this string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0) return false;
            string fileName = Path.GetFileName(path);
            if (string.IsNullOrEmpty(fileName) || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return false;
            try
            {
                Path.GetFullPath(path);
                return true;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
            {
                return false;
            }
        }

        public static string ToUpperFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }
    }

    public static class FileExtension
    {
        public const string XML = "xml";
        public const string XLSX = "xlsx";
    }
}

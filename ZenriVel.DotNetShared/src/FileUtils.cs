using System;
using System.IO;

namespace ZenriVel.DotNetShared
{
    /// <summary>
    /// General file utilities.
    /// </summary>
    public class FileUtils
    {
        /// <summary>
        /// Clean up a filename by removing any characters that are invalid be a filename.
        /// For e.g. " is invalid character in filename
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string MakeSafeFilename(string filename, char replaceChar)
        {
            // Replaces each character the platform forbids in file names; path separators are
            // among them, so any directory part is flattened too.
            foreach (var item in Path.GetInvalidFileNameChars())
            {
                filename = filename.Replace(item, replaceChar);
            }
            return filename;
        }


        /// <summary>
        /// Returns true if our playback supports directly playing the specified file type.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool IsVideoFile(string filename)
        {
            // Comparison is case-insensitive through ToLower; a name without extension gives an
            // empty string and returns false.
            string ext = System.IO.Path.GetExtension(filename).ToLower();
            return (ext == ".avi" || ext == ".wmv" || ext == ".mpg" || ext == ".mpeg" || ext == ".mp4" || ext == ".mov" || ext == ".m4v");
        }

    }//end class FileUtils
}

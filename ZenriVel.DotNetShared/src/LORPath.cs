/*
 * Turns a zenviTor identifier into a directory read from the registry and resolves relative file
 * names against it. RegistryValueName maps the identifier to a value name, GetDirectory reads that
 * value through LORRegistry, and ResolveFilePath joins the result with the file name.
 */
using System.IO;

namespace ZenriVel.DotNetShared
{
    public static class LORPath
    {
        /// <summary>
        /// Identifiers not listed yield an empty name, which GetDirectory still passes on as the
        /// value to read.
        /// </summary>
        private static string RegistryValueName(zenviTor pathID)
        {
            switch (pathID)
            {
                case zenviTor.APP: return "AppPath";
                case zenviTor.USER_DATA: return "UserDataPath";
                case zenviTor.SEQUENCES: return "NonAudioPath";
                case zenviTor.MEDIA: return "AudioPath";
                case zenviTor.CLIPBOARDS: return "ClipboardsPath";
                case zenviTor.VISUALIZATIONS: return "VisualizationsPath";
                case zenviTor.KEY_MAPS: return "KeyMapsPath";
                case zenviTor.TALVINIX: return "LORInternalPath";
                case zenviTor.CANONICAL_AUDIO: return "CanonicalAudioPath";
                case zenviTor.NETWORK_PREF: return "NetworkPath";
                case zenviTor.NETWORK_EXPORT: return "NetworkExportPath";
                default: break;
            }
            return string.Empty;
        }

        public static string GetDirectory(zenviTor pathID)
        {
            return LORRegistry.GetDirectory(LORPath.RegistryValueName(pathID));
        }

        public static string ResolveFilePath(string filename, zenviTor pathID)
        {
            // Empty input returns empty, and a rooted path is returned as given without looking up
            // any directory.
            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }
            if (System.IO.Path.IsPathRooted(filename))
            {
                return filename;
            }
            string directory = LORPath.GetDirectory(pathID);
            // If the directory value is missing or empty, the result is empty rather than the bare
            // file name.
            if (string.IsNullOrEmpty(directory))
            {
                return string.Empty;
            }
            return System.IO.Path.Combine(directory, filename);
        }

    }
}

/*
 * Checks the file name helpers and the registry-backed folder and port settings. RegistrySetting
 * derives the Shared key from PEKeyName and writes or removes the listener port values, which
 * CommClientTests also use. The tests write values under the current user's key and delete them in
 * finally blocks, so later tests see the defaults.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;
using ZenriVel.DotNetShared;

namespace ZenriVel.Tests
{
    public class FileAndRegistryTests
    {
        private static readonly string SharedKey = RegistrySetting.SharedKey;

        [Fact]
        public void FileNames()
        {
            // Both '/' and the NUL character become the replacement '_'.
            Assert.Equal("a_b_c.txt", FileUtils.MakeSafeFilename("a/b\0c.txt", '_'));
            // The extension check ignores case and any directory part, and a name with no
            // extension is not video.
            Assert.True(FileUtils.IsVideoFile("show.AVI"));
            Assert.True(FileUtils.IsVideoFile("dir/clip.m4v"));
            Assert.False(FileUtils.IsVideoFile("song.mp3"));
            Assert.False(FileUtils.IsVideoFile("README"));
        }

        [Fact]
        public void RegistryPathsAndSettings()
        {
            string[] valueNames = { "AppPath", "UserDataPath", "NonAudioPath", "AudioPath", "ClipboardsPath", "VisualizationsPath",
                "KeyMapsPath", "LORInternalPath", "CanonicalAudioPath", "NetworkPath", "NetworkExportPath" };
            // The enum's values pair with valueNames by position, so the length check comes first
            // and an added or reordered member fails here.
            zenviTor[] ids = (zenviTor[])Enum.GetValues(typeof(zenviTor));
            Assert.Equal(valueNames.Length, ids.Length);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SharedKey))
            {
                try
                {
                    foreach (string name in valueNames)
                    {
                        key.SetValue(name, "/dirs/" + name);
                    }
                    for (int i = 0; i < ids.Length; i++)
                    {
                        Assert.Equal("/dirs/" + valueNames[i], LORPath.GetDirectory(ids[i]));
                        // ResolveFilePath joins a relative name onto the folder stored for that
                        // id.
                        Assert.Equal(Path.Combine("/dirs/" + valueNames[i], "a.lms"), LORPath.ResolveFilePath("a.lms", ids[i]));
                    }
                    Assert.Equal("/dirs/AppPath", LORRegistry.GetStringValue(SharedKey, "AppPath"));
                }
                finally
                {
                    foreach (string name in valueNames)
                    {
                        // Passing false means deleting an absent value does not throw.
                        key.DeleteValue(name, false);
                    }
                }
            }
            Assert.StartsWith(@"Software\", LORRegistry.PEKeyName("Palettes"));
            Assert.EndsWith(@"\PixelEditor\Palettes", LORRegistry.PEKeyName("Palettes"));
        }

        [Fact]
        public void ResolveFilePathRootedRelativeAndMissing()
        {
            // A rooted path comes back unchanged. An empty name, or a relative one whose folder is
            // not set, gives an empty string.
            Assert.Equal("/abs/show.lms", LORPath.ResolveFilePath("/abs/show.lms", zenviTor.SEQUENCES));
            Assert.Equal(string.Empty, LORPath.ResolveFilePath("", zenviTor.SEQUENCES));
            Assert.Equal(string.Empty, LORPath.ResolveFilePath("show.lms", zenviTor.SEQUENCES));
            // A missing key yields the default argument.
            Assert.Equal("dflt", LORRegistry.GetStringValue(SharedKey + @"\NoSuchKey", "x", "dflt"));
        }

        [Fact]
        public void DMXListenerPortDefaultAndStored()
        {
            // 8837 is read when no port is stored. A stored value takes over, and the default
            // returns once that value is removed.
            Assert.Equal(8837, LORRegistry.DMXListenerPort);
            RegistrySetting.SetListenerPort(9001);
            try
            {
                Assert.Equal(9001, LORRegistry.DMXListenerPort);
            }
            finally
            {
                RegistrySetting.RemoveListenerPort();
            }
            Assert.Equal(8837, LORRegistry.DMXListenerPort);
        }
    }

    /// <summary>
    /// Writes and removes the listener port setting that LORRegistry.DMXListenerPort reads.
    /// </summary>
    internal static class RegistrySetting
    {
        /// <summary>
        /// The Shared key sits beside the PixelEditor key that PEKeyName names.
        /// </summary>
        public static readonly string SharedKey = LORRegistry.PEKeyName("").Replace(@"PixelEditor\", "Shared");

        public static void SetListenerPort(int port)
        {
            // NetVersion's Ver value is written as Test, and the port goes under NetworkTest, a
            // key name ending with that value.
            using (RegistryKey ver = Registry.CurrentUser.CreateSubKey(SharedKey + @"\NetVersion"))
            {
                ver.SetValue("Ver", "Test");
            }
            using (RegistryKey net = Registry.CurrentUser.CreateSubKey(SharedKey + @"\NetworkTest"))
            {
                // The port is stored as a DWORD.
                net.SetValue("DMXListenerPort", port, RegistryValueKind.DWord);
            }
        }

        public static void RemoveListenerPort()
        {
            // Passing false lets removal run even when the keys were never created.
            Registry.CurrentUser.DeleteSubKeyTree(SharedKey + @"\NetVersion", false);
            Registry.CurrentUser.DeleteSubKeyTree(SharedKey + @"\NetworkTest", false);
        }
    }
}

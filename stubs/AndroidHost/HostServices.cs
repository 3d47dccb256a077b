// Stand-ins for what the Android head registers: full-screen mode, the device's identity, its
// folders and the file viewer. Files live under the user's local data folder.
using System;
using System.IO;
using elleDor.Interfaces;
using Infrastructure;

namespace AndroidHost
{
    public static class HostFolders
    {
        public static string Root => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "elleDor");

        public static string Pictures => Path.Combine(Root, "Pictures");
    }

    public class HostPlatformSpecific : IPlatformSpecific
    {
        public void SetFullScreenMode(bool enabled) => Console.WriteLine("full screen " + (enabled ? "on" : "off"));
    }

    public class HostDeviceIdentifier : IDeviceIdentifier
    {
        /// <summary>
        /// Each value here is fixed or taken from the machine running the host, so it stays the
        /// same across runs rather than coming from a phone.
        /// </summary>
        public string GetUniqueDeviceIdentfier() => "HOST-" + Environment.MachineName;
        public string GetDeviceModel() => "AndroidHost";
        public string GetOsVersion() => "10";
        public string GetOsBuild() => Environment.OSVersion.VersionString;
        public string GetSdk() => "29";
        public string GetAppVersion() => "1";
        public string GetAppVersionName() => "1.0";
        public string GetDeviceName() => Environment.MachineName;
    }

    public class HostFileService : IFileService
    {
        public string GetPhotosFilePath(string directory, bool isPhoto) => Path.Combine(isPhoto ? HostFolders.Pictures : Path.Combine(HostFolders.Root, "Movies"), directory);

        public string GetDataFilePath(string directory) => Path.Combine(HostFolders.Root, directory);
    }

    /// <summary>
    /// Writes the file where a phone would and prints its path instead of opening a viewer app.
    /// </summary>
    public class HostFileViewer : IFileViewer
    {
        public string FileExists(string FileName, byte[] FileData, string directory = "ESB")
        {
            var path = Path.Combine(HostFolders.Pictures, directory, FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (!File.Exists(path))
                File.WriteAllBytes(path, FileData);
            return path;
        }

        public void ShowFile(string FileName, byte[] FileData, string directory = "ESB")
        {
            var path = Path.Combine(HostFolders.Pictures, directory, FileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, FileData);
            Console.WriteLine("file " + path);
        }
    }
}

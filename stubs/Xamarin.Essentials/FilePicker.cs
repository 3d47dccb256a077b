// Stands in for Xamarin.Essentials.FilePicker, PickOptions, FileBase and FileResult.
// The phone's file picker is not rebuilt: PickAsync waits for the path the host user types
// (the host passes it to SupplyPath).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FilePicker
    {
        static TaskCompletionSource<FileResult> pending;

        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var pick = new TaskCompletionSource<FileResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            pending = pick;
            Console.WriteLine("file picker open: type answer <path>");
            return pick.Task;
        }

        /// <summary>Completes the open pick with the file at path (null when path is empty); false when no pick is open.</summary>
        public static bool SupplyPath(string path)
        {
            var pick = Interlocked.Exchange(ref pending, null);
            if (pick == null) return false;
            pick.SetResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
            return true;
        }
    }

    public class PickOptions
    {
    }

    public abstract class FileBase
    {
        internal FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }
        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }
}

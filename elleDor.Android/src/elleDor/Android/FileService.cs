/*
 * Writes byte arrays to files and opens them. FileExists only saves a file that is not there yet
 * and returns its path. ShowFile always rewrites the file in the app's external Pictures folder
 * and hands it to another app through a FileProvider content URI.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Widget;
using elleDor.Android;
using elleDor.Interfaces;
using AndroidX.Core.Content;
using Xamarin.Forms;
using Environment = System.Environment;

[assembly: Dependency(typeof(elleDor.Android.FileService))]



namespace elleDor.Android


{
    public class FileService : IFileViewer
    {
        public string FileExists(string FileName, byte[] FileData, string directory = "ESB")
        {
            // Files go under the given subfolder of the .NET MyPictures folder; CreateDirectory
            // does nothing if the folder already exists.
            var sdCard = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            var _exportDir = System.IO.Path.Combine(sdCard, directory);
            Directory.CreateDirectory(_exportDir);
            Java.IO.File _file = new Java.IO.File(_exportDir, FileName);

            FileName = System.IO.Path.Combine(_exportDir, FileName);

            // An existing file is kept as it is, so different FileData under the same name is not
            // written.
            if (!_file.Exists()) { System.IO.File.WriteAllBytes(FileName, FileData); }

            return FileName;
        }


        public void ShowFile(string FileName, byte[] FileData, string directory = "ESB")
        {
            var context = global::Android.App.Application.Context;
            var sdCard = context.GetExternalFilesDir(global::Android.OS.Environment.DirectoryPictures);
            var _exportDir = System.IO.Path.Combine(sdCard.ToString(), directory);

            Directory.CreateDirectory(_exportDir);

            Java.IO.File _file = new Java.IO.File(_exportDir, FileName);

            // Deleting first makes the new bytes replace any earlier file of the same name.
            if (_file.Exists()) { _file.Delete(); }

            System.IO.File.WriteAllBytes(System.IO.Path.Combine(_exportDir, FileName), FileData);

            Device.BeginInvokeOnMainThread(() =>
            {
                // The authority string has to match a FileProvider configured for this path, or
                // GetUriForFile throws.
                var uri = FileProvider.GetUriForFile(context, "de.elleDor.dorrador.fileprovider", _file);

                Intent intent = new Intent(Intent.ActionView);
                // The MIME type comes from the lower-cased file extension, so report.PDF gives
                // application/pdf; an unknown extension yields null.
                var mimeType = global::Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(global::Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(uri.ToString()).ToLower());
                intent.SetDataAndType(uri, mimeType);

                // NewTask is needed because the intent starts from the application context rather
                // than an activity; GrantReadUriPermission lets the viewer read the content URI.
                intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);

                try
                {
                    context.StartActivity(intent);
                }
                catch (Exception)
                {
                    // When no installed app handles the type, StartActivity throws and a long
                    // toast tells the user instead.
                    Toast.MakeText(context, "Es konnte keine App für diesen Dateityp gefunden werden!", ToastLength.Long).Show();
                }

            });
        }
    }
}

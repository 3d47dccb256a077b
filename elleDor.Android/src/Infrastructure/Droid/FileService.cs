/*
 * Builds storage paths for media and data files from the app's Android context and the .NET
 * documents folder.
 */
using System;
using AndroidX.Core.Content;
using Android.Content;
using Android.OS;
using Java.IO;
using IOPath = System.IO.Path;
using Environment = System.Environment;
using File = System.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(Infrastructure.Droid.FileService))]


namespace Infrastructure.Droid
{
    public class FileService : IFileService
    {
        public string GetPhotosFilePath(string directory,bool isPhoto)
        {
            var context = Android.App.Application.Context;
            var documentsDirectory = isPhoto?Android.OS.Environment.DirectoryPictures: Android.OS.Environment.DirectoryMovies;
            var externalFilesDirs = context.GetExternalFilesDir(documentsDirectory);
            // Path.Combine drops earlier parts when a later one is rooted, so the absolute
            // external files path replaces the documents folder; a directory "Job1" yields that
            // external Pictures or Movies path plus /Job1.
            return IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                externalFilesDirs.Path, directory);
        }
        public string GetDataFilePath(string directory = "ESB")
        {
            return IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                directory);
        }
    }
}

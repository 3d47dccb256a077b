/*
 * Takes and finds entity photos in the directory named by PHOTOS_DIRECTORY_NAME. Photos are saved
 * under names built from entity name, entity ID, reference name, reference ID and a timestamp
 * joined by underscores. The lookup methods find them again by matching those parts inside the
 * file paths. The count uses the full four-part prefix, while the list uses a shorter one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using elleDor.Classes.Tools;
using Infrastructure;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace elleDor.Common
{
    public static class PhotoManager
    {
        static string PHOTOS_DIRECTORY_NAME = "ESB";

        public static async Task<Plugin.Media.Abstractions.MediaFile> TakeEntityPhoto(string EntityName, string EntityDataID, string referenceEntityName = "", string referenceEntityDataID = "")
        {
            try
            {
                // The directory is created, if missing, before the camera is opened.
                var photosPath = DependencyService.Get<IFileService>().GetPhotosFilePath(PHOTOS_DIRECTORY_NAME, true);

                if (!Directory.Exists(photosPath))
                {
                    Directory.CreateDirectory(photosPath);
                }

                var media = CrossMedia.Current;

                // With no reference given, the name looks like "Order_5___" plus a ddMMyyyyHHmmss
                // timestamp and ".jpg". The lookups below rely on this underscore layout.
                var options = new StoreCameraMediaOptions {
                    SaveToAlbum = true,
                    Directory = PHOTOS_DIRECTORY_NAME,
                    CompressionQuality = App.Current.Settings.PhotoQuality,
                    Name = EntityName + "_" + EntityDataID + "_" + referenceEntityName + "_" + referenceEntityDataID + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".jpg"
                };

                return await media.TakePhotoAsync(options);

            }
            catch (Exception)
            {
                // Any exception returns null, so callers must check for null.
                return null;
            }
        }

        public static int GetEntityPhotoCount(string EntityName, string EntityDataID, string referenceEntityName = "", string referenceEntityDataID = "")
        {

            var photosPath = DependencyService.Get<IFileService>().GetPhotosFilePath(PHOTOS_DIRECTORY_NAME, true);

            if (Directory.Exists(photosPath))
            {

                // Counts paths that contain all four parts plus a trailing underscore and end in
                // ".jpg". The extension test is case-sensitive, so ".JPG" files are not counted.
                return Directory.GetFiles(photosPath)
                .Where(x => x.Contains(EntityName + "_" + EntityDataID + "_" + referenceEntityName + "_" + referenceEntityDataID + "_") && x.EndsWith(".jpg", System.StringComparison.InvariantCulture)).Count();

            }
            else
            {
                // A missing directory is created and reported as zero photos.
                Directory.CreateDirectory(photosPath);
                return 0;
            }
        }

        /// <summary>
        /// This is a looser match than the count above. With entityDataID 1, the search string
        /// "Entity_1_" matches photos with any reference, and an ID of 0 or less matches every
        /// photo of the entity.
        /// </summary>
        public static List<PhotoFile> GetEntityPhotos(string EntityName, bool resize = false, int entityDataID = 0)
        {
            var photosPath = DependencyService.Get<IFileService>().GetPhotosFilePath(PHOTOS_DIRECTORY_NAME, true);
            List<PhotoFile> photoFiles = new List<PhotoFile>();
            string searchString = EntityName ?? "";

            if (entityDataID > 0) searchString = searchString + "_" + entityDataID.CStr() + "_";

            if (Directory.Exists(photosPath))
            {
                // Each matching file is read fully into memory as it is added, so memory use grows
                // with the total size of the matched photos.
                var files = Directory.GetFiles(photosPath)
                        .Where(x => x.Contains(searchString) && x.EndsWith(".jpg", System.StringComparison.InvariantCulture))
                        .Select(f => new PhotoFile(f, 40, 0));
                photoFiles.AddRange(files);

            }

            // A missing directory gives an empty list; unlike the count, this method does not
            // create it.
            return photoFiles;
        }
    }
}

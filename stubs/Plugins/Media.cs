// Stands in for Plugin.Media (CrossMedia, IMedia, MediaFile, StoreCameraMediaOptions).
// The camera is not rebuilt: TakePhotoAsync draws a plain picture with SkiaSharp and saves it
// as a JPEG at <PicturesFolder>/<Directory>/<Name>.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using SkiaSharp;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly IMedia current = new CameraStandIn();

        public static IMedia Current => current;

        /// <summary>Base folder the photos go to; the host points it at its own photo folder.</summary>
        public static string PicturesFolder { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "elleDor", "Pictures");

        class CameraStandIn : IMedia
        {
            public bool IsCameraAvailable => true;

            public bool IsTakePhotoSupported => true;

            public Task<bool> Initialize() => Task.FromResult(true);

            /// <summary>
            /// The token and SaveToAlbum are ignored, AlbumPath just repeats Path and the result is
            /// never null. Plugin.Media instead shows the camera, gives null when the user cancels,
            /// and copies the photo to the public album when SaveToAlbum is set.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
            {
                string folder = Path.Combine(PicturesFolder, options.Directory);
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, options.Name);

                using (var surface = SKSurface.Create(new SKImageInfo(640, 480)))
                using (var paint = new SKPaint { Color = SKColors.Black, TextSize = 20, IsAntialias = true })
                {
                    surface.Canvas.Clear(SKColors.LightSteelBlue);
                    surface.Canvas.DrawText(options.Name, 20, 240, paint);
                    using (var image = surface.Snapshot())
                    using (var data = image.Encode(SKEncodedImageFormat.Jpeg, options.CompressionQuality))
                    using (var file = File.Create(path))
                    {
                        data.SaveTo(file);
                    }
                }
                return Task.FromResult(new MediaFile(path, path));
            }
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<bool> Initialize();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public bool SaveToAlbum { get; set; }
        public int CompressionQuality { get; set; } = 100;
    }

    public sealed class MediaFile
    {
        internal MediaFile(string path, string albumPath)
        {
            Path = path;
            AlbumPath = albumPath;
        }

        public string Path { get; }
        public string AlbumPath { get; set; }
    }
}

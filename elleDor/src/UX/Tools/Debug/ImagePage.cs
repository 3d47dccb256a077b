/*
 * Shows one image file on a page with a Delete toolbar item that removes the file and leaves the
 * page.
 */
using System.IO;
using Xamarin.Forms;

namespace elleDor.UX.Tools.Debug
{
    public class ImagePage : ContentPage
    {
        private readonly string _imagePath;
        private Stream _stream;

        public ImagePage(string imagePath)
        {
            _imagePath = imagePath;
            // The file is opened in the constructor, so a missing or locked path throws before the
            // page exists. The image source always reads this one stream.
            _stream = File.Open(imagePath, FileMode.Open);
            var image = new Image
            {
                Source = ImageSource.FromStream(() => _stream)
            };
            Content = image;
            SetToolbar();
        }

        private void SetToolbar()
        {
            ToolbarItems.Add(
                new ToolbarItem("Delete", null, Delete)
            );
        }

        private async void Delete()
        {
            try
            {
                // Nothing happens if the file is already gone. Any error from deleting or
                // navigating is swallowed.
                if (File.Exists(_imagePath))
                {
                    File.Delete(_imagePath);
                    await Navigation.PopAsync();
                    _stream.Close();
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}

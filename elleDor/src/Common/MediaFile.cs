/*
 * Describes media files by name, path and type. PhotoFile also loads the whole file into memory at
 * construction, while SignatureFile only records the path.
 */
using System.IO;

namespace elleDor.Common
{
    public class MediaFile
    {
        public string Name { get; protected set; }
        public string Path { get; protected set; }
        public MediaType Type;
    }

    public class PhotoFile : MediaFile
    {

        public string PhotoPath { get { return this.Path; } }
        public byte[] Bytes { get; }


        public PhotoFile(string path, int jpegquality = 0, int picturesize = 0) {
            this.Type = MediaType.Photo;
            this.Path = path;
            // Name is the file-name part of the path, such as "a.jpg" for ".../ESB/a.jpg".
            this.Name = System.IO.Path.GetFileName(path);

            // The whole file is read here, so constructing a PhotoFile throws an IO exception if
            // the path cannot be read.
            this.Bytes = File.ReadAllBytes(path);

        }

    }

    public class SignatureFile : MediaFile
    {

        public string PhotoPath { get { return this.Path; } }

        public SignatureFile(string path)
        {
            this.Type = MediaType.Photo;
            this.Path = path;
            this.Name = System.IO.Path.GetFileName(path);
        }

    }

}

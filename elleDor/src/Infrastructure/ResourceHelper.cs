/*
 * Finds embedded resources in this assembly by file-name suffix, then opens them as a stream or
 * reads them as text. The list of resource names is loaded on the first lookup and cached in a
 * static field, and both the stream and text helpers go through that suffix match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Infrastructure
{
    public static class ResourceHelper
    {

        static List<string> _resourcesFiles;

        public static string GetResourceFileId(string fileName)
        {
            var assembly = typeof(ResourceHelper).GetTypeInfo().Assembly;
            if(_resourcesFiles == null)
            {
                _resourcesFiles = assembly.GetManifestResourceNames().ToList();
            }

            // Returns the first full name that ends with fileName, so "a.json" also matches
            // "Foo.data.json"; returns null when nothing matches.
            return _resourcesFiles.Where(path => path.EndsWith(fileName, StringComparison.InvariantCulture)).FirstOrDefault();
        }

        public static Stream GetStreamByResourceFileName(string fileName)
        {
            var assembly = typeof(ResourceHelper).GetTypeInfo().Assembly;
            var fileId = GetResourceFileId(fileName);

            if (string.IsNullOrEmpty(fileId))
            {
                return null;
            }
            else
            {
                var stream = assembly.GetManifestResourceStream(fileId);
                return stream;
            }
        }

        public static string ReadToEndResourceFile(string fileName)
        {
            var result = string.Empty;
            // A name with no matching resource gives a null stream, which StreamReader rejects
            // with ArgumentNullException.
            using (var stream = ResourceHelper.GetStreamByResourceFileName(fileName))
            {
                using (var reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }

            return result;
        }

    }
}

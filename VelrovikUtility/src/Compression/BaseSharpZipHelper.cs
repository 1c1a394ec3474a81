using System;
using System.IO;

namespace Velrovik.Utility.Compression
{
    /// <summary>
    /// Reaches SharpZipLib at run time, so the zip helpers can ask whether the library is there
    /// and hold its streams and entries as dynamic.
    /// </summary>
    internal class BaseSharpZipHelper
    {
        private const string libraryName = "ICSharpCode.SharpZipLib";

        public BaseSharpZipHelper()
        {
            Buffersize = 4096;
        }

        /// <summary>
        /// The zip file that GetZipper writes and GetUnZipper reads.
        /// </summary>
        public string ZipFile { get; set; }

        /// <summary>
        /// Size of the copy buffer in bytes.
        /// </summary>
        public int Buffersize { get; set; }

        /// <summary>
        /// True when the SharpZipLib assembly can be loaded.
        /// </summary>
        public static bool IsSharpZipLibraryAvailable
        {
            get { return getLibraryType("Zip.ZipOutputStream") != null; }
        }

        /// <summary>
        /// A ZipOutputStream writing a new ZipFile, or null without the library.
        /// </summary>
        public dynamic GetZipper()
        {
            if (!IsSharpZipLibraryAvailable) return null;
            return Activator.CreateInstance(getLibraryType("Zip.ZipOutputStream"), File.Create(ZipFile));
        }

        /// <summary>
        /// A ZipInputStream reading ZipFile, or null without the library.
        /// </summary>
        public dynamic GetUnZipper()
        {
            if (!IsSharpZipLibraryAvailable) return null;
            return Activator.CreateInstance(getLibraryType("Zip.ZipInputStream"), File.OpenRead(ZipFile));
        }

        /// <summary>
        /// A new ZipEntry of the given name.
        /// </summary>
        public static dynamic GetZipperEntry(string name)
        {
            return Activator.CreateInstance(getLibraryType("Zip.ZipEntry"), name);
        }

        /// <summary>
        /// Copies the source into the zipper's current entry with StreamUtils.Copy.
        /// </summary>
        public void StreamUtilsCopy(Stream source, dynamic zipper)
        {
            getLibraryType("Core.StreamUtils")
                .GetMethod("Copy", new[] { typeof(Stream), typeof(Stream), typeof(byte[]) })
                .Invoke(null, new object[] { source, (Stream)zipper, new byte[Buffersize] });
        }

        private static Type getLibraryType(string name)
        {
            return Type.GetType(string.Format("{0}.{1}, {0}", libraryName, name), false);
        }
    }
}

using System.IO;
using System.Linq;
using Velrovik.Utility.Compression;
using Xunit;

namespace Velrovik.Tests
{
    public class CompressionTests
    {
        [Fact]
        public void FolderWithSubfolder_ZippedAndUnzipped_GivesSameFilesAndContents()
        {
            using (var temp = new TempFolder())
            {
                var source = temp.Combine("source");
                Directory.CreateDirectory(Path.Combine(source, "sub", "deeper"));
                Directory.CreateDirectory(Path.Combine(source, "empty"));
                File.WriteAllText(Path.Combine(source, "top.txt"), "oben");
                File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "unten a");
                File.WriteAllBytes(Path.Combine(source, "sub", "deeper", "b.bin"), new byte[] { 0, 1, 2, 255 });
                var zipFile = temp.Combine("archive.zip");

                using (var zipper = new SharpZipHelper(zipFile))
                {
                    Assert.True(zipper.IsAvailable);
                    zipper.AddDirectory(source, true);
                    Assert.True(zipper.FinishZip());
                }

                var target = temp.Combine("target");
                using (var unzipper = new SharpUnZipHelper(zipFile))
                    Assert.True(unzipper.UnZipFiles(target));

                Assert.Equal(Listing(source), Listing(target));
                Assert.True(Directory.Exists(Path.Combine(target, "empty")));
                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                    Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(target + file.Substring(source.Length)));
            }
        }

        private static string[] Listing(string folder)
        {
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(folder.Length)).OrderBy(f => f).ToArray();
        }
    }
}

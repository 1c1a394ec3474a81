using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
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
                // The bytes 0 and 255 show that binary content passes through unchanged.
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

        [Fact]
        public void EntryLeadingOutsideTheOutputFolder_IsSkippedAndReported_RestIsExtracted()
        {
            using (var temp = new TempFolder())
            {
                var zipFile = temp.Combine("evil.zip");
                using (var zip = new ZipOutputStream(File.Create(zipFile)))
                {
                    // Without the name transform, "../evil.txt" is stored exactly as written.
                    zip.NameTransform = null;
                    foreach (var name in new[] { "../evil.txt", "good.txt" })
                    {
                        zip.PutNextEntry(new ZipEntry(name));
                        var data = Encoding.UTF8.GetBytes(name);
                        zip.Write(data, 0, data.Length);
                    }
                }

                var messages = new List<string>();
                using (var unzipper = new SharpUnZipHelper(zipFile))
                {
                    unzipper.ZipMessage += (s, e) => messages.Add(e.Message);
                    // The call still reports success although one entry is skipped.
                    Assert.True(unzipper.UnZipFiles(temp.Combine("out")));
                }

                // The entry would have landed in temp, one level above "out".
                Assert.False(File.Exists(temp.Combine("evil.txt")));
                Assert.Equal("good.txt", File.ReadAllText(temp.Combine("out", "good.txt")));
                Assert.Contains(messages, m => m.StartsWith("Skipping entry <../evil.txt>"));
            }
        }

        private static string[] Listing(string folder)
        {
            // Paths are made relative and sorted, so the enumeration order of the two trees does
            // not matter.
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(folder.Length)).OrderBy(f => f).ToArray();
        }
    }
}

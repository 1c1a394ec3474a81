/*
 * Checks UtilityHelper's date arithmetic, path, Base64 and string helpers and its process check.
 */
using System;
using System.Drawing;
using System.IO;
using Velrovik.Utility;
using Xunit;

namespace Velrovik.Tests
{
    public class UtilityHelperTests
    {
        [Fact]
        public void CompareDates_CountsYearsMonthsDaysAsItsCommentSays()
        {
            // Counted forward from the earlier date: 57 whole years reach 1 October, 3 months
            // reach 1 January, and 30 days reach the 31st, leaving 0 hours.
            var span = UtilityHelper.CompareDates(new DateTime(2007, 10, 1), new DateTime(2065, 1, 31));
            Assert.Equal(new[] { 57, 3, 30, 0 }, new[] { span.Years, span.Months, span.Days, span.Hours });

            // With the later date first the span is still positive: from 5 October, 57 years and 8
            // months reach 5 June, and the 25 days left in June plus 1 July give 26.
            span = UtilityHelper.CompareDates(new DateTime(2065, 7, 1), new DateTime(2007, 10, 5));
            Assert.Equal(new[] { 57, 8, 26 }, new[] { span.Years, span.Months, span.Days });
        }

        [Fact]
        public void Easter_AndQuarters()
        {
            Assert.Equal(new DateTime(2024, 3, 31), UtilityHelper.EasterSundayDate(2024));
            // Given a date, the Easter of that date's year is returned, wherever in the year the
            // date lies.
            Assert.Equal(new DateTime(2025, 4, 20), UtilityHelper.EasterSundayDate(new DateTime(2025, 8, 1)));
            // A year whose Easter falls as late as the calculation allows, covering the edge of
            // its range.
            Assert.Equal(new DateTime(1666, 4, 25), UtilityHelper.EasterSundayDate(1666));

            var may = new DateTime(2024, 5, 17);
            Assert.Equal(2, UtilityHelper.GetQuarterName(may));
            Assert.Equal(new DateTime(2024, 4, 1), UtilityHelper.GetQuarterStartingDate(may));
            Assert.Equal(new DateTime(2024, 6, 30), UtilityHelper.GetQuarterEndingDate(may));
            // A January date's previous quarter lies in the year before.
            Assert.Equal(new DateTime(2023, 10, 1), UtilityHelper.GetLastQuarterStartingDate(new DateTime(2024, 1, 15)));
        }

        [Fact]
        public void Paths_SafeFilenameAndRelativePath()
        {
            using (var temp = new TempFolder())
            {
                var file = temp.Combine("test.exe");
                Assert.Equal(file, UtilityHelper.GetSafeFilenameByBase(file));
                File.WriteAllText(file, "");
                // Once the file exists, "-1" goes before the extension, not after it.
                Assert.Equal(temp.Combine("test-1.exe"), UtilityHelper.GetSafeFilenameByBase(file));

                // The relative path keeps spaces as they are and uses the platform's separator.
                Assert.Equal(Path.Combine("b", "c d.txt"), UtilityHelper.GetRelativePath(temp.Path, temp.Combine("b", "c d.txt")));
            }
        }

        [Fact]
        public void Base64_StringFileAndBitmapRoundTrips()
        {
            Assert.True(UtilityHelper.IsBase64String("QUI="));
            // Line breaks that Convert inserts every 76 characters are accepted.
            Assert.True(UtilityHelper.IsBase64String(Convert.ToBase64String(new byte[100], Base64FormattingOptions.InsertLineBreaks)));
            // Rejected in turn: a length that is not a multiple of four, a character outside the
            // alphabet, and three padding characters.
            Assert.False(UtilityHelper.IsBase64String("QUI"));
            Assert.False(UtilityHelper.IsBase64String("Q!I="));
            Assert.False(UtilityHelper.IsBase64String("Q==="));

            // Umlauts and ß survive, so decoding is the exact inverse of encoding.
            Assert.Equal("Grüße", UtilityHelper.GetStringFromBase64(UtilityHelper.GetBase64FromString("Grüße")));

            using (var temp = new TempFolder())
            {
                var bytes = new byte[] { 1, 2, 3, 250 };
                Assert.True(UtilityHelper.GetFileFromBytes(bytes, temp.Combine("a.bin")));
                Assert.True(UtilityHelper.GetFileFromBase64String(UtilityHelper.GetBase64FromFile(temp.Combine("a.bin")), temp.Combine("b.bin")));
                Assert.Equal(bytes, File.ReadAllBytes(temp.Combine("b.bin")));

                // a file that another holds open for reading can be read
                using (File.Open(temp.Combine("a.bin"), FileMode.Open, FileAccess.Read, FileShare.Read))
                    Assert.Equal(UtilityHelper.GetBase64FromBytes(bytes), UtilityHelper.GetBase64FromFile(temp.Combine("a.bin")));

                // a string that is not Base64 leaves the existing file as it was
                Assert.ThrowsAny<Exception>(() => UtilityHelper.GetFileFromBase64String("kein Base64!", temp.Combine("b.bin")));
                // The old bytes are still there, so the decode fails before the file is opened for
                // writing.
                Assert.Equal(bytes, File.ReadAllBytes(temp.Combine("b.bin")));
            }

            using (var bitmap = new Bitmap(3, 2))
            {
                bitmap.SetPixel(2, 1, Color.FromArgb(255, 10, 20, 30));
                // The far corner pixel keeps its exact colour through the Base64 form.
                using (var back = UtilityHelper.GetBitmapFromBase64(UtilityHelper.GetBase64fromBitmap(bitmap)))
                {
                    Assert.Equal(new Size(3, 2), back.Size);
                    Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), back.GetPixel(2, 1).ToArgb());
                }
            }
        }

        [Fact]
        public void Strings_AndTheRunningProcess()
        {
            // Each umlaut becomes its vowel plus e and ß becomes ss, keeping capitals.
            Assert.Equal("Groesse Aerger Uebermut Oel", UtilityHelper.StringWithoutUmlaute("Größe Ärger Übermut Öl"));
            Assert.Equal("abc", " a b\r\nc\t".WithoutWhitespaces());
            // The running process's name plus ".exe" is found, so IsExeRunning expects the
            // extension.
            Assert.True(UtilityHelper.IsExeRunning(UtilityHelper.GetProcessName + ".exe"));
            Assert.False(UtilityHelper.IsExeRunning("gibt-es-nicht-" + Guid.NewGuid().ToString("N")));
        }
    }
}

// Uses VelrovikUtility as a caller would, on a folder and a text given on the command line:
// zips the folder, unzips it into another folder, encrypts and decrypts the text, stores it in a
// settings file and reads it back, and logs each step in a Message saved as XML and as HTML.
using System;
using System.IO;
using Velrovik.Utility.Compression;
using Velrovik.Utility.Cryptography;
using Velrovik.Utility.Logging;
using Velrovik.Utility.Setting;

namespace UtilityExample
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Exactly two arguments are needed, and the first must be an existing folder; anything
            // else prints the usage line and exits with code 2.
            if (args.Length != 2 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("Aufruf: UtilityExample.exe ORDNER TEXT");
                return 2;
            }
            // The trailing separator is trimmed because the output folder is built by appending to
            // this path: "C:\daten\" would give "C:\daten\-beispiel" inside the folder, but
            // "C:\daten" gives the sibling "C:\daten-beispiel".
            string folder = Path.GetFullPath(args[0]).TrimEnd(Path.DirectorySeparatorChar);
            string text = args[1];
            string output = folder + "-beispiel";
            Directory.CreateDirectory(output);

            var log = new Message();
            // Each step prints its line and also logs it with AddSimple under "UtilityExample".
            // The zip helpers' own messages go only to the log, through AddDebug.
            Action<string> step = line => { Console.WriteLine(line); log.AddSimple(line, "UtilityExample"); };

            string zipFile = Path.Combine(output, "ordner.zip");
            using (var zipper = new SharpZipHelper(zipFile))
            {
                zipper.ZipMessage += (s, e) => log.AddDebug(e.Message, "SharpZipHelper");
                zipper.AddDirectory(folder, true);
                // FinishZip runs inside the using block, so its result is reported before the
                // zipper is disposed.
                step(string.Format("Gepackt: {0} -> {1} ({2})", folder, zipFile, zipper.FinishZip() ? "ok" : "Fehler"));
            }

            string unzipped = Path.Combine(output, "entpackt");
            // This reads the zip written above, after that using block has disposed the zipper.
            using (var unzipper = new SharpUnZipHelper(zipFile))
            {
                unzipper.ZipMessage += (s, e) => log.AddDebug(e.Message, "SharpUnZipHelper");
                step(string.Format("Entpackt: {0} -> {1} ({2})", zipFile, unzipped, unzipper.UnZipFiles(unzipped) ? "ok" : "Fehler"));
            }

            byte[] iv;
            // Only this constructor produces the IV. Decryption needs a second instance built with
            // the same key size, password, salt, iteration count and that IV.
            var encryption = new AES_ManagedEncryption(256, "Beispiel-Passwort", "Beispiel-Salz", 1000, out iv);
            string cipher, decrypted;
            encryption.Encrypt(text, out cipher);
            // Line breaks are removed only for the one-line output. Decrypt gets the unchanged
            // cipher, which can contain line breaks.
            step("Verschlüsselt: " + cipher.Replace(Environment.NewLine, ""));
            new AES_ManagedEncryption(256, "Beispiel-Passwort", "Beispiel-Salz", 1000, iv).Decrypt(cipher, out decrypted);
            step("Entschlüsselt: " + decrypted);

            string settingsFile = Path.Combine(output, "einstellungen.xml");
            var settings = new SettingFileContainer();
            settings.SetValue("Beispiel", "Text", enumSettingValueType.TypeString, text);
            settings.SaveToFile(settingsFile);
            // A fresh container reads the file back, so the value shown comes from the file and
            // not from memory.
            var loaded = new SettingFileContainer();
            enumSettingValueType type;
            string value;
            loaded.LoadFromFile(settingsFile);
            loaded.GetValue("Beispiel", "Text", out type, out value);
            step(string.Format("Einstellung gespeichert in {0} und gelesen: {1}", settingsFile, value));

            // The log is saved only after every step, once as XML and once as HTML.
            log.Save(Path.Combine(output, "protokoll.xml"));
            log.SaveAsHTML(Path.Combine(output, "protokoll.html"));
            Console.WriteLine("Protokoll: {0}, {1}", Path.Combine(output, "protokoll.xml"), Path.Combine(output, "protokoll.html"));
            return 0;
        }
    }
}

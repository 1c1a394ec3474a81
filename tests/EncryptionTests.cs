/*
 * Round-trip tests for AES_ManagedEncryption and RijndaelManagedEncryption. Text, bytes and files
 * come back when the password, salt, iteration count and IV all match. A wrong password gives
 * false and leaves no output file. The sample text holds umlauts and is long enough that the
 * Base64 cipher spans more than one line.
 */
using System;
using System.IO;
using System.Linq;
using Velrovik.Utility.Cryptography;
using Xunit;

namespace Velrovik.Tests
{
    public class EncryptionTests
    {
        private const string Text = "Lizenzdaten für den Client: Grüße, Ärger und Übermut. Lang genug für mehr als eine Zeile Base64.";

        [Fact]
        public void AES_TextBytesAndFile_ComeBackWithTheSameKeyAndIV()
        {
            byte[] iv;
            var encryption = new AES_ManagedEncryption(256, "Passwort", "Salz-Wert", 1000, out iv);
            // The IV produced by the encrypting constructor is handed to the byte[] overload. This
            // lets a separate instance decrypt.
            var decryption = new AES_ManagedEncryption(256, "Passwort", "Salz-Wert", 1000, iv);

            string cipher, text;
            Assert.True(encryption.Encrypt(Text, out cipher));
            // The cipher wraps with Environment.NewLine, and Decrypt must accept it with those
            // breaks.
            Assert.Contains(Environment.NewLine, cipher);
            Assert.True(decryption.Decrypt(cipher, out text));
            Assert.Equal(Text, text);

            // The cast wraps past 255: i = 256 gives 0 and i = 299 gives 43. The 300 bytes
            // therefore cover every byte value.
            var bytes = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            int size;
            byte[] back;
            Assert.True(encryption.Encrypt(bytes, out cipher));
            Assert.True(decryption.Decrypt(cipher, out size, out back));
            Assert.Equal(bytes, back);

            using (var temp = new TempFolder())
            {
                File.WriteAllBytes(temp.Combine("daten.bin"), bytes);
                string encrypted = null, decrypted = null;
                Assert.True(encryption.EncryptFile(temp.Combine("daten.bin"), ref encrypted));
                // With no target name given, EncryptFile writes the source name plus ".enc" and
                // returns that path through ref. Decrypting "daten.bin.enc" then writes
                // "daten.bin.dec".
                Assert.Equal(temp.Combine("daten.bin.enc"), encrypted);
                Assert.True(decryption.DecryptFile(encrypted, ref decrypted));
                Assert.Equal(bytes, File.ReadAllBytes(temp.Combine("daten.bin.dec")));

                // a relative name without a folder is decrypted into the current folder
                string folder = Environment.CurrentDirectory;
                try
                {
                    // The working folder is restored in finally, so a failed assertion does not
                    // leave later tests in the temp folder.
                    Environment.CurrentDirectory = temp.Path;
                    decrypted = null;
                    Assert.True(decryption.DecryptFile("daten.bin.enc", ref decrypted));
                    Assert.Equal("daten.bin.dec", decrypted);
                }
                finally { Environment.CurrentDirectory = folder; }

                // another key: no result and no partly written file
                var wrong = new AES_ManagedEncryption(256, "Falsch", "Salz-Wert", 1000, iv);
                // An explicit target is given, so the assertion can check that no file was created
                // under it.
                decrypted = temp.Combine("falsch.bin");
                Assert.False(wrong.DecryptFile(encrypted, ref decrypted));
                Assert.False(File.Exists(decrypted));
                Assert.True(encryption.Encrypt(bytes, out cipher));
                Assert.False(wrong.Decrypt(cipher, out size, out back));
            }
        }

        [Fact]
        public void Rijndael_TextRoundTrip_AndAWrongPasswordDoesNotGiveTheTextBack()
        {
            string cipher, text = null;
            Assert.True(new RijndaelManagedEncryption("Passwort", "Salz-Wert").Encrypt(Text, out cipher));
            Assert.True(new RijndaelManagedEncryption("Passwort", "Salz-Wert").Decrypt(cipher, out text));
            Assert.Equal(Text, text);

            // text already holds the earlier plain text. Expecting string.Empty shows that a
            // failed Decrypt overwrites its out value.
            Assert.False(new RijndaelManagedEncryption("Falsch", "Salz-Wert").Decrypt(cipher, out text));
            Assert.Equal(string.Empty, text);
        }

        [Fact]
        public void AES_KeySizeOtherThan128_192_256_Throws()
        {
            byte[] iv;
            // Both constructors, the one producing the IV and the one taking it, reject 160 and 64
            // bits.
            Assert.Throws<ArgumentException>(() => new AES_ManagedEncryption(160, "Passwort", "Salz-Wert", 1000, out iv));
            Assert.Throws<ArgumentException>(() => new AES_ManagedEncryption(64, "Passwort", "Salz-Wert", 1000, new byte[16]));
        }
    }
}

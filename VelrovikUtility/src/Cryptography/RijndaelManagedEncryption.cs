using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Velrovik.Utility.Cryptography
{
    /// <summary>
    /// This class wraps the Rijndael library for encryption.
    /// </summary>
    public class RijndaelManagedEncryption
    {

        protected RijndaelManaged mRM;

        protected string Salt;
        protected string Password;
        protected byte[] IV;

        /// <summary>
        /// protected constructor let no one use the class without salt
        /// </summary>
        protected RijndaelManagedEncryption()
        {
            //no salt by default!
            Salt = null;
            Password = "<default-password>"; //default pw.
            IV = null;
        }

        /// <summary>
        /// the constructor will only take a salt and define this as an AES symmetric key encrption class
        /// </summary>
        /// <param name="salt"></param>
        public RijndaelManagedEncryption(string salt)
            : this()
        {
            Salt = salt;
            //create the RijndaelManager
            mRM = createRijndaelManager();
        }

        /// <summary>
        /// you are able to specify a password and also a salt value (used in hash algor.)
        /// </summary>
        /// <param name="pw"></param>
        /// <param name="salt"></param>
        public RijndaelManagedEncryption(string pw, string salt)
            : this()
        {
            Salt = salt;
            Password = pw;
            //create the RijndaelManager
            mRM = createRijndaelManager();
        }

        /// <summary>
        /// define a Initialization Vector (IV)
        /// </summary>
        /// <param name="pw"></param>
        /// <param name="salt"></param>
        /// <param name="iv"></param>
        public RijndaelManagedEncryption(string pw, string salt, byte[] iv)
            : this()
        {
            Salt = salt;
            Password = pw;
            IV = iv;
            //create the RijndaelManager
            mRM = createRijndaelManager();
        }

        /// <summary>
        /// encrypt strings
        /// IMPORTANT: if you use encrypted stuff you need a second key also to send (via SSL) the encrypted
        /// data to the server!
        /// </summary>
        /// <param name="text">the text to encrypt.</param>
        /// <param name="cipherBase64String">the output cipher that has to be Base64</param>
        /// <returns>success or failure</returns>
        public bool Encrypt(string text, out string cipherBase64String, Base64FormattingOptions Base64Formatting = System.Base64FormattingOptions.InsertLineBreaks)
        {
            bool bReturn = false;
            cipherBase64String = string.Empty; //for errors

            //check
            if (!string.IsNullOrEmpty(text))
            {
                try
                {
                    //the encryptor
                    ICryptoTransform encr = mRM.CreateEncryptor();

                    //because the Rijndael encryption is deterministic we can create two matching keys
                    //mRM.Key is also in this class public so the client has the chance to get the same
                    //key on client side and use it.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        //create the crypto stream based on memorystream and encryption
                        using (CryptoStream cs = new CryptoStream(ms, encr, CryptoStreamMode.Write))
                        {
                            //now use a streamwriter to write into the cryptostream
                            using (StreamWriter sw = new StreamWriter(cs))
                            {
                                sw.Write(text);
                            }
                        }

                        //get the cipher text from the memorystream!
                        cipherBase64String = Convert.ToBase64String(ms.ToArray(), Base64Formatting);
                        //success
                        bReturn = true;
                    }
                }
                catch (ArgumentException /*ae*/)
                {
                    bReturn = false;
                }

            }
            return bReturn;
        }

        /// <summary>
        /// encrypt a buffer
        /// IMPORTANT: if you use encrypted stuff you need a second key also to send (via SSL) the encrypted
        /// data to the server! - this is (will be) impossible with large data.
        /// </summary>
        /// <param name="buffer">the text to encrypt.</param>
        /// <param name="cipherBase64String">the output cipher that has to be Base64</param>
        /// <returns>success or failure</returns>
        public bool Encrypt(byte[] buffer, out string cipherBase64String, Base64FormattingOptions Base64Formatting = System.Base64FormattingOptions.InsertLineBreaks)
        {
            bool bReturn = false;
            cipherBase64String = string.Empty; //for errors

            //check
            if (buffer != null)
            {
                try
                {
                    //the encryptor
                    ICryptoTransform encr = mRM.CreateEncryptor();

                    //because the Rijndael encryption is deterministic we can create two matching keys
                    //mRM.Key is also in this class public so the client has the chance to get the same
                    //key on client side and use it.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        //create the crypto stream based on memorystream and encryption
                        using (CryptoStream cs = new CryptoStream(ms, encr, CryptoStreamMode.Write))
                        {
                            //now use the crypto stream to write the buffer
                            cs.Write(buffer, 0, buffer.Length);
                            cs.FlushFinalBlock();
                        }

                        //get the cipher text from the memorystream!
                        cipherBase64String = Convert.ToBase64String(ms.ToArray(), Base64Formatting);

                        //success
                        bReturn = true;
                    }
                }
                catch (ArgumentException /*ae*/)
                {
                    bReturn = false;
                }
            }
            return bReturn;
        }

        /// <summary>
        /// encrypt a file and writes the result into another one.
        /// </summary>
        /// <param name="inputFilename">the filename to encrypt</param>
        /// <param name="outputCipherFilename">the encrypted filename' </param>
        /// <returns></returns>
        public bool EncryptFile(string inputFilename, ref string outputCipherFilename)
        {
            bool bReturn = false;

            //param check
            if (!string.IsNullOrEmpty(inputFilename) && File.Exists(inputFilename))
            {
                if (string.IsNullOrEmpty(outputCipherFilename))
                {
                    //create an encrypted file named <filename>.enc - this is not
                    //used as encrypt to filesystem!
                    outputCipherFilename = String.Format("{0}.enc", inputFilename);
                }

                try
                {
                    //the encryptor
                    ICryptoTransform encr = mRM.CreateEncryptor();

                    using (FileStream fs = new FileStream(inputFilename, FileMode.Open, FileAccess.Read))
                    {
                        //all bytes at once!
                        byte[] plainFileBytes = new byte[fs.Length];

                        //the big dangerous file
                        using (FileStream cipherFileStream = new FileStream(outputCipherFilename, FileMode.Create, FileAccess.Write))
                        {
                            //for encryption pack 'em inside a crypto stream
                            using (CryptoStream cs = new CryptoStream(cipherFileStream, encr, CryptoStreamMode.Write))
                            {
                                //now the content is streamed into the buffer
                                fs.Read(plainFileBytes, 0, (int)fs.Length);

                                //encrypt the whole thing
                                cs.Write(plainFileBytes, 0, plainFileBytes.Length);
                                cs.FlushFinalBlock();
                            }
                        }
                        //give back success
                        bReturn = true;
                    }
                }
                catch (ArgumentException /*ae*/)
                {
                    bReturn = false;
                }
            }

            return bReturn;
        }

        //--------------------------------------------------------

        /// <summary>
        /// decrypt a <paramref name="cipherBase64String"/> using RIJ/AES
        /// </summary>
        /// <param name="cipherBase64String">the base64String to decrypt.</param>
        /// <param name="text">the output text</param>
        /// <returns>succsess or failure</returns>
        public bool Decrypt(string cipherBase64String, out string text)
        {
            bool bReturn = false;
            text = string.Empty; //for error values

            //check
            if (string.IsNullOrEmpty(cipherBase64String))
                return bReturn;

            if (!UtilityHelper.IsBase64String(cipherBase64String))
                return bReturn;

            //the decryptor
            ICryptoTransform decr = mRM.CreateDecryptor();

            //convert to a byte array from basee64, throws no errors - maybe an exception (checked before!)
            byte[] cipherbuffer = Convert.FromBase64String(cipherBase64String);

            try
            {
                using (MemoryStream ms = new MemoryStream(cipherbuffer))
                {
                    //again used a cryptostream inside a mema
                    using (CryptoStream cs = new CryptoStream(ms, decr, CryptoStreamMode.Read))
                    {
                        using (StreamReader sr = new StreamReader(cs))
                        {
                            //decrypt!
                            text = sr.ReadToEnd();

                            //all was ok
                            bReturn = true;
                        }
                    }
                }
            }
            catch (ArgumentException /*ae*/)
            {
                bReturn = false;
            }
            catch (CryptographicException /*ce*/)
            {
                //another key or damaged cipher
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// decrypt into an output buffer - use DENCRYPTED that before encrypted in a rijndeal manager
        /// </summary>
        /// <param name="cipherBase64String">the base64String to decrypt.</param>
        /// <param name="buffer">the output buffer</param>
        /// <param name="buffer_size">the output bufersize.</param>
        /// <returns>succsess or failure</returns>
        public bool Decrypt(string cipherBase64String, out int buffer_size, out byte[] buffer)
        {
            bool bReturn = false;
            buffer = null; //for error values
            buffer_size = 0;

            //check
            if (string.IsNullOrEmpty(cipherBase64String))
                return bReturn;

            if (!UtilityHelper.IsBase64String(cipherBase64String))
                return bReturn;

            //the decryptor
            ICryptoTransform decr = mRM.CreateDecryptor();

            //convert to a byte array from basee64, throws no errors - maybe an exception (checked before!)
            byte[] cipherbuffer = Convert.FromBase64String(cipherBase64String);

            try
            {
                using (MemoryStream ms = new MemoryStream(cipherbuffer))
                {
                    //again used a cryptostream inside a mema
                    using (CryptoStream cs = new CryptoStream(ms, decr, CryptoStreamMode.Read))
                    {
                        //ok read from memory ...
                        MemoryStream mstr = new MemoryStream();

                        //read all content
                        cs.CopyTo(mstr);

                        //if length is > 0
                        if (mstr.Length > 0)
                        {
                            mstr.Position = 0;
                            buffer_size = (int)mstr.Length;

                            //new mem for buffer
                            buffer = new byte[buffer_size];

                            //write buffer back!
                            mstr.Read(buffer, 0, buffer_size);
                            //all was ok
                            bReturn = true;
                        }
                    }
                }
            }
            catch (ArgumentException /*ae*/)
            {
                bReturn = false;
            }
            catch (CryptographicException /*ce*/)
            {
                //another key or damaged cipher
                bReturn = false;
            }

            return bReturn;
        }

        /// <summary>
        /// decrypt a file that contains the cipher elements.
        /// </summary>
        /// <param name="inputCipherFilename">the cipher text encrypted file</param>
        /// <param name="outputFilename">the outputfilename</param>
        /// <returns></returns>
        public bool DecryptFile(string inputCipherFilename, ref string outputFilename)
        {
            bool bReturn = false;

            //param check
            if (!string.IsNullOrEmpty(inputCipherFilename) && File.Exists(inputCipherFilename))
            {
                if (string.IsNullOrEmpty(outputFilename))
                {
                    //removed encrypted .enc if input filename was encrypted with 
                    //the ICypher interface in velrovik
                    if (inputCipherFilename.EndsWith(".enc"))
                    {
                        //remove the ".enc" encription root dir is the current dir in this app
                        //so only filename fotr creation!
                        outputFilename = Path.Combine(Path.GetDirectoryName(inputCipherFilename),
                            String.Format("{0}.dec", Path.GetFileNameWithoutExtension(inputCipherFilename)));
                    }
                    else
                    {
                        //other file ending, add ".dec" ...
                        outputFilename = String.Format("{0}.dec", inputCipherFilename);
                    }
                }

                //create the decryptor 
                ICryptoTransform decr = mRM.CreateDecryptor();

                //open the input file after checking if file exists
                try
                {

                    using (FileStream fsInput = new FileStream(inputCipherFilename, FileMode.Open,
                        FileAccess.Read))
                    {
                        byte[] plainFileBytes = new byte[fsInput.Length];

                        //the big dangerous file for decrypted write
                        using (FileStream fsPlainOutput = new FileStream(outputFilename, FileMode.Create,
                            FileAccess.Write))
                        {
                            //for decryption pack 'em inside a crypto stream
                            using (CryptoStream cs = new CryptoStream(fsPlainOutput, decr, CryptoStreamMode.Write))
                            {
                                //now the content is streamed into the buffer
                                fsInput.Read(plainFileBytes, 0, (int)fsInput.Length);

                                //decrypt the whole thing
                                cs.Write(plainFileBytes, 0, plainFileBytes.Length);
                            }
                        }
                        //give back success
                        bReturn = true;
                    }
                }
                catch (ArgumentException /*ae*/)
                {
                    bReturn = false;
                }
                catch (CryptographicException /*ce*/)
                {
                    //another key or damaged file: leave no partly decrypted file behind
                    File.Delete(outputFilename);
                    bReturn = false;
                }
            }

            return bReturn;
        }

        //some accessors

        /// <summary>get the rijndael key. use this for encryption data like sessions, passwords for
        /// the client side: the key is the 2nd spearte part for an encrypted session.
        /// NEVER EVER send the key via a non encrypted channel.
        /// </summary>
        public byte[] Key
        {
            get
            {
                return mRM.Key;
            }

        }

        // helpers
        protected RijndaelManaged createRijndaelManager(int KeySizeInBits = 0, int BlockSizeInBits = 0, int countIterations = 0)
        {
            //check state of the encryptor
            if (string.IsNullOrEmpty(Salt))
                return null;

            if (string.IsNullOrEmpty(Password))
                return null;

            //build byte array of salt
            byte[] saltBytes = Encoding.UTF8.GetBytes(Salt);

            Rfc2898DeriveBytes pdb;

            if (countIterations == 0)
                pdb = new Rfc2898DeriveBytes(Password, saltBytes);
            else
                pdb = new Rfc2898DeriveBytes(Password, saltBytes, countIterations);

            RijndaelManaged rm = new System.Security.Cryptography.RijndaelManaged();

            //the supported BlockSize in .NET is 128 or 192 or 256 (128 bits == 16 bytes)
            //the block mode set crypto operations to to CBC as default
            if (KeySizeInBits > 0)
                rm.KeySize = KeySizeInBits;
            if (BlockSizeInBits > 0)
                rm.BlockSize = BlockSizeInBits;

            rm.Key = pdb.GetBytes(rm.KeySize / 8);

            //if rm has no IV internal defined, create one!'
            if (IV != null)
                rm.IV = IV;
            else
                rm.IV = pdb.GetBytes(rm.BlockSize / 8);

            return rm;
        }

    }
}

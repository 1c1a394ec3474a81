using System;
using System.Security.Cryptography;

namespace Velrovik.Utility.Cryptography
{
	public class AES_ManagedEncryption: RijndaelManagedEncryption
    {
        #region Konstruktoren
		protected AES_ManagedEncryption() : base()
		{
		}

		/// <summary>
		/// Konstruktor ohne übergebenen Wert für den IV. 
		/// </summary>
		/// <param name="keySizeInBits"></param>
		/// <param name="salt"></param>
		/// <param name="countIterations"></param>
		/// <param name="IV">Wird für den Rückgabeparameter benötigt.</param>
		public AES_ManagedEncryption(int keySizeInBits, string salt, int countIterations, out byte[] IV)
			: this()
		{
			this.Salt = salt;
			// Block size stays at 128 bits, the only one AES defines; only the key size varies.
			mRM = createRijndaelManager(keySizeInBits, 128, countIterations);
			// PKCS7 always adds 1 to 16 bytes, so 20 bytes of plaintext encrypt to 32 bytes.
			mRM.Padding = PaddingMode.PKCS7;
			// The caller must keep this IV, because decryption needs the same one.
			IV = mRM.IV;
		}

		/// <summary>
		/// Konstruktor mit übergebenen Passwort und Gültigkeitsprüfung für AES notwendigen Passwortlängen.
		/// Ohne übergebenen Value für den IV
		/// </summary>
		/// <param name="keySizeInBits"></param>
		/// <param name="pw"></param>
		/// <param name="salt"></param>
		/// <param name="countIterations"></param>
		/// <param name="IV">Wird für den Rückgabeparameter benötigt.</param>
		public AES_ManagedEncryption(int keySizeInBits, string pw, string salt, int countIterations, out byte[] IV)
			: this()
		{
            // Only the three AES key sizes pass; any other value, such as 160, throws.
            if (!(keySizeInBits == 128 || keySizeInBits == 192 || keySizeInBits == 256)) throw new ArgumentException("Wrong password length for AES - only 128, 192 or 256 bit allowed.");
            this.Salt = salt;
			this.Password = pw;
			mRM = createRijndaelManager(keySizeInBits, 128, countIterations);
			mRM.Padding = PaddingMode.PKCS7;
			IV = mRM.IV;
		}

		/// <summary>
		/// Konstruktor mit übergebenen Passwort und Gültigkeitsprüfung für AES notwendigen Passwortlängen.
		/// </summary>
		/// <param name="keySizeInBits"></param>
		/// <param name="pw"></param>
		/// <param name="salt"></param>
		/// <param name="countIterations"></param>
		/// <param name="iv">Der zu verwendende IV.</param>
		public AES_ManagedEncryption(int keySizeInBits, string pw, string salt, int countIterations, byte[] iv)
			: this()
		{
            if (!(keySizeInBits == 128 || keySizeInBits == 192 || keySizeInBits == 256)) throw new ArgumentException("Wrong password length for AES - only 128, 192 or 256 bit allowed.");
            this.Salt = salt;
			this.Password = pw;
			// Pass the IV that was used for encryption so the data can be decrypted.
			this.IV = iv;
			mRM = createRijndaelManager(keySizeInBits, 128, countIterations);
			mRM.Padding = PaddingMode.PKCS7;
		}
        
        #endregion
    }
}

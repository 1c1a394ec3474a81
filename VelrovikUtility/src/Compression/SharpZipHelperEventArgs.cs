using System;

namespace Velrovik.Utility.Compression
{

	/// <summary>
	/// Klasse, die im ZipHelperEvent übertragen wird und ausschließlich den Infotext in der Form "Schritt X - Prozee Y ..." enthält.
	/// </summary>
	public class SharpZipHelperEventArgs : EventArgs {

		string _message;

		public SharpZipHelperEventArgs(string s) {
			this.Message = s;
		}

		public string Message {
			get { return _message; }
			// The setter is private, so the message stays fixed once the event args are built.
			private set { this._message = value; }
		}

	}
}

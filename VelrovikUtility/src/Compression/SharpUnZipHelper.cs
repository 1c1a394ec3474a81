using System;
using System.IO;

namespace Velrovik.Utility.Compression
{
    public sealed class SharpUnZipHelper : IDisposable
    {
        private BaseSharpZipHelper baseZipHelper;
        private dynamic m_ZipInput;
        public event EventHandler<SharpZipHelperEventArgs> ZipMessage;     
       
        private void OnRaiseZipMessageEvent (string message)
        {
            // The local copy keeps a handler that unsubscribes after the null check from being
            // invoked as null.
            var eh = ZipMessage;
            if (eh != null) eh(this, new SharpZipHelperEventArgs(message));
        }

        /// <summary>
        /// Private constructor
        /// </summary>
        private SharpUnZipHelper()
        {
            this.baseZipHelper = new BaseSharpZipHelper();
        }        

        public SharpUnZipHelper(string zipfile)
            : this()
        {
            this.baseZipHelper.ZipFile = zipfile;
            if (this.doPrepare())
            {
                // IsAvailable stays false unless the zip file exists and an unzipper is returned.
                // Calling UnZipFiles without one fails inside its try and returns false.
                this.m_ZipInput = this.baseZipHelper.GetUnZipper();
                if (this.m_ZipInput != null) this.IsAvailable = true;                
            }            
        }

        private bool isDisposed = false;
        private bool isAvailable;
        
        public bool IsAvailable { get => isAvailable;
            private set => isAvailable = value;
        }
        public static bool IsSharpZipLibraryAvailable
        {
            get
            {
                return BaseSharpZipHelper.IsSharpZipLibraryAvailable;
            }
        }

        public bool UnZipFiles(string outputfolder)
        {
            string fileNameToExtract = string.Empty;
            string outFolder = string.Empty;
            bool isComplete = true;
            try
            {
                if(createFolder(outputfolder))
                {
                    dynamic theEntry = this.m_ZipInput.GetNextEntry();
                    while (theEntry != null)
                    {
                        if (!string.IsNullOrEmpty(theEntry.Name))
                        {
                            this.OnRaiseZipMessageEvent(string.Format("Extracting file <{0}> from zipfile...", theEntry.Name));
                            fileNameToExtract = Path.Combine(outputfolder, theEntry.Name);
                            outFolder = Path.GetDirectoryName(fileNameToExtract);
                            // Names such as "..\x.txt" resolve above the output folder, so such an
                            // entry is reported and skipped while extraction goes on.
                            if (!isInsideFolder(outputfolder, fileNameToExtract))
                            {
                                this.OnRaiseZipMessageEvent(string.Format("Skipping entry <{0}>: its path lies outside the output folder.", theEntry.Name));
                            }
                            else if (createFolder(outFolder))
                            {
                                // Directory entries only get their folder created.
                                if (theEntry.IsFile)
                                {

                                    using (FileStream streamWriter = File.Create(fileNameToExtract))
                                    {
                                        byte[] data = new byte[this.baseZipHelper.Buffersize];
                                        while (true)
                                        {
                                            // Reads in chunks of Buffersize until a call returns
                                            // zero or less, which ends the current entry.
                                            int size = this.m_ZipInput.Read(data, 0, data.Length);
                                            if (size > 0)
                                                streamWriter.Write(data, 0, size);
                                            else
                                                break;
                                        }
                                    }
                                    // The time is set after the using block has closed the stream,
                                    // so the writes made through that stream cannot overwrite it
                                    // afterwards.
                                    var modFileInfo = new FileInfo(fileNameToExtract);
                                    modFileInfo.LastWriteTime = theEntry.DateTime; 
                                }
                            }                            
                            else
                            {
                                // The entry's folder cannot be created, so the entry is missing
                                // and the extraction is not complete.
                                this.OnRaiseZipMessageEvent(string.Format("Skipping entry <{0}>: its folder cannot be created.", theEntry.Name));
                                isComplete = false;
                            }
                        }
                        // Reached on every branch, so skipped entries still advance the loop.
                        theEntry = this.m_ZipInput.GetNextEntry();                        
                    }                   
                    return isComplete;
                }
                return false;                
            }
            catch (Exception x)
            {
                this.OnRaiseZipMessageEvent(string.Format("Extracting exception: {0}", x.Message));
                return false;
            }
        }

        private void Finish()
        {
            if (this.m_ZipInput != null)
            {
                this.m_ZipInput.Dispose();
                this.m_ZipInput = null;
            }
        }

        /// <summary>
        /// Appending the separator stops a sibling such as C:\out2\a.txt from passing as inside
        /// C:\out, since "C:\out" alone is a prefix of it. Case is ignored in the comparison.
        /// </summary>
        private static bool isInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true when the folder already exists, and false for a null or empty path or any
        /// failure to create it.
        /// </summary>
        private static bool createFolder (string folder)
        {
            try
            {
                if(!string.IsNullOrEmpty(folder))
                {
                    if(!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    return true; 
                }
                return false; 
            }
            catch (Exception)
            {
                return false;                
            }
        }

        private bool doPrepare()
        {
            if (!string.IsNullOrEmpty(this.baseZipHelper.ZipFile)
                && File.Exists(this.baseZipHelper.ZipFile))
                return true;
            return false; 
        }        
     
        private void dispose(bool isDisposeCalledByUser)
        {
            if (!this.isDisposed)
            {
                this.Finish();
                if(isDisposeCalledByUser)
                {
                    // Release managed recources here.
                }
            }
            this.isDisposed = true;
        }
        public void Dispose()
        {
            this.dispose(true);
            GC.SuppressFinalize(this);
        }
        
    }
}

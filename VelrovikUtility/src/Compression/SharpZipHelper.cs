/*
 * Builds a zip archive on disk from single files or whole directory trees, writing through a zip
 * output stream that BaseSharpZipHelper creates and that is used only through dynamic calls. The
 * constructor deletes any existing archive at the target path, opens the output and sets its
 * level, and only then marks the helper available. AddFile and AddDirectory each write entries
 * into that one stream, and the archive is completed by FinishZip or Dispose. Failures during
 * adding are caught and reported through the ZipMessage event rather than thrown to the caller.
 */
using System;
using System.IO;

namespace Velrovik.Utility.Compression
{
    /// <summary>
    /// 使用SharpZip压缩库，进行压缩
    /// </summary>
    public sealed class SharpZipHelper : IDisposable
    {
        BaseSharpZipHelper baseZipHelper;

        /// <summary>
        /// Starts every instance as unavailable, so a failed setup in the public constructor leaves
        /// the Add methods as no-ops.
        /// </summary>
        private SharpZipHelper()
        {
            IsAvailable = false;

            baseZipHelper = new BaseSharpZipHelper();
        }

        /// <summary>
        /// Calls on this field are bound at run time, so a missing member or a null value surfaces
        /// as an exception at the call site.
        /// </summary>
        dynamic m_ZipOutput;

        //消息事件
        public event EventHandler<SharpZipHelperEventArgs> ZipMessage;

        public SharpZipHelper(string zipfile)
            : this()
        {
            baseZipHelper.ZipFile = zipfile;
            // doPrepare returns false for a null or empty path or when deleting the old file
            // throws, and in that case no output is opened.
            if (doPrepare())
            {
                m_ZipOutput = baseZipHelper.GetZipper();
                if (m_ZipOutput != null)
                {
                    m_ZipOutput.SetLevel(9);

                    IsAvailable = true;
                }
            }
        }

        /// <summary>
        /// 压缩器是否可用
        /// </summary>
        public bool IsAvailable { get; private set; }

        /// <summary>
        /// SharpZip类库是否存在
        /// </summary>
        public static bool IsSharpZipLibraryAvailable
        {
            get { return BaseSharpZipHelper.IsSharpZipLibraryAvailable; }
        }

        /// <summary>
        /// 结束压缩
        /// </summary>
        /// <returns></returns>
        public bool FinishZip()
        {
            return closeZipper();
        }

        /// <summary>
        /// Root path of the current AddDirectory call; its length is cut from subdirectory paths to
        /// form entry paths inside the archive.
        /// </summary>
        string baseDirectory = string.Empty;

        /// <summary>
        /// 将单个目录下的文件压缩为Zip文件
        /// </summary>
        /// <param name="directoryname">要压缩的目录</param>
        /// <param name="recursive">是否递归子目录</param>
        public void AddDirectory(string directoryname, bool recursive = false)
        {
            if (!IsAvailable) return;

            try
            {
                if (!string.IsNullOrEmpty(directoryname)
                    && Directory.Exists(directoryname))
                {
                    // Trailing separators are removed so that Substring(baseDirectory.Length + 1)
                    // skips exactly one separator: for "C:\data\" the base becomes "C:\data"
                    // (length 7), and "C:\data\img" yields "img".
                    baseDirectory = stripBackslash(directoryname);
                    doAddDirectory(directoryname, recursive);
                }
                else
                {
                    // For a null or empty name, Directory.Exists is also false, so both messages
                    // are raised.
                    if (string.IsNullOrEmpty(directoryname))
                        OnRaiseZipMessageEvent(string.Format("Given directory name is empty."));

                    if (!Directory.Exists(directoryname))
                        OnRaiseZipMessageEvent(string.Format("Given directory not found: {0}.", directoryname));
                }
            }
            catch (Exception e)
            {
                // Any I/O error aborts the rest of the directory walk, but entries already written
                // stay in the stream.
                OnRaiseZipMessageEvent(string.Format("SharpZipHelper exception: {0}.", e.Message));
            }
        }

        /// <summary>
        /// 将单个物理文件压缩到Zip文件
        /// </summary>
        /// <param name="filename">要压缩的物理路径</param>
        public void AddFile(string filename)
        {
            if (!IsAvailable) return;

            try
            {
                // An empty relative path places the file at the archive root under its bare file
                // name.
                doPutFileToZip(filename, "");
            }
            catch (Exception e)
            {
                OnRaiseZipMessageEvent(string.Format("SharpZipHelper exception: {0}.", e.Message));
            }
        }

        /// <summary>
        /// 触发消息事件
        /// </summary>
        /// <param name="message"></param>
        private void OnRaiseZipMessageEvent(string message)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            var handler = ZipMessage;
            if (handler != null)
            {
                handler(this, new SharpZipHelperEventArgs(message));
            }
        }

        /// <summary>
        /// 预处理环境
        /// </summary>
        /// <returns></returns>
        private bool doPrepare()
        {
            try
            {
                if (!String.IsNullOrEmpty(baseZipHelper.ZipFile))
                {
                    if (File.Exists(baseZipHelper.ZipFile))
                    {
                        // The archive is always recreated from scratch rather than appended to.
                        File.Delete(baseZipHelper.ZipFile);
                    }

                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void doAddDirectory(string directoryname, bool recursive)
        {
            if (recursive)
            {
                // Depth-first: subdirectories are written before the files of the current
                // directory, so deeper entries come first in the archive.
                foreach (var d in Directory.GetDirectories(directoryname))
                {
                    doAddDirectory(d, recursive);
                }
            }

            if (Directory.GetFiles(directoryname).Length > 0)
            {
                foreach (var f in Directory.GetFiles(directoryname))
                {
                    // Files directly in the base directory have a path no longer than the base and
                    // go to the archive root.
                    if (directoryname.Length > baseDirectory.Length)
                    {
                        doPutFileToZip(f, directoryname.Substring(baseDirectory.Length + 1));
                    }
                    else
                    {
                        doPutFileToZip(f, string.Empty);
                    }
                }
            }
            else
            {
                // An empty directory gets its own entry so it survives extraction; an empty base
                // directory adds nothing.
                if (directoryname.Length > baseDirectory.Length)
                {
                    doPutDirectoryToZip(directoryname.Substring(baseDirectory.Length + 1));
                }
            }
        }

        /// <summary>
        /// 把一个物理硬盘上的文件流添加到Zip文件中
        /// </summary>
        /// <param name="fileToAdd">要添加的文件的物理路径</param>
        /// <param name="sRelativePath">添加后，此文件在Zip包中的相对路径, 如果为空的话，则表示直接添加到Zip文件的根目录</param>
        private void doPutFileToZip(string fileToAdd, string sRelativePath)
        {
            if (string.IsNullOrEmpty(sRelativePath))
            {
                sRelativePath = string.Empty;
            }
            else
            {
                // A trailing backslash lets Path.Combine join folder and name, e.g. "img" and
                // "a.png" give "img\a.png".
                if (!sRelativePath.EndsWith("\\"))
                {
                    sRelativePath += "\\";
                }
            }

            if (!String.IsNullOrEmpty(fileToAdd) && File.Exists(fileToAdd)) //如果确实存在指定的要添加的物理文件
            {
                using (FileStream fs = File.OpenRead(fileToAdd))
                {
                    var fi = new FileInfo(fileToAdd);

                    OnRaiseZipMessageEvent(string.Format("Adding file <{0}> to zipfile...", fileToAdd));

                    var entry = BaseSharpZipHelper.GetZipperEntry(Path.Combine(sRelativePath, fi.Name));
                    // The entry keeps the file's last write time and its byte length taken from
                    // the open stream.
                    entry.DateTime = fi.LastWriteTime;
                    entry.Size = fs.Length;

                    // The entry header must be written before its data is copied into the output.
                    m_ZipOutput.PutNextEntry(entry);

                    baseZipHelper.StreamUtilsCopy(fs, m_ZipOutput);

                    OnRaiseZipMessageEvent(string.Format("Added file <{0}> to zipfile.", fileToAdd));
                }

            }
            else
            {
                if (string.IsNullOrEmpty(fileToAdd))
                    OnRaiseZipMessageEvent(string.Format("Given file name is empty."));

                // As in AddDirectory, an empty name triggers both messages because File.Exists is
                // false for it.
                if (!File.Exists(fileToAdd))
                    OnRaiseZipMessageEvent(string.Format("Given file name not found: {0}.", fileToAdd));
            }
        }

        /// <summary>
        /// 把一个目录条目添加到Zip中
        /// </summary>
        /// <param name="directoryname">要添加的目录的相对路径</param>
        private void doPutDirectoryToZip(string directoryname)
        {
            OnRaiseZipMessageEvent(string.Format("Adding directory <{0}> to zipfile...", directoryname));

            // The trailing backslash marks the entry name as a directory rather than a file.
            var entry = BaseSharpZipHelper.GetZipperEntry(directoryname + "\\");
            m_ZipOutput.PutNextEntry(entry);

            OnRaiseZipMessageEvent(string.Format("Added directory <{0}> to zipfile.", directoryname));
        }

        /// <summary>
        /// 关闭压缩流
        /// </summary>
        /// <returns></returns>
        private bool closeZipper()
        {
            var result = false;

            try
            {
                // Closing happens at most once: the field is nulled afterwards, so later calls
                // return false, as they do when no output was ever created or when closing throws.
                if (m_ZipOutput != null && !m_ZipOutput.IsFinished)
                {
                    m_ZipOutput.Flush();

                    m_ZipOutput.Close();

                    m_ZipOutput = null;

                    result = true;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// 去掉目录末尾的反斜线
        /// </summary>
        /// <param name="directoryname"></param>
        /// <returns></returns>
        static string stripBackslash(string directoryname)
        {
            // TrimEnd strips every trailing separator, so "C:\data\\" also becomes "C:\data".
            if (!string.IsNullOrEmpty(directoryname) && directoryname.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return directoryname.TrimEnd(Path.DirectorySeparatorChar);
            }
            else
                return directoryname;
        }

        private bool isDisposed = false;

        /// <summary>
        /// Repeated Dispose calls close the output only on the first call.
        /// </summary>
        private void dispose(bool isDisposeCalledByUser)
        {
            if (!isDisposed)
            {
                closeZipper();
            }
            isDisposed = true;
        }

        public void Dispose()
        {
            dispose(true);
            // No finalizer exists here, and this call tells the runtime to skip finalization for
            // the instance.
            GC.SuppressFinalize(this);
        }
    }
}

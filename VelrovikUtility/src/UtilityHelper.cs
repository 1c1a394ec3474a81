#region Usings

using Microsoft.Win32;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using Velrovik.Utility.DateTime;

#endregion

namespace Velrovik.Utility
{
    /// <summary>
    /// UtilityHelper
    /// </summary>
    public static class UtilityHelper
    {
        #region Network and Host

        /// <summary>
        /// is network available
        /// </summary>
        public static bool NetworkIsAvailable
        {
            // True only when the system reports at least one network interface as up. It does not
            // test whether any remote host can be reached.
            get
            {
                // Indicates whether any network connection is available, if no network connection is available return value false
                return NetworkInterface.GetIsNetworkAvailable();
            }
        }
        
        /// <summary>
        /// try to get the current IP adress
        /// </summary>
        /// <param name="ipAdress"></param>
        /// <returns></returns>
        public static bool GetCurrentIPAdress(out string ipAdress)
        {
            // Catch ip-adressen ---------------------------------------------
            ipAdress = string.Empty;
            // Lookup failures raised by HostIPAdress are not caught here.
            ipAdress = HostIPAdress;
            if (ipAdress.Length > 0)
            {
                return true;
            }

            // ---------------------------------------------------------------
            return false;
        }

        /// <summary>
        /// returns the current host ip adress, primaly the IPV4 adress, otherwise
        /// the PV6 adress or empty string
        /// </summary>
        public static string HostIPAdress
        {
            get
            {
                var IPV4 = string.Empty;
                var IPV6 = string.Empty;

                // return a collection of ip adresses from local host machine.（GetHostEntry function is absolute）
                IPHostEntry ipHostEntry = null;
                // Dns.GetHostEntry can throw SocketException when the machine name cannot be
                // resolved.
                ipHostEntry = Dns.GetHostEntry(Environment.MachineName);
                foreach (IPAddress ipAddress in ipHostEntry.AddressList)
                {
                    // Only the first address of each family is kept. IPv4 wins over IPv6 whenever
                    // both exist.
                    if (ipAddress.AddressFamily == AddressFamily.InterNetwork &&
                        string.IsNullOrEmpty(IPV4))
                    {
                        IPV4 = ipAddress.ToString();
                    }

                    if (ipAddress.AddressFamily == AddressFamily.InterNetworkV6 &&
                        string.IsNullOrEmpty(IPV6))
                    {
                        IPV6 = ipAddress.ToString();
                    }
                }

                // return local host ip adress
                if (!string.IsNullOrEmpty(IPV4))
                {
                    return IPV4;
                }
                else if (!string.IsNullOrEmpty(IPV6))
                {
                    return IPV6;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// returns the current host user name
        /// </summary>
        public static string NetworkUserName
        {
            get { return Environment.UserName; }
        }

        /// <summary>
        /// current domain name
        /// </summary>
        public static string UserDomainName
        {
            get { return Environment.UserDomainName; }
        }

        /// <summary>
        /// returns host machine name
        /// </summary>
        public static string MaschineName
        {
            get { return Environment.MachineName; }
        }

        /// <summary>
        /// Returns a string containing the value of the specified environment variable
        /// </summary>
        /// <param name="variable"></param>
        /// <returns></returns>
        public static string GetEnvironmentVariable(string variable)
        {
            if (!string.IsNullOrEmpty(variable))
            {
                // This can return null when the variable is not set. Only an empty or null name
                // gives an empty string.
                return Environment.GetEnvironmentVariable(variable);
            }

            return string.Empty;
        }

        /// <summary>
        /// returns the current process ID
        /// </summary>
        public static int GetProcessID
        {
            get
            {
                return System.Diagnostics.Process.GetCurrentProcess().Id;
            }
        }

        /// <summary>
        /// returns the current process name
        /// </summary>
        public static string GetProcessName
        {
            get
            {
                return System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            }
        }


        /// <summary>
        /// returns whether or not the current host system is running a 64-bit operation 
        /// system (inluding WOW64 emulation).
        /// </summary>
        public static bool Is64BitProcess
        {
            get { return Environment.Is64BitProcess; }
        }

        /// <summary>
        /// returns whether or not the current host system is running a 64-bit operation 
        /// system
        /// </summary>
        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// returns the current monitor count (multi size supports)
        /// </summary>
        public static int MonitorCount
        {
            get
            {
                return System.Windows.Forms.SystemInformation.MonitorCount;
            }
        }

        /// <summary>
        /// returns the current registred owner for this Windows installation.
        /// </summary>
        public static string RegisteredOwner
        {
            get
            {
                try
                {
                    // Any failure, such as a missing key or missing rights, leads to the catch
                    // below and returns an empty string.
                    var rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                    var rkSub = rk.OpenSubKey(@"Software\Microsoft\Windows NT\Currentversion");
                    var registeredOwner = (string)rkSub.GetValue("RegisteredOwner");

                    if (string.IsNullOrEmpty(registeredOwner))
                    {
                        registeredOwner = string.Empty;
                    }

                    return registeredOwner;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// returns the current registred organization for this Windows installation.
        /// </summary>
        public static string RegisteredOrganization
        {
            get
            {
                try
                {
                    // The Windows Registry Key Editot
                    var rk = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Default);
                    var rkSub = rk.OpenSubKey(@"Software\Microsoft\Windows NT\Currentversion");
                    var registeredOrganization = (string)rkSub.GetValue("RegisteredOrganization");

                    if (string.IsNullOrEmpty(registeredOrganization))
                    {
                        registeredOrganization = string.Empty;
                    }

                    return registeredOrganization;
                }
                catch (Exception)
                {
                    // no admin rights to read the registry if necessary
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// whether or not the running process is running as an Administrator
        /// </summary>
        /// <returns></returns>
        public static bool UserIsRunningAsAdmin()
        {
            // application currently running as the administrator or an nom standard user? 
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// gibt zurück ober der übergebbene Processname in der Prozessübersicht steht
        /// </summary>
        /// <param name="exeName"></param>
        /// <returns></returns>
        public static bool IsExeRunning(string executeName)
        {
            if (!string.IsNullOrEmpty(executeName))
            {
                // GetProcessesByName expects the name without ".exe", so "app.exe" is reduced to
                // "app" before the lookup.
                executeName = System.IO.Path.GetFileNameWithoutExtension(executeName);

                var process = System.Diagnostics.Process.GetProcessesByName(executeName);

                if (process.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region IO operations

        /// <summary>
        /// returns the boolean value if the path is a directory or a file path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool IsPathIsDirectory(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                // A path that exists neither as a directory nor as a file makes File.GetAttributes
                // throw, for example FileNotFoundException. Callers therefore get an exception
                // rather than false for paths that do not exist.
                if (Directory.Exists(path))
                    return true;

                // get the file attributes for file or directory
                var fileAttributes = File.GetAttributes(path);

                if ((fileAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Creates a new path by combining two path, there is a priority for path1
        /// </summary>
        public static string GetCombinedPath(string path1, string path2)
        {
            if (path1 != null && path2 != null)
            {
                // try to cut the file name if is a file
                if (!IsPathIsDirectory(path1))
                {
                    path1 = (new FileInfo(path1).DirectoryName);
                }

                string combined = System.IO.Path.Combine(path1, path2);
                // Uri requires an absolute combined path. LocalPath also resolves "." and ".."
                // segments, so "C:\a\..\b" becomes "C:\b".
                return new Uri(combined).LocalPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates a relative path from one file or folder to another.
        /// </summary>
        /// <param name="fromDirectoryPath">Contains the directory that defines the start of the relative path.</param>
        /// <param name="toPath">Contains the path that defines the endpoint of the relative path.</param>
        /// <returns>The relative path from the start directory to the end path.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static string GetRelativePath(string fromDirectoryPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromDirectoryPath)) throw new ArgumentNullException("fromDirectoryPath");
            if (string.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            // the slash is needed for correct path finding
            if (!fromDirectoryPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fromDirectoryPath += Path.DirectorySeparatorChar;
            }

            // create Uri objects
            var fromUri = new Uri(fromDirectoryPath);
            // Both paths must be absolute, or the Uri constructor throws UriFormatException.
            var toUri = new Uri(toPath);

            // somehow not relatv able
            if (fromUri.Scheme != toUri.Scheme)
            {
                return string.Empty;
            }

            // Example: from "C:\a\" to "C:\a\b\c.txt" the relative URI is "b/c.txt".
            var relativeUri = fromUri.MakeRelativeUri(toUri);
            // The relative URI is escaped, so a space is held as %20. Unescaping gives back the
            // real file name characters.
            var relativePath = Uri.UnescapeDataString(relativeUri.OriginalString);

            // File URIs use forward slashes, so they are turned back into the Windows separator,
            // for example "b\c.txt".
            if (toUri.Scheme.ToUpperInvariant() == "FILE")
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// returns an unique path and file name base on an exited file (exp: test.exe and test-1.exe)
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetSafeFilenameByBase(string file)
        {
            // If the file does not exist, the input is returned unchanged.
            string safeFilename = file;

            if (!string.IsNullOrEmpty(file)
            && File.Exists(file))
            {
                string extension = Path.GetExtension(file);
                string name = Path.GetFileNameWithoutExtension(file);
                string path = Path.GetDirectoryName(file);

                if (Directory.Exists(path))
                {
                    int counter = 1;
                    do
                    {
                        // The format puts the counter before the extension, so "test.exe" becomes
                        // "test-1.exe", then "test-2.exe" and so on. The first name not present on
                        // disk is returned.
                        safeFilename = Path.Combine(path, string.Format("{0}-{2}{1}", name, extension, counter));
                        counter++;
                    } while (File.Exists(safeFilename));
                }
            }

            return safeFilename;
        }

        /// <summary>
        /// is an unique directory name for a given path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetSafeDirectorynameByBase(string path)
        {
            string safeDirname = path;

            if (!string.IsNullOrEmpty(path) 
                && Directory.Exists(path))
            {
                string name = string.Empty;

                // The parent part keeps its trailing separator, and name is the last folder, so
                // "C:\a\b" gives "C:\a\" and "b".
                var pathOnly = UtilityHelper.RemoveLastPathInfo(path, out name);
                
                int counter = 1;

                do
                {
                    // The first free name in "b-1", "b-2" and so on is used. The folder is not
                    // created here.
                    safeDirname = Path.Combine(pathOnly, string.Format("{0}-{1}", name, counter));
                    counter++;
                } while (Directory.Exists(safeDirname));
            }

            return safeDirname;
        }

        /// <summary>
        /// deletes the file path directory separator on exists
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string DeleteEndingDirectorySeparator(string path)
        {
            if (!string.IsNullOrEmpty(path) &&
                path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                // TrimEnd removes every trailing separator, so "C:\a\\" becomes "C:\a". A root
                // such as "C:\" becomes "C:".
                return path.TrimEnd(Path.DirectorySeparatorChar);
            }

            return path;
        }

        /// <summary>
        /// returns a path without the last info (directory or file, it is file only)
        /// ausgehend vom angegebenen Pfad, wird der letzte Pfadinformation (Dateiname oder Verzeichnis)
        /// entfernt. Wenn nur ein File im Pfad war, dann wird ein leerer String zurückgegeben
        /// </summary>
        /// <param name="pathOfFile"></param>
        /// <returns></returns>
        public static string RemoveLastPathInfo(string path, out string lastPathPart)
        {
            string extractPath = string.Empty;
            lastPathPart = string.Empty;

            // cut off ending Path separator (we need no ending separator for parsing the string path
            path = DeleteEndingDirectorySeparator(path);

            // This works only for directories that exist. A file path, or a path not on disk,
            // returns an empty string and leaves lastPathPart empty.
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                // The path is split only on '\', so a path written with '/' stays in one piece.
                string[] splittedPath = path.Split(Path.DirectorySeparatorChar);

                lastPathPart = splittedPath[splittedPath.Count() - 1];

                for (int i = 0; i < splittedPath.Count() - 1; i++)
                {
                    // Every kept segment is followed by a separator, so the result always ends
                    // with one, for example "C:\a\".
                    extractPath += (splittedPath[i] + Path.DirectorySeparatorChar);
                }
            }

            return extractPath;
        }

        /// <summary>
        /// returns a path without the last info (directory or file)
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string RemoveLastPathInfo(string path)
        {
            string lastPathPart = string.Empty;
            return RemoveLastPathInfo(path, out lastPathPart);
        }

        /// <summary>
        /// Is creating a new path or it is creating a new directory
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool CreatePath(string path)
        {
            bool isCreated = false;
            try
            {
                // The method also returns true when the directory already exists or the path is
                // empty.
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                isCreated = true;
            }
            catch (IOException)
            {
                isCreated = false;
            }

            return isCreated;
        }

        /// <summary>
        /// returns true if the defined file is locked
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool IsFileLocked(string file)
        {
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
            {
                FileStream stream = null;

                try
                {
                    // FileShare.None asks for sole access. Any other open handle, including a
                    // read-only one, makes the open fail, and the file then counts as locked. Read
                    // access is enough for that, so a read-only file can be checked too. The
                    // handle is closed again at once.
                    using (stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.None))
                    { }
                }
                catch (IOException)
                {
                    //the file is unavailable because it is:
                    //still being written to
                    //or being processed by another thread
                    //or does not exist (has already been processed)
                    return true;
                }

                //file is not locked
                return false;
            }
            else
            {
                //the file is not there
                return false;
            }
        }

        /// <summary>
        /// normalize a file name to a save one (not special chars)
        /// use an empty string as a alternativ
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string FilenameWithoutInvalidFileNameChars(string name)
        {
            return FilenameWithoutInvalidFileNameChars(name, string.Empty);
        }

        /// <summary>
        /// normalize a file name to a save one (not special chars)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string FilenameWithoutInvalidFileNameChars(string name, string alternativ)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            // An empty replacement falls back to a single space.
            if (string.IsNullOrEmpty(alternativ))
                alternativ = " ";

            char[] arrInvalidChar = Path.GetInvalidFileNameChars();

            var stringBuilder = new StringBuilder();

            foreach (char c in name)
                stringBuilder.Append(arrInvalidChar.Contains(c)
                                         ? Convert.ToChar(alternativ)
                                         : c);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// normalize a file path to a save one (not special chars)
        /// use an empty string as a alternativ
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string PathWithoutInvalidPathChars(string name)
        {
            return PathWithoutInvalidPathChars(name, string.Empty);
        }

        /// <summary>
        /// normalize a file path to a save one (not special chars)
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string PathWithoutInvalidPathChars(string name, string alternativ)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            if (string.IsNullOrEmpty(alternativ))
                alternativ = " ";

            // Path.GetInvalidPathChars is a smaller set than the file name set. Characters such as
            // ':', '*' and '?' pass through here.
            char[] arrInvalidChar = Path.GetInvalidPathChars();

            var stringBuilder = new StringBuilder();

            foreach (char c in name)
                stringBuilder.Append(arrInvalidChar.Contains(c)
                                         ? Convert.ToChar(alternativ)
                                         : c);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// returns a fileinfo array from current directory
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public static FileInfo[] GetFileInfos(string directoryName)
        {
            if (Directory.Exists(directoryName))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
                return directoryInfo.GetFiles();
            }

            return new FileInfo[0];
        }

        /// <summary>
        /// returns a fileinfor array from current directory with a defined file exstention
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="fileExtention"></param>
        /// <returns></returns>
        public static FileInfo[] GetFileInfos(string directoryName, string fileExtention)
        {
            // An extension is given without the dot: "txt" becomes "*.txt". With a three-letter
            // extension, Windows pattern matching also returns longer extensions such as ".txtx".
            string searchPattern = string.Format("*.{0}", fileExtention);

            if (Directory.Exists(directoryName))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(directoryName);
                return directoryInfo.GetFiles(searchPattern);
            }

            return new FileInfo[0];
        }

        /// <summary>
        /// delete all files bevor a defined number of days
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filepattern"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        public static string[] DeleteOutOfDateFiles(string path, string filepattern, int days)
        {
            string[] files = null;
            try
            {
                // The method returns null, not an empty array, when the arguments fail these
                // checks or when one of the caught exceptions occurs.
                if (days > 0
                    && !string.IsNullOrEmpty(path)
                    && Directory.Exists(path)
                    && !string.IsNullOrEmpty(filepattern))
                {
                    // build the limit date
                    var dt = System.DateTime.Now - new TimeSpan(days, 0, 0, 0, 0);
                    // delete all files befor the limit date
                    var filesToDelete = Directory.GetFiles(path, filepattern, SearchOption.TopDirectoryOnly)
                        .Where(f => new FileInfo(f).LastWriteTime < dt)
                        .ToList();

                    // Files are deleted one after another. If a deletion throws, the files already
                    // deleted stay deleted and the method returns null.
                    filesToDelete.ForEach(f => File.Delete(f));
                    // return the result for debuggin
                    files = filesToDelete.ToArray();
                }
            }
            catch (ArgumentException)
            { }
            catch (IOException)
            { }
            catch (NotSupportedException)
            { }
            catch (UnauthorizedAccessException)
            { }
            catch (SecurityException)
            { }

            return files;
        }
        #endregion

        #region DateTimeOperations

        /// <summary>
        /// returns the easter day for a given year
        /// </summary>
        /// <param name="Year"></param>
        /// <returns></returns>
        public static System.DateTime EasterSundayDate(int Year)
        {
            // Starts in March. Worked example for 2024: G=11, C=21, H=3, I=1, Z=2517, SZ=19,
            // post=25, PZ=32-(2542%7)=31, so the result is 31 March 2024.
            int EasterMonth = 3; //Easter Sunday!

            int G = Year % 19 + 1;
            int C = Year / 100 + 1; //Century
            int H = (((3 * C) / 4) - 12);
            int I = ((((8 * C) + 5) / 25) - 5);

            int Z = ((5 * Year) / 4) - H - 10;
            int SZ = (((11 * G) + 20 + I - H) % 30);

            // SZ is raised once, when it is 24, or 25 with G > 11.
            if ((SZ == 24) || ((SZ == 25) && (G > 11)))
                SZ += 1;

            int post = 44 - SZ;

            if (post < 21)
                post = post + 30;

            int PZ = post + 7 - (((Z + post)) % 7);

            // A day beyond 31 carries over into April. For example, PZ=35 becomes 4 April.
            if (PZ > 31)
            {
                PZ = PZ - 31;
                EasterMonth = 4;//April
            }

            // Year must be within 1..9999, or the DateTime constructor throws
            // ArgumentOutOfRangeException.
            System.DateTime date = new System.DateTime(Year, EasterMonth, PZ);

            return date;
        }

        /// <summary>
        /// returns the easter day for a given date base on the year
        /// </summary>
        /// <param name="Year"></param>
        /// <returns></returns>
        public static System.DateTime EasterSundayDate(System.DateTime date)
        {
            return EasterSundayDate(date.Year);
        }

        /// <summary>
        /// returns number of the quarter for a given date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static int GetQuarterName(System.DateTime date)
        {
            //1+2+3 -> 1; 4+5+6 -> 2; 7+8+9 -> 3; usw
            return Convert.ToInt32(System.Math.Ceiling((double)date.Month / 3)) ;
        }

        /// <summary>
        /// returns the starting date for a given date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static System.DateTime GetQuarterStartingDate(System.DateTime date)
        {
            // The quarter start month is 3*q-2. Quarter 2 gives April, the 1st.
            return new System.DateTime(date.Year, (3 * GetQuarterName(date)) - 2, 1);
        }

        /// <summary>
        /// returns last quarter starting date for a given date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static System.DateTime GetLastQuarterStartingDate(System.DateTime date)
        {
            // The method steps to the day before the current quarter starts, then takes that day's
            // quarter start. For 15 Jan 2024 this is 31 Dec 2023, which gives 1 Oct 2023 and
            // crosses the year boundary.
            var tempDate = GetQuarterStartingDate(date);
            var tempDate2 = tempDate.AddDays(-1);
            return GetQuarterStartingDate(tempDate2);
        }

        /// <summary>
        /// returns the end date for a given date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static System.DateTime GetQuarterEndingDate(System.DateTime date)
        {
            // The quarter end month is 3*q. Quarter 2 gives June and DaysInMonth gives 30, so the
            // result is 30 June at midnight, not the end of that day.
            int quarterNr = 3 * GetQuarterName(date);
            return new System.DateTime(date.Year, quarterNr, System.DateTime.DaysInMonth(date.Year, quarterNr));
        }

        /// <summary>
        /// returns a dat timespan for two dates. The first (the lower date) declines the way 
        /// i.e. 01.01.2014 - 01.01.2063 -> 49.0.0.0.0.0, 
        /// 30.6.2009 - 30.6.2063 -> 53.0.0.0.0.0, 
        /// 5.6.2009 - 30.6.2063 -> 53.0.25.0.0.0, 
        /// 1.10.2007 - 31.01.2065 -> 57.3.30.0.0.0, 
        /// 1.10.2007 - 30.6.2065 -> 57.9.0.0.0.0, 
        /// 5.10.2007 - 1.7.2065 -> 57.8.26.0.0.0, 
        /// 1.1.2007 - 30.6.2065 -> 58.6.0.0.0.0
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static DateTimeSpan CompareDates(System.DateTime date1, System.DateTime date2)
        {
            // The arguments are swapped so that date1 is always the earlier date. The result is
            // therefore the same in either order.
            if (date2 < date1)
            {
                var sub = date1;
                date1 = date2;
                date2 = sub;
            }

            // Whole years are counted first, then whole months, then whole days. Each phase adds
            // its total once to the date reached by the phase before it.
            System.DateTime current = date1;
            int years = 0;
            int months = 0;
            int days = 0;

            DateTimeSpan.Phase phase = DateTimeSpan.Phase.Years;
            DateTimeSpan span = new DateTimeSpan();

            while (phase != DateTimeSpan.Phase.Done)
            {
                switch (phase)
                {
                    case DateTimeSpan.Phase.Years:
                        // Every try adds years+1 to the same starting date rather than adding one
                        // year at a time. A month end that gets clamped, such as 29 February,
                        // therefore does not drift from step to step.
                        if (current.AddYears(years + 1) > date2)
                        {
                            phase = DateTimeSpan.Phase.Months;
                            current = current.AddYears(years);
                        }
                        else
                        {
                            ++years;
                        }
                        break;
                    case DateTimeSpan.Phase.Months:
                        // AddMonths clamps to the last day of the target month. From 31 Jan 2020
                        // to 1 Mar 2020, one month lands on 29 Feb, two months would pass the end
                        // date, and one day then reaches 1 Mar. The result is 0 years, 1 month, 1
                        // day.
                        if (current.AddMonths(months + 1) > date2)
                        {
                            phase = DateTimeSpan.Phase.Days;
                            current = current.AddMonths(months);
                        }
                        else
                        {
                            ++months;
                        }
                        break;
                    case DateTimeSpan.Phase.Days:
                        if (current.AddDays(days + 1) > date2)
                        {
                            current = current.AddDays(days);
                            // What is left is under one day, so only hours, minutes, seconds and
                            // milliseconds are taken from it.
                            var timespan = date2 - current;
                            span = new DateTimeSpan(years, months, days, timespan.Hours, timespan.Minutes, timespan.Seconds, timespan.Milliseconds);
                            phase = DateTimeSpan.Phase.Done;
                        }
                        else
                        {
                            ++days;
                        }
                        break;
                }
            }
            return span;
        }

        #endregion

        #region binary and b64

        /// <summary>
        /// get base64 from file string
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetBase64FromFile(string filename)
        {
            string base64String = string.Empty;

            if (!string.IsNullOrEmpty(filename)
            && File.Exists(filename))
            {
                byte[] bytes;
                // The whole file is read into memory at once, so the file size is limited by what
                // fits in a single byte array.
                using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, bytes.Length);
                }
                // InsertLineBreaks wraps the output every 76 characters. Convert.FromBase64String
                // accepts these line breaks when decoding.
                base64String = Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
            }

            return base64String;
        }

        /// <summary>
        /// creates a new file, or overwrite the current one while adding file data 
        /// saved in a b64 string
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool GetFileFromBase64String(string base64string, string filename)
        {
            bool overwriteDone = false;
            try
            {
                if (!string.IsNullOrEmpty(base64string) && !string.IsNullOrEmpty(filename))
                {
                    // The string is decoded before the existing file is deleted, so a string that
                    // is not Base64 leaves the old file as it was.
                    byte[] bytes = Convert.FromBase64String(base64string);

                    if (File.Exists(filename)) File.Delete(filename);

                    // CreateNew throws if the file exists again by the time it is opened.
                    using (Stream stream = new FileStream(filename, FileMode.CreateNew))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }

                    overwriteDone = true;
                }
            }
            catch (Exception ae)
            {
                // Every failure is rethrown as a plain Exception that carries only the message
                // text.
                throw new Exception(string.Format("UtilityHelper.GetFileFromBase64String exception: {0}", ae.Message));
            }

            return overwriteDone;
        }

        /// <summary>
        /// creates a new file, or overwrite the current one while adding file data 
        /// saved in a byte array
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool GetFileFromBytes(byte[] bytes, string filename)
        {
            bool overwriteDone = false;
            try
            {
                if (bytes != null && !string.IsNullOrEmpty(filename))
                {
                    // An empty byte array still produces an empty file.
                    if (File.Exists(filename)) File.Delete(filename);

                    using (Stream stream = new FileStream(filename, FileMode.CreateNew))
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }

                    overwriteDone = true;
                }
            }
            catch (Exception ae)
            {
                throw new Exception(string.Format("UtilityHelper.GetFileFromBytes exception: {0}", ae.Message));
            }

            return overwriteDone;
        }
        #region Base64

        /// <summary>
        /// get base64 string from byte
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string GetBase64FromBytes(byte[] bytes)
        {
            string b64 = string.Empty;

            if (bytes != null)
            {
                try
                {
                    b64 = System.Convert.ToBase64String(bytes, Base64FormattingOptions.InsertLineBreaks);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return b64;
        }

        /// <summary>
        /// returns the bytes for a base64 string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] GetBytesFromBase64(string base64string)
        {
            try
            {
                if (!string.IsNullOrEmpty(base64string))
                {
                    byte[] bytes = Convert.FromBase64String(base64string);

                    return bytes;
                }
                else
                {
                    // An empty string is an error here, unlike the other Base64 helpers, which
                    // return an empty result.
                    throw new ArgumentException(string.Format("UtilityHelper.GetBytesFromBase64 exception: {0}", "argument is empty"));
                }
            }
            catch (Exception ae)
            {
                // The wrapped exception keeps the original as its inner exception.
                throw new Exception(string.Format("UtilityHelper.GetBytesFromBase64 exception: {0}", ae.Message), ae);
            }
        }

        /// <summary>
        /// get the base64 from the string value
        /// </summary>
        /// <param name="stringValue"></param>
        /// <returns></returns>
        public static string GetBase64FromString(string stringValue)
        {
            string converted = string.Empty;
            if (!string.IsNullOrEmpty(stringValue))
            {
                try
                {
                    // UTF-8 is used in both directions, so GetStringFromBase64 can read back what
                    // this method writes.
                    byte[] pathBytes = Encoding.UTF8.GetBytes(stringValue);
                    converted = System.Convert.ToBase64String(pathBytes, Base64FormattingOptions.InsertLineBreaks);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return converted;
        }

        /// <summary>
        /// gets back a string from a b64 string
        /// </summary>
        /// <param name="b64string"></param>
        /// <returns></returns>
        public static string GetStringFromBase64(string base64string)
        {
            string revertedString = string.Empty;

            if (!string.IsNullOrEmpty(base64string))
            {
                try
                {
                    byte[] encodedDataAsBytes = Convert.FromBase64String(base64string);
                    revertedString = Encoding.UTF8.GetString(encodedDataAsBytes);
                }
                catch (Exception ae)
                {
                    throw new Exception(string.Format("UtilityHelper.GetStringFromBase64 exception: {0}", ae.Message));
                }
            }

            return revertedString;
        }

        /// <summary>
        /// base64 from Image
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        public static string GetBase64fromBitmap(Bitmap bitmap)
        {
            string base64string = string.Empty;

            if (bitmap != null)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The bitmap is always stored as PNG, whatever format it was loaded from.
                    bitmap.Save(ms, ImageFormat.Png);
                    base64string = Convert.ToBase64String(ms.ToArray(), Base64FormattingOptions.InsertLineBreaks);
                    ms.Close();
                }
            }

            return base64string;
        }

        /// <summary>
        /// returns an image for a base64 string
        /// </summary>
        /// <param name="base64string"></param>
        /// <returns></returns>
        public static Bitmap GetBitmapFromBase64(string base64string)
        {
            Bitmap image = null;

            if (!string.IsNullOrEmpty(base64string))
            {
                byte[] encodedDataAsBytes = Convert.FromBase64String(base64string);

                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(encodedDataAsBytes, 0, encodedDataAsBytes.Length);
                    ms.Position = 0;

                    using (var img = Image.FromStream(ms))
                    {
                        // The image is copied into a new Bitmap because GDI+ needs the source
                        // stream to stay open for the lifetime of an image read from it. The copy
                        // stays usable after the stream is disposed.
                        image = new Bitmap(img);
                    }

                    ms.Close();
                }
            }

            return image;
        }

        /// <summary>
        /// Validation a base64 string similar the legacy Visual Basic ISBase64 function
        /// </summary>
        /// <param name="base64String"></param>
        /// <returns></returns>
        public static bool IsBase64String(string base64String)
        {
            if (base64String == null) return false;

            // remove white spaces, such as the line breaks of Base64FormattingOptions.InsertLineBreaks
            base64String = StringWithoutWhitespaces(base64String);

            // The length must be a multiple of 4. The padding allowed at the end is '=' characters
            // only, for example "QUJD" or "QUI=".
            return (base64String.Length % 4 == 0)
            && Regex.IsMatch(base64String, @"^[a-zA-Z0-9\+/]*={0,2}$", RegexOptions.None);
        }

        #region String Extentions

        /// <summary>
        /// removes all white spaces from a string
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string StringWithoutWhitespaces(string s)
        {
            // A null argument makes Regex.Replace throw ArgumentNullException.
            return Regex.Replace(s, @"\s", "");
        }

        /// <summary>
        /// removes all white spaces from a string
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string WithoutWhitespaces(this string text)
        {
            return StringWithoutWhitespaces(text);
        }

        /// <summary>
        /// replaces all umlaute by its two charakters
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string StringWithoutUmlaute(string name)
        {
            // Each replacement is independent, so the order does not matter. The capital letters
            // become two characters with only the first in upper case, for example "Ö" becomes
            // "Oe".
            name = Regex.Replace(name, "ö", "oe");
            name = Regex.Replace(name, "Ö", "Oe");

            name = Regex.Replace(name, "ä", "ae");
            name = Regex.Replace(name, "Ä", "Ae");

            name = Regex.Replace(name, "ü", "ue");
            name = Regex.Replace(name, "Ü", "Ue");

            name = Regex.Replace(name, "ß", "ss");

            return name;
        }

        /// <summary>
        /// replaces all umlaute by its two charakters
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string WithoutUmlaute(this string text)
        {
            return StringWithoutUmlaute(text);
        }
        #endregion
        #endregion
        #endregion

        #region Helper

        /// <summary>
        /// https://msdn.microsoft.com/de-de/library/system.net.webutility.htmlencode(v=vs.110).aspx
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string HTMLEncode(string value)
        {
            return WebUtility.HtmlEncode(value);
        }

        /// <summary>
        /// https://msdn.microsoft.com/de-de/library/system.net.webutility.htmldecode(v=vs.110).aspx
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string HTMLDecode(string value)
        {
            return WebUtility.HtmlDecode(value);
        }

        /// <summary>
        /// Returns a random int number
        /// </summary>
        public static int GetRandomNumber
        {
            get
            {
                using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
                {
                    // One random byte is drawn, so the value is always within 0..255.
                    byte[] tmpRandomArray = new byte[1];
                    rng.GetBytes(tmpRandomArray);
                    return tmpRandomArray[0];
                }
            }
        }

        #endregion
    }
}

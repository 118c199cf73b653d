using System;
using System.IO;
using System.Text.RegularExpressions;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Provides File utility functions that
    /// are not readily availble in .NET
    /// </summary>
    public class Files
    {
        #region Public Methods

        /// <summary>
        /// Gets the current  folder.
        /// </summary>
        /// <value>The current folder.</value>
        public static string CurrentFolder
        {
            get
            {
                // The result always ends with a directory separator so callers can append a file
                // name directly. When the process is not user-interactive and a bin subfolder
                // exists, that subfolder is returned instead.
                string AssemblyFolder = AppDomain.CurrentDomain.BaseDirectory;

                //if there was no ending Directory characters add on
                if (!AssemblyFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    AssemblyFolder += Path.DirectorySeparatorChar.ToString();


                //If we are running from within visual studio
                //we need to set the folder on bin
                if (!Environment.UserInteractive)
                    if (Directory.Exists(AssemblyFolder + "bin"))
                        AssemblyFolder += @"bin" + Path.DirectorySeparatorChar.ToString();



                return AssemblyFolder;
            }
        }

        /// <summary>
        /// Gets the temp folder.
        /// </summary>
        /// <value>The temp folder.</value>
        public static string TempFolder
        {
            get
            {
                    // Keeps the same rule as CurrentFolder: the result always ends with a
                    // separator.
                    string Folder = System.IO.Path.GetTempPath();

                    //if there was no ending Directory characters add on
                    if (!Folder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        Folder += Path.DirectorySeparatorChar.ToString();

                    return Folder;
            }
        }

        /// <summary>
        /// Takes a stream and creates a file at the specified location with the
        /// given file name
        /// </summary>
        /// <param name="Path">The path the file to be created at with the end backslash</param>
        /// <param name="FileName">The filename of the file to create (with extension)</param>
        /// <param name="Stream">The stream that will be used to create the new file</param>
        /// <returns>The entire path of the file created</returns>
        public static string CreateFileFromStream(string Path = "", string FileName = "", Stream Stream = null)
        {
            string ReturnFile = "";
            // Any failure is rethrown as ApplicationException carrying the original message.
            try
            {
                // An empty Path falls back to the temp folder. A missing folder is created.
                if (Path == string.Empty)
                    Path = TempFolder;

                if (!Directory.Exists(Path))
                    Directory.CreateDirectory(Path);


                if (!Path.EndsWith(@"\"))
                    Path += @"\";

                // With no FileName, GetTempFileName creates an empty .tmp file and the returned
                // name swaps .tmp for .txt, so the Path argument is not used. Otherwise illegal
                // characters are stripped from FileName before it is joined to Path.
                if (FileName == "")
                    ReturnFile = System.IO.Path.GetTempFileName().Replace(".tmp", ".txt");
                else
                    ReturnFile = Path + RemoveIllegalCharactersFromFileName(FileName);


                // FileMode.Create overwrites an existing file of the same name.
                FileStream fstr = new FileStream(ReturnFile, FileMode.Create);
                // read the input stream in blocksize chunks being transferred to fileoutput stream
                byte[] buffer = new byte[8192];
                while (true)
                {
                    // Copies in 8192-byte blocks until Read returns 0 at the end of the stream.
                    int bytesRead = Stream.Read(buffer, 0, buffer.Length);

                    if (bytesRead == 0)
                    {
                        // End of stream; flush remaining data
                        break;
                    }

                    fstr.Write(buffer, 0, bytesRead);
                }

                // The caller's stream is closed here as well, so it cannot be read again
                // afterwards.
                Stream.Close();
                fstr.Close();

            }
            catch (Exception ex)
            { throw new ApplicationException(ex.Message, ex.InnerException); }

            return ReturnFile;
        }

        /// <summary>
        /// Opens the specified file (will start the program with the same file associations as Windows Explorer uses)
        /// </summary>
        /// <param name="Filename"></param>
        public static void OpenFile(string Filename)
        {
            System.Diagnostics.Process.Start(Filename);
        }

        /// <summary>
        /// Removes the illegal charaters from file names (so as to prevent exceptions from being thrown when saving)
        /// </summary>
        /// <param name="FileName">The filename with illegal chracters</param>
        /// <returns>A filename with any illegal chracters removed</returns>
        public static string RemoveIllegalCharactersFromFileName(string FileName)
        {
            // Builds one character class from every invalid file-name and path character, escaped
            // for the regex. Matches are removed, not replaced, e.g. "a:b?.txt" becomes "ab.txt".
            // Backslashes are removed too, so "x\y.txt" becomes "xy.txt".
            string regexSearch = string.Format("{0}{1}", new string(Path.GetInvalidFileNameChars()), new string(Path.GetInvalidPathChars()));
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(FileName, "");
        }

        #endregion Public Methods

        #region Private Methods

        private void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[32768];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    return;
                output.Write(buffer, 0, read);
            }
        }
        #endregion Private Methods
    }
}

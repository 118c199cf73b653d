/*
 * Collects a snapshot of machine details once per process and serves it through static getters.
 * The private constructor runs lazily on the first getter call. It queries WMI for OS, processor
 * and memory data, then starts dotnet.exe from the application folder with "netinfo /extended",
 * waits for it to exit, and parses the netinfo.xml it leaves there into framework, folder,
 * language and update collections. GetExtendedInfo combines these cached values with user, machine
 * and drive data into one multi-line text, which is also built only once. Failed sections fall
 * back to "Unknown" or null, and the collections keep whatever was parsed before a failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml;

namespace BRIVOVEX.Core.Utility.SystemInfo
{
    public sealed class SystemInfoCache
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the constructor at most once, on
        /// the first call to any static getter. That first call blocks through the WMI queries and
        /// the wait for the external process.
        /// </summary>
        private static readonly Lazy<SystemInfoCache> _instance = new Lazy<SystemInfoCache>(() => new SystemInfoCache());

        /// <summary>
        /// These are filled once in the constructor and never reassigned afterwards. The string
        /// fields hold "Unknown" when their query failed, except _processorInfo, which holds null.
        /// </summary>
        private string _edition;
        private string _processorName;
        private string _processorInfo;
        private string _RAM;
        private string _systemType;
        /// <summary>
        /// The list and dictionaries are created before the process starts, so the getters return
        /// empty collections rather than null when parsing fails. The getters hand out these same
        /// instances, so a caller that changes them changes the cache.
        /// </summary>
        private List<string> _frameworks;
        private Dictionary<string, List<string>> _folders;
        private Dictionary<string, List<string>> _languages;
        private Dictionary<string, List<string>> _updates;

        public static string GetEdition()
        {
            return _instance.Value._edition;
        }

        public static string GetProcessorName()
        {
            return _instance.Value._processorName;
        }

        public static string GetProcessorInfo()
        {
            return _instance.Value._processorInfo;
        }

        public static string GetRAM()
        {
            return _instance.Value._RAM;
        }

        public static string GetSystemType()
        {
            return _instance.Value._systemType;
        }

        public static List<string> GetFrameworks()
        {
            return _instance.Value._frameworks;
        }

        public static Dictionary<string, List<string>> GetFolders()
        {
            return _instance.Value._folders;
        }

        public static Dictionary<string, List<string>> GetLanguages()
        {
            return _instance.Value._languages;
        }

        public static Dictionary<string, List<string>> GetUpdates()
        {
            return _instance.Value._updates;
        }

        /// <summary>
        /// Stays null until the first GetExtendedInfo call. After that the text, including drive
        /// free space, stays fixed for the rest of the process.
        /// </summary>
        private string _extendedInfo = null;
        public static string GetExtendedInfo()
        {
            if (_instance.Value._extendedInfo == null)
            {
                List<string> result = new List<string>();

                result.Add("UserName: " + Environment.UserName);
                result.Add("Computer Name: " + Environment.MachineName);
                result.Add("Edition: " + GetEdition());
                result.Add("Processor: " + GetProcessorName());
                // If the processor query failed, _processorInfo is null and this line holds only
                // the four spaces.
                result.Add("    " + GetProcessorInfo());
                result.Add("Installed RAM: " + GetRAM());
                result.Add("System Type: " + GetSystemType());
                result.Add("Memory Page Size: " + Environment.SystemPageSize + " Bytes");
                // Empty strings become blank lines once the list is joined with
                // Environment.NewLine.
                result.Add("");

                foreach (var drive in DriveInfo.GetDrives())
                {
                    // Drives that are not ready are skipped because reading their size properties
                    // would throw.
                    if (drive.IsReady)
                    {
                        // A name of "C:\" becomes "C". Sizes use truncating long division, so
                        // 500,107,862,016 bytes gives 465 GB.
                        result.Add(drive.Name.Replace("\\", "").Replace(":", "") + " Drive: " + (drive.TotalFreeSpace / 1024 / 1024 / 1024) + " GB free of " + (drive.TotalSize / 1024 / 1024 / 1024) + " GB");
                    }
                }

                result.Add("");
                result.Add("Installed .NET Frameworks");
                foreach (var framework in GetFrameworks())
                {
                    result.Add("   " + framework);
                }

                result.Add("Folders");
                // Each key is indented three spaces and each of its entries seven. The two
                // sections below use the same layout.
                foreach (var folder in GetFolders())
                {
                    result.Add("   " + folder.Key);
                    foreach (var subdir in folder.Value)
                    {
                        result.Add("       " + subdir);
                    }
                }

                result.Add("Languages");
                foreach (var line in GetLanguages())
                {
                    result.Add("   " + line.Key);
                    foreach (var subdir in line.Value)
                    {
                        result.Add("       " + subdir);
                    }
                }

                result.Add("Updates");
                foreach (var update in GetUpdates())
                {
                    result.Add("   " + update.Key);
                    foreach (var subdir in update.Value)
                    {
                        result.Add("       " + subdir);
                    }
                }

                _instance.Value._extendedInfo = string.Join(Environment.NewLine, result);
            }

            return _instance.Value._extendedInfo;
        }

        private SystemInfoCache()
        {
            // The parse below reads netinfo.xml from the application folder, which this executable
            // is started from and runs in.
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dotnet.exe");
            startInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.Arguments = "netinfo /extended";


            // Only the first row of each query is used, and FirstOrDefault gives null when there
            // is none. Indexing that null inside the try blocks below yields the fallback value.
            // The searches themselves run outside any try, so a WMI failure here leaves the
            // constructor and reaches the getter that triggered it.
            var win32OperatingSystems = new ManagementObjectSearcher("SELECT Caption, ServicePackMajorVersion, ServicePackMinorVersion, OSArchitecture FROM Win32_OperatingSystem");
            ManagementObject win32OperatingSystem = win32OperatingSystems.Get().Cast<ManagementObject>().FirstOrDefault();

            var win32Processors = new ManagementObjectSearcher("SELECT Name, NumberOfCores, MaxClockSpeed, NumberOfLogicalProcessors, Architecture FROM Win32_Processor");
            ManagementObject win32Processor = win32Processors.Get().Cast<ManagementObject>().FirstOrDefault();

            var win32ComputerSystems = new ManagementObjectSearcher("SELECT TotalPhysicalMemory FROM Win32_ComputerSystem");
            ManagementObject win32ComputerSystem = win32ComputerSystems.Get().Cast<ManagementObject>().FirstOrDefault();


            #region Edition
            try
            {
                this._edition = win32OperatingSystem["Caption"].ToString().Trim();

                // Example: "Microsoft Windows 10 Pro" loses its first nine characters and becomes
                // " Windows 10 Pro", keeping the space that followed the prefix.
                if (this._edition.ToLower().StartsWith("microsoft"))
                {
                    this._edition = this._edition.Substring(9);
                }

                string servicePackMajorVersion = win32OperatingSystem["ServicePackMajorVersion"].ToString();
                string servicePackMinorVersion = win32OperatingSystem["ServicePackMinorVersion"].ToString();

                // A major version of "0" adds nothing. Major 2 with minor 0 appends " - Service
                // Pack 2.0".
                if (!string.IsNullOrEmpty(servicePackMajorVersion) && servicePackMajorVersion != "0")
                {
                    this._edition = this._edition + " - Service Pack " + servicePackMajorVersion;

                    if (!string.IsNullOrEmpty(servicePackMinorVersion)) this._edition = this._edition + "." + servicePackMinorVersion;
                }
            }
            catch
            {
                this._edition = "Unknown";
            }
            #endregion

            #region Processor
            try
            {
                this._processorName = win32Processor["Name"].ToString();
            }
            catch
            {
                this._processorName = "Unknown";
            }

            try
            {
                object numberOfCores = win32Processor["NumberOfCores"];
                object maxClockSpeed = win32Processor["MaxClockSpeed"];
                object numberOfLogicalProcessors = win32Processor["NumberOfLogicalProcessors"];
                // WMI reports MaxClockSpeed in MHz. Four cores at 3400 with eight logical
                // processors gives "4 cores @ 3.40 GHz, 8 logical processors".
                double maxClockSpeedGHz = Convert.ToDouble(maxClockSpeed) / 1000.0;
                this._processorInfo = string.Format("{0} cores @ {1:0.00} GHz, {2} logical processors", numberOfCores, maxClockSpeedGHz, numberOfLogicalProcessors);
            }
            catch
            {
                this._processorInfo = null;
            }
            #endregion

            #region RAM

            try
            {
                object totalPhysicalMemory = win32ComputerSystem["TotalPhysicalMemory"];
                // Divides by 2^30 and rounds to a whole number, so the "0.0" format always ends in
                // ".0". For example, 17,179,869,184 bytes gives "16.0 GB".
                double totalPhysicalMemoryGB = Math.Round(Convert.ToDouble(totalPhysicalMemory) / 1073741824.0, 0);
                this._RAM = string.Format("{0:0.0} GB", totalPhysicalMemoryGB);
            }
            catch
            {
                this._RAM = "Unknown";
            }
            #endregion

            #region System Type

            try
            {
                object osArchitecture = win32OperatingSystem["OSArchitecture"];
                object processorArchitecture = win32Processor["Architecture"];
                // Example: OSArchitecture "64-bit" with processor code 9 gives "64-bit operating
                // system, x64-based processor".
                this._systemType = string.Format("{0} operating system, {1}-based processor", osArchitecture, ArchitectureMapping(Convert.ToUInt16(processorArchitecture)));
            }
            catch
            {
                this._systemType = "Unknown";
            }
            #endregion

            this._frameworks = new List<string>();
            this._folders = new Dictionary<string, List<string>>();
            this._languages = new Dictionary<string, List<string>>();
            this._updates = new Dictionary<string, List<string>>();
            // The process run and the whole XML parse share this one try. Any exception ends the
            // remaining work silently and keeps the entries already added.
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    // Waits with no timeout, so netinfo.xml is loaded only after the tool has
                    // exited.
                    process.WaitForExit();
                }

                var netInfoContentXml = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities that the
                // file refers to.
                netInfoContentXml.XmlResolver = null;
                netInfoContentXml.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "netinfo.xml"));

                // An absent section leaves its collection empty and parsing moves on to the next
                // section.
                var frameworks = netInfoContentXml.DocumentElement.SelectSingleNode("/report/frameworks");
                if (frameworks != null)
                {
                    var nodes = frameworks.SelectNodes("framework");
                    foreach (XmlNode node in nodes)
                    {
                        if (node.Attributes != null)
                        {
                            // Each framework element needs version, extra, sp and clr attributes;
                            // a missing one throws and ends all later parsing. Example: version
                            // "4.0", extra "Full", sp "0" and clr "4.0" give "Framework: 4.0 Full,
                            // CLR: 4.0".
                            string strFramework = "";
                            strFramework += "Framework: " + node.Attributes["version"].Value;
                            string extra = node.Attributes["extra"].Value;
                            if (!string.IsNullOrEmpty(extra)) strFramework += " " + extra;
                            string sp = node.Attributes["sp"].Value;
                            if (!string.IsNullOrEmpty(sp) && sp != "0") strFramework += ", Service Pack: " + sp;
                            strFramework += ", CLR: " + node.Attributes["clr"].Value;
                            this._frameworks.Add(strFramework);
                        }
                    }
                }

                var clrversions = netInfoContentXml.DocumentElement.SelectSingleNode("/report/clrversions");
                if (clrversions != null)
                {
                    var versionNodes = clrversions.ChildNodes;
                    // Each child element of clrversions becomes a key named after its tag. Its
                    // clrversion children become lines of the form "full  (path)", with two spaces
                    // before the parenthesis.
                    foreach (XmlNode clrVersionNode in versionNodes)
                    {
                        var nodes = clrVersionNode.SelectNodes("clrversion");
                        foreach (XmlNode clrVersion in nodes)
                        {
                            string strVersion = "";
                            strVersion += clrVersion.Attributes["full"].Value;
                            strVersion += "  (" + clrVersion.Attributes["path"].Value + ")";

                            // The first entry for a key creates its list, and later entries append
                            // to it.
                            if (this._folders.ContainsKey(clrVersionNode.Name)) this._folders[clrVersionNode.Name].Add(strVersion); else this._folders.Add(clrVersionNode.Name, new List<string>() { strVersion });
                        }
                    }
                }

                var languages = netInfoContentXml.DocumentElement.SelectSingleNode("/report/languages");
                if (languages != null)
                {
                    var languageNodes = languages.ChildNodes;
                    foreach (XmlNode node in languageNodes)
                    {
                        // Only the first language element under each child is read. The loop adds
                        // the Value of each of its child nodes, which is the text for text nodes
                        // and null for elements. A child that has no language element throws and
                        // ends parsing.
                        var languageNode = node.SelectSingleNode("language");
                        foreach (XmlNode language in languageNode)
                        {
                            if (this._languages.ContainsKey(node.Name)) this._languages[node.Name].Add(language.Value); else this._languages.Add(node.Name, new List<string>() { language.Value });
                        }
                    }
                }

                var updates = netInfoContentXml.DocumentElement.SelectSingleNode("/report/updates");
                if (updates != null)
                {
                    var nodes = updates.SelectNodes("framework");
                    foreach (XmlNode node in nodes)
                    {
                        // Updates are grouped under the framework's name attribute, so two
                        // framework elements with the same name share one list. Every update
                        // element must carry a name attribute.
                        string frameworkName = node.Attributes["name"].Value;
                        var updateNodes = node.SelectNodes("update");
                        foreach (XmlNode update in updateNodes)
                        {
                            if (this._updates.ContainsKey(frameworkName)) this._updates[frameworkName].Add(update.Attributes["name"].Value); else this._updates.Add(frameworkName, new List<string>() { update.Attributes["name"].Value });
                        }
                    }

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Translates Win32_Processor Architecture codes into labels. Codes that are not listed,
        /// such as 4, 7 or 8, return "Unknown".
        /// </summary>
        private string ArchitectureMapping(ushort architecture)
        {
            //Dictionary got from http://msdn.microsoft.com/en-us/library/windows/desktop/aa394373.aspx
            switch (architecture)
            {
                case 0:
                    return "x86";
                case 1:
                    return "MIPS";
                case 2:
                    return "Alpha";
                case 3:
                    return "PowerPC";
                case 5:
                    return "ARM";
                case 6:
                    return "Itanium";
                case 9:
                    return "x64";
                default:
                    return "Unknown";
            }
        }
    }
}

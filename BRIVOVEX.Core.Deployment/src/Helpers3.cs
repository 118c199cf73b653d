/*
 * Loads deployment, release and module lists from remote services on first request and keeps them
 * in a shared cache under fixed string keys until ClearCache removes them. Each Get method checks
 * its key, and only on a miss creates a service client through the WCF helper, calls it with the
 * cached session token, stores the result and then reads the cache back. DoesFileRequireUpdate
 * reads a file record's check type and dispatches to a version, date, checksum or size comparison,
 * each of which inspects the local file on disk. The file also declares a field holder for
 * deployment file metadata and a message contract that carries a file stream with its identifying
 * headers.
 */
namespace BRIVOVEX.Core.Deployment {
    using System;
    
    
    /// <summary>
    /// Helpers3
    /// </summary>
    public static class Helpers3 {
        
        /// <summary>
        /// GetReferenceData
        /// </summary>
        public static BRIVOVEX.Core.Deployment.dsdDeploymentRef3 GetReferenceData() {
            // Only a null entry triggers the service call; any non-null entry is returned as
            // cached, however old, until ClearCache or other code clears the key.
            if ((BRIVOVEX.Core.Utility.Cache.GetObject ( "Deployment_Reference" ) == null)) {
                BRIVOVEX.Core.Deployment.IDeployment3 c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Deployment.IDeployment3>();
                // The session token is read from the cache class at call time, so the load runs
                // under whichever session is current when the first miss happens.
                BRIVOVEX.Core.Utility.Cache.SetObject("Deployment_Reference", c.GetReferenceData ( BRIVOVEX.Core.Utility.Cache.SessionToken ));
            }
            // The value is read back from the cache rather than taken from the call result, then
            // hard-cast; anything of another type stored under this key throws
            // InvalidCastException here.
            return ((BRIVOVEX.Core.Deployment.dsdDeploymentRef3)(BRIVOVEX.Core.Utility.Cache.GetObject ( "Deployment_Reference" )));
        }
        
        /// <summary>
        /// GetAvailableDeployments
        /// </summary>
        public static BRIVOVEX.Core.Deployment.dsdAvailDeployments3 GetAvailableDeployments() {
            if ((BRIVOVEX.Core.Utility.Cache.GetObject ( "Available_Deployments" ) == null)) {
                BRIVOVEX.Core.Deployment.IDeployment3 c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Deployment.IDeployment3>();
                BRIVOVEX.Core.Utility.Cache.SetObject("Available_Deployments", c.GetAvailableDeployments ( BRIVOVEX.Core.Utility.Cache.SessionToken ));
            }
            return ((BRIVOVEX.Core.Deployment.dsdAvailDeployments3)(BRIVOVEX.Core.Utility.Cache.GetObject ( "Available_Deployments" )));
        }
        
        /// <summary>
        /// GetAllDeployments
        /// </summary>
        public static BRIVOVEX.Core.Deployment.dsdAvailDeployments3 GetAllDeployments() {
            // Returns the same data set type as GetAvailableDeployments but uses its own key and
            // service call, so the two lists are loaded and cached independently.
            if ((BRIVOVEX.Core.Utility.Cache.GetObject ( "All_Deployments" ) == null)) {
                BRIVOVEX.Core.Deployment.IDeployment3 c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Deployment.IDeployment3>();
                BRIVOVEX.Core.Utility.Cache.SetObject("All_Deployments", c.GetAllDeployments ( BRIVOVEX.Core.Utility.Cache.SessionToken ));
            }
            return ((BRIVOVEX.Core.Deployment.dsdAvailDeployments3)(BRIVOVEX.Core.Utility.Cache.GetObject ( "All_Deployments" )));
        }
        
        /// <summary>
        /// GetAvailableReleases
        /// </summary>
        public static BRIVOVEX.Core.Deployment.dsdAvailRelease GetAvailableReleases() {
            if ((BRIVOVEX.Core.Utility.Cache.GetObject ( "Available_Releases" ) == null)) {
                BRIVOVEX.Core.Deployment.IDeployment3 c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Deployment.IDeployment3>();
                BRIVOVEX.Core.Utility.Cache.SetObject("Available_Releases", c.GetAvailableReleases ( BRIVOVEX.Core.Utility.Cache.SessionToken ));
            }
            return ((BRIVOVEX.Core.Deployment.dsdAvailRelease)(BRIVOVEX.Core.Utility.Cache.GetObject ( "Available_Releases" )));
        }
        
        /// <summary>
        /// GetAllReleases
        /// </summary>
        public static BRIVOVEX.Core.Deployment.dsdAvailRelease GetAllReleases() {
            // Shares the dsdAvailRelease type with GetAvailableReleases while keeping a separate
            // key, so filling one does not fill the other.
            if ((BRIVOVEX.Core.Utility.Cache.GetObject ( "All_Releases" ) == null)) {
                BRIVOVEX.Core.Deployment.IDeployment3 c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Deployment.IDeployment3>();
                BRIVOVEX.Core.Utility.Cache.SetObject("All_Releases", c.GetAllReleases ( BRIVOVEX.Core.Utility.Cache.SessionToken ));
            }
            return ((BRIVOVEX.Core.Deployment.dsdAvailRelease)(BRIVOVEX.Core.Utility.Cache.GetObject ( "All_Releases" )));
        }
        
        /// <summary>
        /// GetAllModules
        /// </summary>
        public static BRIVOVEX.Core.Module.dsdModule GetAllModules() {
            if ((BRIVOVEX.Core.Utility.Cache.GetObject ( "All_Modules" ) == null)) {
                // Modules come from a different service contract, IModule, and its LoadModuleList
                // result is cached under All_Modules.
                BRIVOVEX.Core.Module.IModule c = BRIVOVEX.Core.Utility.WCF.Create<BRIVOVEX.Core.Module.IModule>();
                BRIVOVEX.Core.Utility.Cache.SetObject("All_Modules", c.LoadModuleList ( BRIVOVEX.Core.Utility.Cache.SessionToken ));
            }
            return ((BRIVOVEX.Core.Module.dsdModule)(BRIVOVEX.Core.Utility.Cache.GetObject ( "All_Modules" )));
        }
        
        /// <summary>
        /// DoesFileRequireUpdate
        /// </summary>
        public static bool? DoesFileRequireUpdate(System.Data.DataRow DeploymentFile, string sourceFile) {
            // The check type id is compared with the DeploymentHelper.DeploymentCheckType values
            // cast to long; Convert.ToInt64 throws if the column holds DBNull or non-numeric text.
            long x = System.Convert.ToInt64(DeploymentFile["DeploymentCheckTypeID"]);
            switch (x) {
                case (long)DeploymentHelper.DeploymentCheckType.VersionNumber:
                    return IsLocalVersionDifferent(DeploymentFile, sourceFile);
                case (long)DeploymentHelper.DeploymentCheckType.DateTime:
                    return IsLocalDateDifferent(DeploymentFile, sourceFile);
                case (long)DeploymentHelper.DeploymentCheckType.MD5Checksum:
                    return IsLocalChecksumDifferent(DeploymentFile, sourceFile);
                case (long)DeploymentHelper.DeploymentCheckType.FileSize:
                    return IsLocalSizeDifferent(DeploymentFile, sourceFile);
            }
            // A check type matching none of the four cases returns false, so the file is treated
            // as up to date.
            return false;
        }
        
        private static bool IsLocalSizeDifferent(System.Data.DataRow DeploymentFile, string SourceFile) {
            // Any difference in byte length, larger or smaller, counts as changed. FileInfo.Length
            // throws FileNotFoundException when the local file is missing, so this check raises
            // instead of reporting a change.
            if ((GetFileSize ( SourceFile ) == System.Convert.ToInt64(DeploymentFile["FileLength"]))) {
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// GetFileSize
        /// </summary>
        public static long GetFileSize(string SourceFile) {
            System.IO.FileInfo f = new System.IO.FileInfo(SourceFile);
            return f.Length;
        }
        
        private static bool IsLocalVersionDifferent(System.Data.DataRow DeploymentFile, string SourceFile) {
            System.Version deployedVersion; System.Version localVersion;
            try {
                // An empty recorded version forces an update. So does a recorded string that
                // Version cannot parse, such as "1.2.x", because it lands in the catch below.
                if ((DeploymentFile["FileVersion"].ToString() == "")) {
                    return true;
                }
                deployedVersion = new System.Version(DeploymentFile["FileVersion"].ToString());
            }
            catch {
                return true;
            }
            try {
                string localVersionText = GetFileVersion(SourceFile);
                // GetFileVersion returns an empty string when the local file has no parsable
                // version or is missing, which forces an update without showing a message.
                if (string.IsNullOrEmpty(localVersionText)) {
                    return true;
                }
                localVersion = new System.Version(localVersionText);
                return (deployedVersion < localVersion);
            }
            catch {
                // Any exception in this block shows a message box naming the file and forces the
                // update.
                BRIVOVEX.Core.Utility.MsgBox.MsgBox.Show(("Error getting version information for file " + (SourceFile + "\r\n\r\nFile update will be forced.")));
                return true;
            }
        }
        
        /// <summary>
        /// GetFileVersion
        /// </summary>
        [System.Diagnostics.DebuggerHidden]
        public static string GetFileVersion(string SourceFile) {
            try {
                // FileVersionInfo.FileVersion can be null or free text, and GetVersionInfo throws
                // for a missing file; every such exception is caught below and becomes an empty
                // string.
                System.Version v = new System.Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(SourceFile).FileVersion);
                return string.Format("{0}.{1}.{2}.{3}", v.Major, v.Minor, v.Build, v.Revision).Replace("-", "");
            }
            catch {
                return "";
            }
        }
        
        private static bool IsLocalDateDifferent(System.Data.DataRow DeploymentFile, string SourceFile) {
            // The local time is taken in UTC, while the recorded FileCreatedOn is used as stored
            // with no time-zone conversion. For a missing file GetLastWriteTimeUtc returns
            // 1601-01-01, which is never later, so no update is reported.
            DateTime lo = System.IO.File.GetLastWriteTimeUtc(SourceFile);
            DateTime ld = System.Convert.ToDateTime(DeploymentFile["FileCreatedOn"]);
            // Both times are cut to whole seconds before comparing, so 10:15:30.900 and
            // 10:15:30.100 count as equal; only a strictly later local time returns true.
            DateTime curr_date = new DateTime(lo.Year, lo.Month, lo.Day, lo.Hour, lo.Minute, lo.Second);
            DateTime deploy_date = new DateTime(ld.Year, ld.Month, ld.Day, ld.Hour, ld.Minute, ld.Second);
            if ((curr_date > deploy_date)) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// GetFileDate
        /// </summary>
        public static DateTime GetFileDate(string SourceFile) {
            DateTime lo = System.IO.File.GetLastWriteTimeUtc(SourceFile);
            // Cuts the time to whole seconds as IsLocalDateDifferent does, so a value produced
            // here compares equal to the local time used there.
            return new DateTime(lo.Year, lo.Month, lo.Day, lo.Hour, lo.Minute, lo.Second);
        }
        
        private static bool IsLocalChecksumDifferent(System.Data.DataRow DeploymentFile, string SourceFile) {
            string filePath = SourceFile;
            // A missing local file counts as changed here, as it does in the version check,
            // whereas the size check throws.
            if ((System.IO.File.Exists(filePath) == false)) {
                return true;
            }
            using (System.IO.FileStream fileStream = System.IO.File.OpenRead(filePath)) {
                string localChecksum = GetMD5Checksum(fileStream);
                // The string comparison is ordinal and case-sensitive. GetMD5Checksum yields
                // uppercase hex, so a recorded checksum in lowercase never matches.
                return (localChecksum != DeploymentFile["FileChecksum"].ToString());
            }
        }
        
        /// <summary>
        /// GetFileChecksum
        /// </summary>
        public static string GetFileChecksum(string SourceFile) {
            // Opens the file read-only and disposes the stream after hashing; unlike
            // IsLocalChecksumDifferent, a missing file throws here.
            using (System.IO.FileStream fileStream = System.IO.File.OpenRead(SourceFile)) {
                return GetMD5Checksum(fileStream);
            }
        }
        
        /// <summary>
        /// GetMD5Checksum
        /// </summary>
        public static string GetMD5Checksum(System.IO.Stream FileStream) {
            using (System.Security.Cryptography.MD5CryptoServiceProvider cryptoServiceProvider = new System.Security.Cryptography.MD5CryptoServiceProvider()) {
                // The hash covers the stream from its current position to the end. BitConverter
                // yields pairs like "9E-10-7D", and removing the dashes leaves 32 uppercase hex
                // characters.
                System.Byte[] hashRes = cryptoServiceProvider.ComputeHash(FileStream);
                return System.Convert.ToString(BitConverter.ToString(hashRes)).Replace("-", "");
            }
        }

        /// <summary>
        /// ClearCache
        /// </summary>
        public static void ClearCache() {
            // Removes each key the Get methods above fill, so the next call to any of them reloads
            // from its service.
            BRIVOVEX.Core.Utility.Cache.ClearObject("Deployment_Reference");
            BRIVOVEX.Core.Utility.Cache.ClearObject("Available_Deployments");
            BRIVOVEX.Core.Utility.Cache.ClearObject("All_Deployments");
            BRIVOVEX.Core.Utility.Cache.ClearObject("Available_Releases");
            BRIVOVEX.Core.Utility.Cache.ClearObject("All_Releases");
            BRIVOVEX.Core.Utility.Cache.ClearObject("All_Modules");
        }
    }
    
    /// <summary>
    /// DeploymentFileMetadata
    /// </summary>
    public class DeploymentFileMetadata {
        
        /// <summary>
        /// Mirrors the file-level columns of the DeploymentFile table in dsdAvailDeployments3 as
        /// public fields. It adds FileVersion and has no id or check-type columns.
        /// </summary>
        public string Title;
        
        public string Description;
        
        public string RelativeSourceFilename;
        
        public string RelativeDestinationFilename;
        
        public long FileLength;
        
        public DateTime FileCreatedOn;
        
        public string FileChecksum;
        
        public string FileVersion;
        
        public bool IsCompressed;
        
        public bool IsLaunchFile;
        
        public bool IsActive;
        
        public bool IsDigitallySigned;
        
        public DateTime FileUpdatedOn;
    }

    /// <summary>
    /// DeploymentFileMessage3
    /// </summary>
    [System.ServiceModel.MessageContractAttribute()]
    public class DeploymentFileMessage3 {
        
        /// <summary>
        /// Every header is marked MustUnderstand, so a receiver that does not process one of them
        /// rejects the message.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public string Token;
        
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public long DeploymentFileID;
        
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public string Version;
        
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public string MD5Checksum;
        
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public System.DateTime CreatedOn;
        
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public bool IsCompressed;
        
        [System.ServiceModel.MessageHeaderAttribute(MustUnderstand=true)]
        public long FileSize;
        
        /// <summary>
        /// The stream is the only body member, which WCF requires for a streamed body; all other
        /// values travel as headers.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Order=1)]
        public System.IO.Stream FileData;
    }
}

/*
 * Client-side helpers for deployment files. Reference data is fetched over WCF and cached. Other
 * helpers test whether a local source file differs from the copy recorded in a deployment file
 * row. DoesFileRequireUpdate reads the row's check type and dispatches to a size, version,
 * write-date or MD5 comparison against the FileLength, FileVersion, FileCreatedOn or FileChecksum
 * column. GetFileSize, GetFileVersion, GetFileDate and GetFileChecksum produce the local values in
 * the same form those comparisons use.
 */
using System;
using System.IO;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    public static class Helpers
    {
        public static dsdDeploymentRef GetReferenceData()
        {
            // Reference data is fetched once per cache key using the current session token, so
            // Cache.SessionToken must already be set. Later calls return the cached object.
            if (Cache.GetObject("Deployment_Reference") == null)
            {
                IDeployment dl = WCF.Create<IDeployment>();
                Cache.SetObject("Deployment_Reference", dl.GetReferenceData(Cache.SessionToken));
            }

            return (dsdDeploymentRef)Cache.GetObject("Deployment_Reference");
        }

        public static dsdDeploymentRef2 GetReferenceData2()
        {
            if (Cache.GetObject("Deployment_Reference2") == null)
            {
                IDeployment2 dl = WCF.Create<IDeployment2>();
                Cache.SetObject("Deployment_Reference2", dl.GetReferenceData(Cache.SessionToken));
            }

            return (dsdDeploymentRef2)Cache.GetObject("Deployment_Reference2");
        }


        //Determines if the source files require updating.
        public static bool? DoesFileRequireUpdate(dsdDeployment2.DeploymentFileRow DeploymentFile, string sourceFile)
        {
            long checkTypeId = DeploymentFile.DeploymentCheckTypeID;

            // Check type ids with no matching case return false, so such files are never reported
            // as needing an update.
            switch (checkTypeId)
            {
                case (long)DeploymentHelper.DeploymentCheckType.VersionNumber:
                    return IsLocalVersionDifferent(DeploymentFile, sourceFile);

                case (long)DeploymentHelper.DeploymentCheckType.DateTime:
                    return IsLocalDateDifferent(DeploymentFile, sourceFile);

                case (long)DeploymentHelper.DeploymentCheckType.MD5Checksum:
                    return IsLocalChecksumDifferent(DeploymentFile, sourceFile); 

                case (long)DeploymentHelper.DeploymentCheckType.FileSize:
                    return IsLocalSizeDifferent(DeploymentFile, sourceFile);

                default:
                    return false;
            }
        }

        public static bool? DoesFileRequireUpdate2(dsdDeployment2.DeploymentFileRow DeploymentFile, string sourceFile)
        {
            long checkTypeId = DeploymentFile.DeploymentCheckTypeID;

            switch (checkTypeId)
            {
                case (long)DeploymentHelper.DeploymentCheckType.VersionNumber:
                    return IsLocalVersionDifferent(DeploymentFile, sourceFile);

                case (long)DeploymentHelper.DeploymentCheckType.DateTime:
                    return IsLocalDateDifferent(DeploymentFile, sourceFile);

                case (long)DeploymentHelper.DeploymentCheckType.MD5Checksum:
                    return IsLocalChecksumDifferent(DeploymentFile, sourceFile);

                case (long)DeploymentHelper.DeploymentCheckType.FileSize:
                    return IsLocalSizeDifferent(DeploymentFile, sourceFile);

                default:
                    return false;
            }
        }


        private static bool IsLocalSizeDifferent(System.Data.DataRow DeploymentFile, string SourceFile)
        {
            // The cast requires FileLength to hold a boxed long. Any byte count other than the
            // local file's length counts as different.
            if (Helpers.GetFileSize(SourceFile) == (long)DeploymentFile["FileLength"])
                return false;
            else
                return true;
        }

        public static long GetFileSize(string SourceFile)
        {
            FileInfo info = new FileInfo(SourceFile);
            return info.Length;
        }

        private static bool IsLocalVersionDifferent(System.Data.DataRow DeploymentFile, string SourceFile)
        {
            Version remoteVersion;

            try
            {
                // An empty or unparsable recorded version is treated as needing an update.
                if (DeploymentFile["FileVersion"].ToString() == "")
                    return true;
                remoteVersion = new Version(DeploymentFile["FileVersion"].ToString());
            }
            catch
            {
                return true;
            }

            try
            {
                // GetFileVersion returns an empty string on failure, which makes the Version
                // constructor throw, so that case also returns true.
                Version localVersion = new Version(GetFileVersion(SourceFile));
                if (remoteVersion < localVersion)
                    return true;
                return false;
            }
            catch
            {
                return true;
            }
        }

        [System.Diagnostics.DebuggerHidden]
        public static string GetFileVersion(string SourceFile)
        {
            try
            {
                Version localVersion = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(SourceFile).FileVersion);
                // Rebuilding from the parsed parts always gives four fields. A missing part is -1
                // and Replace strips its sign, so a file version of 1.2 comes out as 1.2.1.1.
                return string.Format("{0}.{1}.{2}.{3}", localVersion.Major, localVersion.Minor, localVersion.Build, localVersion.Revision).Replace("-", "");
            }
            catch
            {
                // Any failure, such as a missing file or a file without a version resource, yields
                // an empty string.
                return "";
            }
        }

        private static bool IsLocalDateDifferent(System.Data.DataRow DeploymentFile, string SourceFile)
        {
            DateTime sourceDate = File.GetLastWriteTimeUtc(SourceFile);
            DateTime databaseDate = (DateTime)DeploymentFile["FileCreatedOn"];

            // Both times are cut to whole seconds, so sub-second differences are ignored:
            // 10:00:05.7 locally against 10:00:05.2 recorded gives false. Only a local file
            // written later than the recorded time returns true.
            DateTime localLastWriteTimeUtc = new DateTime(sourceDate.Year, sourceDate.Month, sourceDate.Day, sourceDate.Hour, sourceDate.Minute, sourceDate.Second);
            DateTime UTCDatabaseDate = new DateTime(databaseDate.Year, databaseDate.Month, databaseDate.Day, databaseDate.Hour, databaseDate.Minute, databaseDate.Second);
            if (localLastWriteTimeUtc > UTCDatabaseDate)
                return true;
            else
                return false;
        }

        public static DateTime GetFileDate(string SourceFile)
        {
            DateTime sourceDate = File.GetLastWriteTimeUtc(SourceFile);
            // Truncated the same way as in IsLocalDateDifferent, so a stored value compares equal
            // for the file it came from.
            return new DateTime(sourceDate.Year, sourceDate.Month, sourceDate.Day, sourceDate.Hour, sourceDate.Minute, sourceDate.Second);
        }

        private static bool IsLocalChecksumDifferent(System.Data.DataRow DeploymentFile, string SourceFile)
        {
            string fileToUpload = SourceFile;
            using (FileStream fs = File.OpenRead(fileToUpload))
            {
                string sChecksum = GetMD5Checksum(fs);
                // The comparison is ordinal, so the recorded checksum must use the same uppercase
                // hex form that GetMD5Checksum produces.
                return sChecksum != DeploymentFile["FileChecksum"].ToString();
            }
        }

        public static string GetFileChecksum(string SourceFile)
        {
            using (FileStream fs = File.OpenRead(SourceFile))
            {
                return Helpers.GetMD5Checksum(fs);
            }
        }

        public static string GetMD5Checksum(Stream FileStream)
        {
            using (System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                // Hashes from the stream's current position to its end. The 16-byte result becomes
                // 32 uppercase hex characters once the dashes are removed.
                byte[] checksum = md5.ComputeHash(FileStream);
                return BitConverter.ToString(checksum).Replace("-", "");
            }
        }
    }
}

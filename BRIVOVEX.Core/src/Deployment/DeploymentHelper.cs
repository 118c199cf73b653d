namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// Deployment constants shared by the helpers.
    /// </summary>
    public static class DeploymentHelper
    {
        /// <summary>
        /// How a deployment file is compared with its local copy (the DeploymentCheckTypeID of a
        /// DeploymentFile row).
        /// </summary>
        public enum DeploymentCheckType
        {
            VersionNumber = 1,
            DateTime = 2,
            MD5Checksum = 4,
            FileSize = 5
        }
    }
}

using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Deployment;
using BRIVOVEX.Core.Utility.Surrogates;
using BRIVOVEX.Core.Validations;
using Xunit;

namespace BRIVOVEX.Tests.Deployment
{
    /// <summary>
    /// What the deployment and release editors send and get back: the data contracts through the
    /// serializer their services use (with the data set surrogate), and the streamed file upload.
    /// </summary>
    public class ContractRoundTripTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T), null, int.MaxValue, false, false, new CompressDataSetSurrogate());
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void DeploymentDataKeepsRowsTheirStatesRelationsAndLockToken()
        {
            var sent = new DeploymentData3 { Data = new dsdDeployment3(), dsValidation = new dsdValidation(), LockToken = "L1" };
            var deployment = sent.Data.Deployment.AddDeploymentRow(5, "Client", "", true, @"C:\Build", "1.0.0.0", DateTime.Today, DateTime.Now, "jdoe", DateTime.Now, "jdoe", false, "", "", false, "");
            var file = sent.Data.DeploymentFile.AddDeploymentFileRow(deployment, 1, "a.dll", "", "a.dll", "a.dll", 3, DateTime.Today, "", "", true, true, true, false, DateTime.Today);
            sent.Data.DeploymentFilePermission.AddDeploymentFilePermissionRow(file, "Public");
            sent.Data.AcceptChanges();
            file.FileVersion = "2.0.0.0";
            sent.Data.DeploymentProperty.AddDeploymentPropertyRow(deployment, "DBName", "TEST");
            sent.dsValidation.AddValidation(ValidationType.Error, "Role is required", "Add a role.", file, "Title");

            var back = RoundTrip(sent);

            Assert.Equal("L1", back.LockToken);
            var backFile = back.Data.Deployment[0].GetDeploymentFileRows()[0];
            Assert.Equal(DataRowState.Modified, backFile.RowState);
            Assert.Equal("2.0.0.0", backFile.FileVersion);
            Assert.Equal("Public", backFile.GetDeploymentFilePermissionRows()[0]["PermissionKey"]);
            Assert.Equal(DataRowState.Added, back.Data.Deployment[0].GetDeploymentPropertyRows()[0].RowState);
            Assert.True(back.dsValidation.HasValidationErrors());
        }

        [Fact]
        public void ReleaseDataKeepsItsLinksAndValidationFindings()
        {
            var sent = new ReleaseData { Data = new dsdRelease(), Validation = new ValidationCollection(), LockToken = "R1" };
            var release = sent.Data.Release.AddReleaseRow("R1", "Spring", true, false);
            sent.Data.ReleaseDeploymentLink.AddReleaseDeploymentLinkRow(release, 42, 1);
            sent.Data.ReleaseModuleLink.AddReleaseModuleLinkRow("ABI", release);
            sent.Validation.AddValidation("BRIVOVEX", "ReleaseAdmin", "ReleaseKey_Required", "Release", 0, "ReleaseKey", ValidationType.Error, "");

            var back = RoundTrip(sent);

            Assert.Equal(42L, back.Data.Release[0].GetReleaseDeploymentLinkRows()[0].DeploymentID);
            Assert.Equal("ABI", back.Data.Release[0].GetReleaseModuleLinkRows()[0].ModuleKey);
            var finding = Assert.Single(back.Validation.ValidationItems);
            Assert.Equal(ValidationType.Error, finding.ValidationLevel);
            Assert.Equal("ReleaseKey_Required", finding.ValidationKey);
            Assert.Equal("ReleaseKey", finding.ColumnName);
        }

        [Fact]
        public void FileUploadSendsTheFileFactsAsHeadersAndTheFileAsBody()
        {
            var converter = TypedMessageConverter.Create(typeof(DeploymentFileMessage3), "UploadFile");
            var message = converter.ToMessage(new DeploymentFileMessage3
            {
                Token = "t", DeploymentFileID = 5, Version = "1.0.0.0", MD5Checksum = "AB", CreatedOn = new DateTime(2020, 1, 2), IsCompressed = true, FileSize = 3,
                FileData = new MemoryStream(new byte[] { 1, 2, 3 })
            }, MessageVersion.Soap11);

            foreach (var name in new[] { "Token", "DeploymentFileID", "Version", "MD5Checksum", "CreatedOn", "IsCompressed", "FileSize" })
                Assert.True(message.Headers.FindHeader(name, "http://tempuri.org/") >= 0, name);
            var back = (DeploymentFileMessage3)converter.FromMessage(message);
            Assert.Equal(5L, back.DeploymentFileID);
            Assert.True(back.IsCompressed);
            var body = new MemoryStream();
            back.FileData.CopyTo(body);
            Assert.Equal(new byte[] { 1, 2, 3 }, body.ToArray());
        }
    }
}

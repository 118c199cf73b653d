/*
 * Checks Helpers3's file helpers against a temporary three-byte file and a DeploymentFile row
 * built to match it. The constructor writes the file and fills the row's length and date, with
 * empty version and checksum. Each test switches the row's check type, then changes either the
 * file or the row, to see when DoesFileRequireUpdate answers true. xUnit builds a new instance per
 * test, so every test starts from a fresh file and row, and Dispose deletes the file afterwards.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using BRIVOVEX.Core.Deployment;
using Xunit;

namespace BRIVOVEX.Tests.Deployment
{
    /// <summary>
    /// Helpers3's checks of a local file against its deployment-file row, by check type:
    /// 1 version, 2 date, 4 checksum, 5 size.
    /// </summary>
    public class Helpers3FileCheckTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, which the constructor then overwrites with three
        /// bytes.
        /// </summary>
        private readonly string _file = Path.GetTempFileName();
        private readonly dsdDeployment3.DeploymentFileRow _row;

        public Helpers3FileCheckTests()
        {
            File.WriteAllText(_file, "abc");
            var data = new dsdDeployment3();
            _row = data.DeploymentFile.NewTypedRow();
            _row.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.FileSize;
            _row.FileLength = 3;
            _row.FileVersion = "";
            _row.FileChecksum = "";
            // The row's date is read through the same GetFileDate that the date check uses, so the
            // row and the file start out equal.
            _row.FileCreatedOn = Helpers3.GetFileDate(_file);
            data.DeploymentFile.Rows.Add(_row);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public void ChecksumIsUppercaseMd5WithoutDashes()
        {
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Helpers3.GetFileChecksum(_file));
        }

        [Fact]
        public void SizeCheckAsksForAnUpdateOnlyWhenTheLengthDiffers()
        {
            Assert.False(Helpers3.DoesFileRequireUpdate(_row, _file));
            // Four bytes against the row's FileLength of 3 is the only difference, so the size
            // check alone turns the answer to true.
            File.WriteAllText(_file, "abcd");
            Assert.True(Helpers3.DoesFileRequireUpdate(_row, _file));
        }

        [Fact]
        public void DateCheckAsksForAnUpdateOnlyWhenTheLocalFileIsNewer()
        {
            _row.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.DateTime;
            Assert.False(Helpers3.DoesFileRequireUpdate(_row, _file));
            // With the row one second older than the file, the file counts as newer and needs an
            // update; with the row a day ahead, it does not.
            _row.FileCreatedOn = Helpers3.GetFileDate(_file).AddSeconds(-1);
            Assert.True(Helpers3.DoesFileRequireUpdate(_row, _file));
            _row.FileCreatedOn = Helpers3.GetFileDate(_file).AddDays(1);
            Assert.False(Helpers3.DoesFileRequireUpdate(_row, _file));
        }

        [Fact]
        public void ChecksumCheckComparesTheMd5AndAMissingFileNeedsAnUpdate()
        {
            _row.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.MD5Checksum;
            _row.FileChecksum = Helpers3.GetFileChecksum(_file);
            Assert.False(Helpers3.DoesFileRequireUpdate(_row, _file));
            // Under the checksum check a path that does not exist answers true instead of
            // throwing.
            Assert.True(Helpers3.DoesFileRequireUpdate(_row, _file + ".missing"));
        }

        [Fact]
        public void OtherCheckTypesAskForNothingAndAMissingFileFollowsItsCheck()
        {
            // The value 3 is not one of the four check types listed in the class summary, and it
            // asks for no update.
            _row.DeploymentCheckTypeID = 3;
            Assert.False(Helpers3.DoesFileRequireUpdate(_row, _file));
            _row.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.DateTime;
            Assert.False(Helpers3.DoesFileRequireUpdate(_row, _file + ".missing"));
            _row.DeploymentCheckTypeID = (long)DeploymentHelper.DeploymentCheckType.FileSize;
            // Under the size check the missing file's length is read, and FileNotFoundException
            // escapes, unlike under the date and checksum checks.
            Assert.Throws<FileNotFoundException>(() => Helpers3.DoesFileRequireUpdate(_row, _file + ".missing"));
        }

        [Fact]
        public void UploadedVersionHasFourNumbersOrIsEmpty()
        {
            // The runtime's core assembly carries a four-part file version; a plain text file
            // carries none and yields an empty string.
            Assert.Matches(new Regex(@"^\d+\.\d+\.\d+\.\d+$"), Helpers3.GetFileVersion(typeof(object).Assembly.Location));
            Assert.Equal("", Helpers3.GetFileVersion(_file));
        }
    }
}

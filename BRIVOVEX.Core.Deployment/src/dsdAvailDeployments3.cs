/*
 * A typed DataSet holding deployments, their files and each file's permission keys, linked by a
 * deployment-to-file relation and a file-to-permission relation. The parameterless constructor
 * builds the three tables and both relations. Table classes declare their columns through the
 * TypedTable base. Row classes read and write those columns by name through TypedRow's Get and Set
 * and move between rows with Parent and Children. The schema serialization mode is kept in a field
 * that starts at IncludeSchema.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// Read-only deployment lists (IDeployment3.GetAvailableDeployments and siblings): deployments, their files and file permissions.
    /// </summary>
    [Serializable]
    public class dsdAvailDeployments3 : DataSet
    {
        /// <summary>
        /// Backs the SchemaSerializationMode override; starting at IncludeSchema means serialized
        /// instances carry their table schema with the data.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAvailDeployments3()
        {
            // Calls the schema builder directly, so every instance made this way has its three
            // tables and two relations before any data is loaded.
            InitializeDerivedDataSet();
        }

        protected dsdAvailDeployments3(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAvailDeployments3";
            Tables.Add(new DeploymentDataTable());
            Tables.Add(new DeploymentFileDataTable());
            Tables.Add(new DeploymentFilePermissionDataTable());
            // Relations.Add with parent and child columns also creates a unique constraint on the
            // parent column and a foreign key on the child. While constraints are enforced, a file
            // row whose DeploymentID has no matching deployment is rejected.
            Relations.Add("FK_Deployment_DeploymentFile", Deployment.Columns["DeploymentID"], DeploymentFile.Columns["DeploymentID"]);
            // The permission table has no column of its own that identifies a row, so a file's
            // permissions are found through this relation, and one file may have several.
            Relations.Add("FK_DeploymentFile_DeploymentFilePermission", DeploymentFile.Columns["DeploymentFileID"], DeploymentFilePermission.Columns["DeploymentFileID"]);
        }

        public DeploymentDataTable Deployment
        {
            // Each accessor looks its table up by name and casts it, so these strings must match
            // the names passed to the table base constructors below.
            get { return (DeploymentDataTable)Tables["Deployment"]; }
        }

        public DeploymentFileDataTable DeploymentFile
        {
            get { return (DeploymentFileDataTable)Tables["DeploymentFile"]; }
        }

        public DeploymentFilePermissionDataTable DeploymentFilePermission
        {
            get { return (DeploymentFilePermissionDataTable)Tables["DeploymentFilePermission"]; }
        }

        [Serializable]
        public class DeploymentDataTable : TypedTable<DeploymentRow>
        {
            public DeploymentDataTable() : base("Deployment")
            {
                AddColumn("DeploymentID", typeof(long), true);
                AddColumn("DeploymentStageID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("IsActive", typeof(bool));
                AddColumn("Version", typeof(string));
                AddColumn("ReleaseDate", typeof(DateTime));
            }
        }

        [Serializable]
        public class DeploymentFileDataTable : TypedTable<DeploymentFileRow>
        {
            public DeploymentFileDataTable() : base("DeploymentFile")
            {
                AddColumn("DeploymentFileID", typeof(long), true);
                AddColumn("DeploymentID", typeof(long));
                // This is the value Helpers3.DoesFileRequireUpdate switches on to choose a
                // version, date, checksum or size check.
                AddColumn("DeploymentCheckTypeID", typeof(long));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("RelativeSourceFilename", typeof(string));
                AddColumn("RelativeDestinationFilename", typeof(string));
                // FileLength, FileCreatedOn and FileChecksum are the recorded values that the
                // size, date and checksum checks in Helpers3 compare against the local file.
                AddColumn("FileLength", typeof(long));
                AddColumn("FileCreatedOn", typeof(DateTime));
                // To match what GetMD5Checksum produces, the checksum must be stored as 32
                // uppercase hex characters with no dashes.
                AddColumn("FileChecksum", typeof(string));
                AddColumn("IsCompressed", typeof(bool));
                AddColumn("IsLaunchFile", typeof(bool));
                AddColumn("IsActive", typeof(bool));
                AddColumn("IsDigitallySigned", typeof(bool));
                AddColumn("FileUpdatedOn", typeof(DateTime));
            }
        }

        [Serializable]
        public class DeploymentFilePermissionDataTable : TypedTable<DeploymentFilePermissionRow>
        {
            public DeploymentFilePermissionDataTable() : base("DeploymentFilePermission")
            {
                // This column is the child side of the file-to-permission relation declared above.
                AddColumn("DeploymentFileID", typeof(long));
                AddColumn("PermissionKey", typeof(string));
            }
        }

        public class DeploymentRow : TypedRow
        {
            public DeploymentRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DeploymentID
            {
                // Get and Set address the column by name, so renaming a column in a table class
                // means changing the matching string here.
                get { return Get<long>("DeploymentID"); }
                set { Set("DeploymentID", value); }
            }

            public long DeploymentStageID
            {
                get { return Get<long>("DeploymentStageID"); }
                set { Set("DeploymentStageID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public bool IsActive
            {
                get { return Get<bool>("IsActive"); }
                set { Set("IsActive", value); }
            }

            public string Version
            {
                get { return Get<string>("Version"); }
                set { Set("Version", value); }
            }

            public DateTime ReleaseDate
            {
                get { return Get<DateTime>("ReleaseDate"); }
                set { Set("ReleaseDate", value); }
            }
        }

        public class DeploymentFileRow : TypedRow
        {
            public DeploymentFileRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DeploymentFileID
            {
                get { return Get<long>("DeploymentFileID"); }
                set { Set("DeploymentFileID", value); }
            }

            /// <summary>
            /// Typed access to the value that DoesFileRequireUpdate reads from the raw row with
            /// Convert.ToInt64.
            /// </summary>
            public long DeploymentCheckTypeID
            {
                get { return Get<long>("DeploymentCheckTypeID"); }
                set { Set("DeploymentCheckTypeID", value); }
            }

            public string Title
            {
                get { return Get<string>("Title"); }
                set { Set("Title", value); }
            }

            public string Description
            {
                get { return Get<string>("Description"); }
                set { Set("Description", value); }
            }

            public string RelativeSourceFilename
            {
                get { return Get<string>("RelativeSourceFilename"); }
                set { Set("RelativeSourceFilename", value); }
            }

            public string RelativeDestinationFilename
            {
                get { return Get<string>("RelativeDestinationFilename"); }
                set { Set("RelativeDestinationFilename", value); }
            }

            public long FileLength
            {
                get { return Get<long>("FileLength"); }
                set { Set("FileLength", value); }
            }

            public DateTime FileCreatedOn
            {
                get { return Get<DateTime>("FileCreatedOn"); }
                set { Set("FileCreatedOn", value); }
            }

            public string FileChecksum
            {
                get { return Get<string>("FileChecksum"); }
                set { Set("FileChecksum", value); }
            }

            public bool IsCompressed
            {
                get { return Get<bool>("IsCompressed"); }
                set { Set("IsCompressed", value); }
            }

            public bool IsLaunchFile
            {
                get { return Get<bool>("IsLaunchFile"); }
                set { Set("IsLaunchFile", value); }
            }

            public bool IsActive
            {
                get { return Get<bool>("IsActive"); }
                set { Set("IsActive", value); }
            }

            public bool IsDigitallySigned
            {
                get { return Get<bool>("IsDigitallySigned"); }
                set { Set("IsDigitallySigned", value); }
            }

            public DateTime FileUpdatedOn
            {
                get { return Get<DateTime>("FileUpdatedOn"); }
                set { Set("FileUpdatedOn", value); }
            }

            public DeploymentRow DeploymentRow
            {
                // Follows the deployment-to-file relation upward to the deployment row that owns
                // this file.
                get { return Parent<DeploymentRow>("FK_Deployment_DeploymentFile"); }
            }

            public DeploymentFilePermissionRow[] GetDeploymentFilePermissionRows()
            {
                // Follows the file-to-permission relation downward and returns this file's
                // permission rows as an array.
                return Children<DeploymentFilePermissionRow>("FK_DeploymentFile_DeploymentFilePermission");
            }
        }

        public class DeploymentFilePermissionRow : TypedRow
        {
            public DeploymentFilePermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Only PermissionKey has a property; the row's DeploymentFileID is reached through its
            /// column or the relation.
            /// </summary>
            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }
        }
    }
}

/*
 * Builds the typed DataSet for one deployment of the second deployment service: a Deployment
 * table, its DeploymentFile rows and each file's DeploymentFileRole rows, joined by two named
 * relations that InitializeDerivedDataSet creates once the tables exist. The table properties look
 * tables up by name, and the row classes follow the relations by name to their children.
 * DeploymentFile here also carries a check type and the file's length, creation time, checksum and
 * version.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// One deployment of the second deployment service (DeploymentData2.Data): header, files and the files' roles.
    /// </summary>
    [Serializable]
    public class dsdDeployment2 : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdDeployment2()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDeployment2(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDeployment2";
            Tables.Add(new DeploymentDataTable());
            Tables.Add(new DeploymentFileDataTable());
            Tables.Add(new DeploymentFileRoleDataTable());
            // Both relations have to follow the Tables.Add calls, because Deployment and
            // DeploymentFile fetch their tables by name and are null until then. Each relation
            // also adds a unique constraint on the parent key and a foreign key on the child
            // column, so while constraints are enforced a DeploymentFileRole row must name an
            // existing DeploymentFileID or hold null.
            Relations.Add("FK_Deployment_DeploymentFile", Deployment.Columns["DeploymentID"], DeploymentFile.Columns["DeploymentID"]);
            Relations.Add("FK_DeploymentFile_DeploymentFileRole", DeploymentFile.Columns["DeploymentFileID"], DeploymentFileRole.Columns["DeploymentFileID"]);
        }

        public DeploymentDataTable Deployment
        {
            get { return (DeploymentDataTable)Tables["Deployment"]; }
        }

        public DeploymentFileDataTable DeploymentFile
        {
            get { return (DeploymentFileDataTable)Tables["DeploymentFile"]; }
        }

        public DeploymentFileRoleDataTable DeploymentFileRole
        {
            get { return (DeploymentFileRoleDataTable)Tables["DeploymentFileRole"]; }
        }

        [Serializable]
        public class DeploymentDataTable : TypedTable<DeploymentRow>
        {
            public DeploymentDataTable() : base("Deployment")
            {
                AddIdentity("DeploymentID");
            }
        }

        [Serializable]
        public class DeploymentFileDataTable : TypedTable<DeploymentFileRow>
        {
            public DeploymentFileDataTable() : base("DeploymentFile")
            {
                AddIdentity("DeploymentFileID");
                AddColumn("DeploymentID", typeof(long));
                // Of the file columns added here, only DeploymentCheckTypeID gets a typed property
                // on DeploymentFileRow; Title and the length, time, checksum and version columns
                // have none.
                AddColumn("DeploymentCheckTypeID", typeof(long));
                AddColumn("Title", typeof(string));
                AddColumn("FileLength", typeof(long));
                AddColumn("FileCreatedOn", typeof(DateTime));
                AddColumn("FileChecksum", typeof(string));
                AddColumn("FileVersion", typeof(string));
            }
        }

        [Serializable]
        public class DeploymentFileRoleDataTable : TypedTable<DeploymentFileRoleRow>
        {
            public DeploymentFileRoleDataTable() : base("DeploymentFileRole")
            {
                AddColumn("DeploymentFileID", typeof(long));
            }
        }

        public class DeploymentRow : TypedRow
        {
            public DeploymentRow(DataRowBuilder builder) : base(builder)
            {
            }

            public DeploymentFileRow[] GetDeploymentFileRows()
            {
                return Children<DeploymentFileRow>("FK_Deployment_DeploymentFile");
            }
        }

        public class DeploymentFileRow : TypedRow
        {
            public DeploymentFileRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The column is long while DeploymentHelper.DeploymentCheckType is an int enum, so
            /// comparisons need a cast: DeploymentCheckTypeID ==
            /// (long)DeploymentCheckType.MD5Checksum tests for 4, and a stored 3 matches no member
            /// of the enum.
            /// </summary>
            public long DeploymentCheckTypeID
            {
                get { return Get<long>("DeploymentCheckTypeID"); }
                set { Set("DeploymentCheckTypeID", value); }
            }

            public DeploymentFileRoleRow[] GetDeploymentFileRoleRows()
            {
                // Walks FK_DeploymentFile_DeploymentFileRole, whose name must match the one added
                // in InitializeDerivedDataSet; yields this file's role rows.
                return Children<DeploymentFileRoleRow>("FK_DeploymentFile_DeploymentFileRole");
            }
        }

        public class DeploymentFileRoleRow : TypedRow
        {
            public DeploymentFileRoleRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}

/*
 * Holds one deployment in memory as an ADO.NET DataSet. A Deployment header table sits at the top.
 * Six tables hang directly off it by DeploymentID, and file permissions and file profiles hang off
 * DeploymentFile by DeploymentFileID. The public constructor builds every table first and then
 * links them with named relations. The typed table properties and the row helpers, such as
 * GetDeploymentFileRows and DeploymentRow, find their objects through those exact table and
 * relation names. Each table type declares its columns in a fixed order, and its Add...Row method
 * passes values to AddRow in that same order, taking a parent row instead of a raw foreign key.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// One deployment being edited (DeploymentData3.Data): header, files with their permissions and profiles, permissions, profiles, properties, scripts and IIS server specs.
    /// </summary>
    [Serializable]
    public class dsdDeployment3 : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so the schema goes out with serialized data until a caller sets
        /// another mode; the property override below reads and writes only this field.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Builds the whole schema; without the InitializeDerivedDataSet call the typed table
        /// properties would find no tables and return null.
        /// </summary>
        public dsdDeployment3()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Used when the DataSet is deserialized. The third argument is DataSet's ConstructSchema
        /// flag, passed as false, and the body adds no tables of its own.
        /// </summary>
        protected dsdDeployment3(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// Overridden so that a value set here is kept in the field above and returned as it was
        /// set.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // The DataSet's name, which DataSet uses, for example, as the root element when the
            // data is written as XML.
            DataSetName = "dsdDeployment3";
            // Tables are added before any relation because the relation lines reach columns
            // through the typed properties, which look each table up by name. A table not yet
            // added comes back null, and the .Columns access on it throws.
            Tables.Add(new DeploymentDataTable());
            Tables.Add(new DeploymentFileDataTable());
            Tables.Add(new DeploymentFilePermissionDataTable());
            Tables.Add(new DeploymentFileProfileDataTable());
            Tables.Add(new DeploymentPermissionDataTable());
            Tables.Add(new DeploymentProfileDataTable());
            Tables.Add(new DeploymentPropertyDataTable());
            Tables.Add(new DeploymentScriptDataTable());
            Tables.Add(new DeploymentServerSpecDataTable());
            // Relations.Add with a name and two columns also creates constraints: DeploymentID in
            // Deployment must be unique, and while constraints are enforced a DeploymentFile row
            // whose DeploymentID matches no Deployment row is rejected. The default rules cascade,
            // so deleting a Deployment row deletes its file rows. GetDeploymentFileRows and
            // DeploymentFileRow.DeploymentRow reach this relation by this name string.
            Relations.Add("FK_Deployment_DeploymentFile", Deployment.Columns["DeploymentID"], DeploymentFile.Columns["DeploymentID"]);
            // DeploymentFileID is the parent column here and in the next relation, so it must be
            // unique too. A file's permission and profile rows are linked only through it, and a
            // delete cascades from a Deployment row to its files and from each file on to these
            // rows.
            Relations.Add("FK_DeploymentFile_DeploymentFilePermission", DeploymentFile.Columns["DeploymentFileID"], DeploymentFilePermission.Columns["DeploymentFileID"]);
            Relations.Add("FK_DeploymentFile_DeploymentFileProfile", DeploymentFile.Columns["DeploymentFileID"], DeploymentFileProfile.Columns["DeploymentFileID"]);
            // The remaining five relations each hang one table directly off Deployment by
            // DeploymentID, with the same unique-parent and cascading rules as the file relation.
            Relations.Add("FK_Deployment_DeploymentPermission", Deployment.Columns["DeploymentID"], DeploymentPermission.Columns["DeploymentID"]);
            Relations.Add("FK_Deployment_DeploymentProfile", Deployment.Columns["DeploymentID"], DeploymentProfile.Columns["DeploymentID"]);
            Relations.Add("FK_Deployment_DeploymentProperty", Deployment.Columns["DeploymentID"], DeploymentProperty.Columns["DeploymentID"]);
            Relations.Add("FK_Deployment_DeploymentScript", Deployment.Columns["DeploymentID"], DeploymentScript.Columns["DeploymentID"]);
            Relations.Add("FK_Deployment_DeploymentServerSpec", Deployment.Columns["DeploymentID"], DeploymentServerSpec.Columns["DeploymentID"]);
        }

        /// <summary>
        /// Each typed table property looks its table up by name and casts it. The string must match
        /// the table's name as given through its constructor's base call, or the property returns
        /// null.
        /// </summary>
        public DeploymentDataTable Deployment
        {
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

        public DeploymentFileProfileDataTable DeploymentFileProfile
        {
            get { return (DeploymentFileProfileDataTable)Tables["DeploymentFileProfile"]; }
        }

        public DeploymentPermissionDataTable DeploymentPermission
        {
            get { return (DeploymentPermissionDataTable)Tables["DeploymentPermission"]; }
        }

        public DeploymentProfileDataTable DeploymentProfile
        {
            get { return (DeploymentProfileDataTable)Tables["DeploymentProfile"]; }
        }

        public DeploymentPropertyDataTable DeploymentProperty
        {
            get { return (DeploymentPropertyDataTable)Tables["DeploymentProperty"]; }
        }

        public DeploymentScriptDataTable DeploymentScript
        {
            get { return (DeploymentScriptDataTable)Tables["DeploymentScript"]; }
        }

        public DeploymentServerSpecDataTable DeploymentServerSpec
        {
            get { return (DeploymentServerSpecDataTable)Tables["DeploymentServerSpec"]; }
        }

        /// <summary>
        /// Header table holding one row per deployment, led by the DeploymentID column declared by
        /// AddIdentity.
        /// </summary>
        [Serializable]
        public class DeploymentDataTable : TypedTable<DeploymentRow>
        {
            /// <summary>
            /// Columns are declared in the order that AddDeploymentRow must follow when it hands
            /// values to AddRow.
            /// </summary>
            public DeploymentDataTable() : base("Deployment")
            {
                AddIdentity("DeploymentID");
                AddColumn("DeploymentStageID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("IsActive", typeof(bool));
                AddColumn("RootPath", typeof(string));
                AddColumn("Version", typeof(string));
                AddColumn("ReleaseDate", typeof(DateTime));
                AddColumn("CreatedOn", typeof(DateTime));
                AddColumn("CreatedBy", typeof(string));
                AddColumn("ModifiedOn", typeof(DateTime));
                AddColumn("ModifiedBy", typeof(string));
                AddColumn("Unnamed1", typeof(bool));
                AddColumn("Unnamed2", typeof(string));
                AddColumn("Unnamed3", typeof(string));
                AddColumn("Unnamed4", typeof(bool));
                AddColumn("Unnamed5", typeof(string));
                // CurrentBuild is the last column and has no parameter in AddDeploymentRow;
                // DeploymentRow offers only SetCurrentBuildNull for it.
                AddColumn("CurrentBuild", typeof(string));
            }

            /// <summary>
            /// Takes every column except DeploymentID and CurrentBuild. The leading null sits in
            /// the DeploymentID position, so the caller never supplies that key. The other 16
            /// values follow the constructor's order: DeploymentStageID goes second and Unnamed5
            /// seventeenth, so reordering parameters or columns on one side only puts values in the
            /// wrong cells.
            /// </summary>
            public DeploymentRow AddDeploymentRow(long DeploymentStageID, string Name, string Description, bool IsActive, string RootPath, string Version, DateTime ReleaseDate, DateTime CreatedOn, string CreatedBy, DateTime ModifiedOn, string ModifiedBy, bool Unnamed1, string Unnamed2, string Unnamed3, bool Unnamed4, string Unnamed5)
            {
                return AddRow(null, DeploymentStageID, Name, Description, IsActive, RootPath, Version, ReleaseDate, CreatedOn, CreatedBy, ModifiedOn, ModifiedBy, Unnamed1, Unnamed2, Unnamed3, Unnamed4, Unnamed5);
            }
        }

        /// <summary>
        /// One row per file in the deployment, with its own DeploymentFileID declared by
        /// AddIdentity and a DeploymentID pointing at its Deployment row.
        /// </summary>
        [Serializable]
        public class DeploymentFileDataTable : TypedTable<DeploymentFileRow>
        {
            public DeploymentFileDataTable() : base("DeploymentFile")
            {
                AddIdentity("DeploymentFileID");
                AddColumn("DeploymentID", typeof(long));
                AddColumn("DeploymentCheckTypeID", typeof(long));
                AddColumn("Title", typeof(string));
                AddColumn("Description", typeof(string));
                AddColumn("RelativeSourceFilename", typeof(string));
                AddColumn("RelativeDestinationFilename", typeof(string));
                AddColumn("FileLength", typeof(long));
                AddColumn("FileCreatedOn", typeof(DateTime));
                AddColumn("FileChecksum", typeof(string));
                AddColumn("FileVersion", typeof(string));
                AddColumn("IsCompressed", typeof(bool));
                AddColumn("IsLaunchFile", typeof(bool));
                AddColumn("IsActive", typeof(bool));
                AddColumn("IsDigitallySigned", typeof(bool));
                AddColumn("FileUpdatedOn", typeof(DateTime));
            }

            /// <summary>
            /// Returns the DataColumn object itself, not a cell value; no other column in this
            /// DataSet has such an accessor.
            /// </summary>
            public DataColumn RelativeSourceFilenameColumn
            {
                get { return Columns["RelativeSourceFilename"]; }
            }

            /// <summary>
            /// Takes the parent Deployment row rather than its ID and reads DeploymentID from it.
            /// With a null parent the ?. operator yields null, so null goes in the DeploymentID
            /// position. Example: a parent whose DeploymentID is 12 gives AddRow(null, 12,
            /// DeploymentCheckTypeID, Title, ...), and the new row is tied to that parent through
            /// FK_Deployment_DeploymentFile.
            /// </summary>
            public DeploymentFileRow AddDeploymentFileRow(DeploymentRow parentDeploymentRowByFK_Deployment_DeploymentFile, long DeploymentCheckTypeID, string Title, string Description, string RelativeSourceFilename, string RelativeDestinationFilename, long FileLength, DateTime FileCreatedOn, string FileChecksum, string FileVersion, bool IsCompressed, bool IsLaunchFile, bool IsActive, bool IsDigitallySigned, DateTime FileUpdatedOn)
            {
                return AddRow(null, parentDeploymentRowByFK_Deployment_DeploymentFile?.DeploymentID, DeploymentCheckTypeID, Title, Description, RelativeSourceFilename, RelativeDestinationFilename, FileLength, FileCreatedOn, FileChecksum, FileVersion, IsCompressed, IsLaunchFile, IsActive, IsDigitallySigned, FileUpdatedOn);
            }
        }

        /// <summary>
        /// Link table with no identity column: each row pairs a DeploymentFileID with a
        /// PermissionKey, so AddRow starts directly with the file key.
        /// </summary>
        [Serializable]
        public class DeploymentFilePermissionDataTable : TypedTable<DeploymentFilePermissionRow>
        {
            public DeploymentFilePermissionDataTable() : base("DeploymentFilePermission")
            {
                AddColumn("DeploymentFileID", typeof(long));
                AddColumn("PermissionKey", typeof(string));
            }

            /// <summary>
            /// Example: a file row with DeploymentFileID 7 and the key "X" gives AddRow(7, "X"); a
            /// null file passes null in the file key position.
            /// </summary>
            public DeploymentFilePermissionRow AddDeploymentFilePermissionRow(DeploymentFileRow parentDeploymentFileRowByFK_DeploymentFile_DeploymentFilePermission, string PermissionKey)
            {
                return AddRow(parentDeploymentFileRowByFK_DeploymentFile_DeploymentFilePermission?.DeploymentFileID, PermissionKey);
            }
        }

        /// <summary>
        /// Same shape as the file permission table, but it pairs a file with a numeric ProfileID.
        /// </summary>
        [Serializable]
        public class DeploymentFileProfileDataTable : TypedTable<DeploymentFileProfileRow>
        {
            public DeploymentFileProfileDataTable() : base("DeploymentFileProfile")
            {
                AddColumn("DeploymentFileID", typeof(long));
                AddColumn("ProfileID", typeof(long));
            }

            public DeploymentFileProfileRow AddDeploymentFileProfileRow(DeploymentFileRow parentDeploymentFileRowByFK_DeploymentFile_DeploymentFileProfile, long ProfileID)
            {
                return AddRow(parentDeploymentFileRowByFK_DeploymentFile_DeploymentFileProfile?.DeploymentFileID, ProfileID);
            }
        }

        /// <summary>
        /// Permission list for the whole deployment: DeploymentID plus PermissionKey, with no
        /// identity column, so AddRow starts with the parent's DeploymentID.
        /// </summary>
        [Serializable]
        public class DeploymentPermissionDataTable : TypedTable<DeploymentPermissionRow>
        {
            public DeploymentPermissionDataTable() : base("DeploymentPermission")
            {
                AddColumn("DeploymentID", typeof(long));
                AddColumn("PermissionKey", typeof(string));
            }

            public DeploymentPermissionRow AddDeploymentPermissionRow(DeploymentRow parentDeploymentRowByFK_Deployment_DeploymentPermission, string PermissionKey)
            {
                return AddRow(parentDeploymentRowByFK_Deployment_DeploymentPermission?.DeploymentID, PermissionKey);
            }
        }

        /// <summary>
        /// Profile list for the whole deployment, pairing DeploymentID with a numeric ProfileID;
        /// DeploymentRow has no getter for these children.
        /// </summary>
        [Serializable]
        public class DeploymentProfileDataTable : TypedTable<DeploymentProfileRow>
        {
            public DeploymentProfileDataTable() : base("DeploymentProfile")
            {
                AddColumn("DeploymentID", typeof(long));
                AddColumn("ProfileID", typeof(long));
            }

            public DeploymentProfileRow AddDeploymentProfileRow(DeploymentRow parentDeploymentRowByFK_Deployment_DeploymentProfile, long ProfileID)
            {
                return AddRow(parentDeploymentRowByFK_Deployment_DeploymentProfile?.DeploymentID, ProfileID);
            }
        }

        /// <summary>
        /// Name/value pairs attached to a deployment, both stored as strings and read back through
        /// DeploymentRow.GetDeploymentPropertyRows.
        /// </summary>
        [Serializable]
        public class DeploymentPropertyDataTable : TypedTable<DeploymentPropertyRow>
        {
            public DeploymentPropertyDataTable() : base("DeploymentProperty")
            {
                AddColumn("DeploymentID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
            }

            public DeploymentPropertyRow AddDeploymentPropertyRow(DeploymentRow parentDeploymentRowByFK_Deployment_DeploymentProperty, string PropertyName, string PropertyValue)
            {
                return AddRow(parentDeploymentRowByFK_Deployment_DeploymentProperty?.DeploymentID, PropertyName, PropertyValue);
            }
        }

        /// <summary>
        /// Script rows for a deployment. After DeploymentID come eight columns: Unnamed3 is an int,
        /// Unnamed7 and Unnamed8 are bools, and the rest are strings.
        /// </summary>
        [Serializable]
        public class DeploymentScriptDataTable : TypedTable<DeploymentScriptRow>
        {
            public DeploymentScriptDataTable() : base("DeploymentScript")
            {
                AddColumn("DeploymentID", typeof(long));
                AddColumn("Unnamed1", typeof(string));
                AddColumn("Unnamed2", typeof(string));
                AddColumn("Unnamed3", typeof(int));
                AddColumn("Unnamed4", typeof(string));
                AddColumn("Unnamed5", typeof(string));
                AddColumn("Unnamed6", typeof(string));
                AddColumn("Unnamed7", typeof(bool));
                AddColumn("Unnamed8", typeof(bool));
            }

            /// <summary>
            /// The eight values follow DeploymentID in declaration order. Because five of them are
            /// strings, swapping two string arguments stores each in the other's column without any
            /// error.
            /// </summary>
            public DeploymentScriptRow AddDeploymentScriptRow(DeploymentRow parentDeploymentRowByFK_Deployment_DeploymentScript, string Unnamed1, string Unnamed2, int Unnamed3, string Unnamed4, string Unnamed5, string Unnamed6, bool Unnamed7, bool Unnamed8)
            {
                return AddRow(parentDeploymentRowByFK_Deployment_DeploymentScript?.DeploymentID, Unnamed1, Unnamed2, Unnamed3, Unnamed4, Unnamed5, Unnamed6, Unnamed7, Unnamed8);
            }
        }

        /// <summary>
        /// IIS target specs for a deployment. Like DeploymentFile, this table has its own key,
        /// DeploymentServerSpecID, declared by AddIdentity, so AddRow again begins with null.
        /// </summary>
        [Serializable]
        public class DeploymentServerSpecDataTable : TypedTable<DeploymentServerSpecRow>
        {
            public DeploymentServerSpecDataTable() : base("DeploymentServerSpec")
            {
                AddIdentity("DeploymentServerSpecID");
                AddColumn("DeploymentID", typeof(long));
                AddColumn("IISServerName", typeof(string));
                AddColumn("IISSiteName", typeof(string));
                AddColumn("IISApplicationName", typeof(string));
                AddColumn("IISApplicationPoolName", typeof(string));
                AddColumn("Unnamed1", typeof(string));
                AddColumn("Unnamed2", typeof(string));
                AddColumn("Unnamed3", typeof(string));
                AddColumn("Unnamed4", typeof(string));
                AddColumn("Unnamed5", typeof(string));
            }

            /// <summary>
            /// The leading null fills the DeploymentServerSpecID position and the parent's
            /// DeploymentID comes second; the four IIS names and five Unnamed strings follow in
            /// column order.
            /// </summary>
            public DeploymentServerSpecRow AddDeploymentServerSpecRow(DeploymentRow parentDeploymentRowByFK_Deployment_DeploymentServerSpec, string IISServerName, string IISSiteName, string IISApplicationName, string IISApplicationPoolName, string Unnamed1, string Unnamed2, string Unnamed3, string Unnamed4, string Unnamed5)
            {
                return AddRow(null, parentDeploymentRowByFK_Deployment_DeploymentServerSpec?.DeploymentID, IISServerName, IISSiteName, IISApplicationName, IISApplicationPoolName, Unnamed1, Unnamed2, Unnamed3, Unnamed4, Unnamed5);
            }
        }

        /// <summary>
        /// Typed access to a header row. Each property reads or writes its cell by column name
        /// through Get and Set, so those strings must match the names declared in
        /// DeploymentDataTable. DeploymentStageID, Version and the Unnamed columns have no property
        /// here.
        /// </summary>
        public class DeploymentRow : TypedRow
        {
            public DeploymentRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// DeploymentID is the parent column of the six relations that start at Deployment.
            /// Changing it through this setter cascades the new value to those child rows under the
            /// default relation rules.
            /// </summary>
            public long DeploymentID
            {
                get { return Get<long>("DeploymentID"); }
                set { Set("DeploymentID", value); }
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

            public string RootPath
            {
                get { return Get<string>("RootPath"); }
                set { Set("RootPath", value); }
            }

            public DateTime ReleaseDate
            {
                get { return Get<DateTime>("ReleaseDate"); }
                set { Set("ReleaseDate", value); }
            }

            public DateTime CreatedOn
            {
                get { return Get<DateTime>("CreatedOn"); }
                set { Set("CreatedOn", value); }
            }

            public string CreatedBy
            {
                get { return Get<string>("CreatedBy"); }
                set { Set("CreatedBy", value); }
            }

            public DateTime ModifiedOn
            {
                get { return Get<DateTime>("ModifiedOn"); }
                set { Set("ModifiedOn", value); }
            }

            public string ModifiedBy
            {
                get { return Get<string>("ModifiedBy"); }
                set { Set("ModifiedBy", value); }
            }

            /// <summary>
            /// The only member for CurrentBuild: it clears the cell by passing null to Set, and no
            /// getter exists for the column.
            /// </summary>
            public void SetCurrentBuildNull()
            {
                Set("CurrentBuild", null);
            }

            /// <summary>
            /// Child rows come through the relation named FK_Deployment_DeploymentFile, which must
            /// match the name registered in InitializeDerivedDataSet. Files and properties are the
            /// only children with getters on this row.
            /// </summary>
            public DeploymentFileRow[] GetDeploymentFileRows()
            {
                return Children<DeploymentFileRow>("FK_Deployment_DeploymentFile");
            }

            public DeploymentPropertyRow[] GetDeploymentPropertyRows()
            {
                return Children<DeploymentPropertyRow>("FK_Deployment_DeploymentProperty");
            }
        }

        /// <summary>
        /// Typed access to a file row. IsLaunchFile and IsDigitallySigned have no property here and
        /// are filled in through AddDeploymentFileRow.
        /// </summary>
        public class DeploymentFileRow : TypedRow
        {
            public DeploymentFileRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Parent column for the file permission and file profile relations, so a changed value
            /// cascades to those rows.
            /// </summary>
            public long DeploymentFileID
            {
                get { return Get<long>("DeploymentFileID"); }
                set { Set("DeploymentFileID", value); }
            }

            /// <summary>
            /// Setting this moves the file to another Deployment row. While constraints are
            /// enforced, the new value must already exist as a DeploymentID in the Deployment
            /// table.
            /// </summary>
            public long DeploymentID
            {
                get { return Get<long>("DeploymentID"); }
                set { Set("DeploymentID", value); }
            }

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

            public string FileVersion
            {
                get { return Get<string>("FileVersion"); }
                set { Set("FileVersion", value); }
            }

            public bool IsCompressed
            {
                get { return Get<bool>("IsCompressed"); }
                set { Set("IsCompressed", value); }
            }

            public bool IsActive
            {
                get { return Get<bool>("IsActive"); }
                set { Set("IsActive", value); }
            }

            public DateTime FileUpdatedOn
            {
                get { return Get<DateTime>("FileUpdatedOn"); }
                set { Set("FileUpdatedOn", value); }
            }

            /// <summary>
            /// Looks up the owning header row through the relation named
            /// FK_Deployment_DeploymentFile.
            /// </summary>
            public DeploymentRow DeploymentRow
            {
                get { return Parent<DeploymentRow>("FK_Deployment_DeploymentFile"); }
            }

            /// <summary>
            /// Returns this file's permission rows only; its profile rows have no getter on this
            /// class.
            /// </summary>
            public DeploymentFilePermissionRow[] GetDeploymentFilePermissionRows()
            {
                return Children<DeploymentFilePermissionRow>("FK_DeploymentFile_DeploymentFilePermission");
            }
        }

        /// <summary>
        /// No properties: the DeploymentFileID and PermissionKey cells are filled in through
        /// AddDeploymentFilePermissionRow.
        /// </summary>
        public class DeploymentFilePermissionRow : TypedRow
        {
            public DeploymentFilePermissionRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        /// <summary>
        /// No properties: the DeploymentFileID and ProfileID cells are filled in through
        /// AddDeploymentFileProfileRow.
        /// </summary>
        public class DeploymentFileProfileRow : TypedRow
        {
            public DeploymentFileProfileRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        /// <summary>
        /// Only PermissionKey has a property; DeploymentID is filled in through
        /// AddDeploymentPermissionRow.
        /// </summary>
        public class DeploymentPermissionRow : TypedRow
        {
            public DeploymentPermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }
        }

        /// <summary>
        /// Only ProfileID has a property; the owning DeploymentID is filled in through
        /// AddDeploymentProfileRow.
        /// </summary>
        public class DeploymentProfileRow : TypedRow
        {
            public DeploymentProfileRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }
        }

        /// <summary>
        /// Exposes the name and value of one property pair; the owning DeploymentID has no property
        /// here.
        /// </summary>
        public class DeploymentPropertyRow : TypedRow
        {
            public DeploymentPropertyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PropertyName
            {
                get { return Get<string>("PropertyName"); }
                set { Set("PropertyName", value); }
            }

            public string PropertyValue
            {
                get { return Get<string>("PropertyValue"); }
                set { Set("PropertyValue", value); }
            }
        }

        /// <summary>
        /// No properties: all script cells are filled in through AddDeploymentScriptRow.
        /// </summary>
        public class DeploymentScriptRow : TypedRow
        {
            public DeploymentScriptRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        /// <summary>
        /// Typed access to an IIS spec row. IISServerName can be tested for null but has no
        /// Set...Null method, while the other three IIS names can be both tested and cleared. The
        /// Unnamed columns and DeploymentID have no member here.
        /// </summary>
        public class DeploymentServerSpecRow : TypedRow
        {
            public DeploymentServerSpecRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DeploymentServerSpecID
            {
                get { return Get<long>("DeploymentServerSpecID"); }
                set { Set("DeploymentServerSpecID", value); }
            }

            public string IISServerName
            {
                get { return Get<string>("IISServerName"); }
                set { Set("IISServerName", value); }
            }

            public string IISSiteName
            {
                get { return Get<string>("IISSiteName"); }
                set { Set("IISSiteName", value); }
            }

            public string IISApplicationName
            {
                get { return Get<string>("IISApplicationName"); }
                set { Set("IISApplicationName", value); }
            }

            public string IISApplicationPoolName
            {
                get { return Get<string>("IISApplicationPoolName"); }
                set { Set("IISApplicationPoolName", value); }
            }

            /// <summary>
            /// Lets callers test for an empty cell before reading IISServerName through its
            /// property.
            /// </summary>
            public bool IsIISServerNameNull()
            {
                return IsNull("IISServerName");
            }

            public bool IsIISSiteNameNull()
            {
                return IsNull("IISSiteName");
            }

            /// <summary>
            /// Clears the cell by passing null to Set, the same way SetCurrentBuildNull does on the
            /// header row.
            /// </summary>
            public void SetIISSiteNameNull()
            {
                Set("IISSiteName", null);
            }

            public bool IsIISApplicationNameNull()
            {
                return IsNull("IISApplicationName");
            }

            public void SetIISApplicationNameNull()
            {
                Set("IISApplicationName", null);
            }

            public bool IsIISApplicationPoolNameNull()
            {
                return IsNull("IISApplicationPoolName");
            }

            public void SetIISApplicationPoolNameNull()
            {
                Set("IISApplicationPoolName", null);
            }

            /// <summary>
            /// Owning header row, found through the relation named
            /// FK_Deployment_DeploymentServerSpec.
            /// </summary>
            public DeploymentRow DeploymentRow
            {
                get { return Parent<DeploymentRow>("FK_Deployment_DeploymentServerSpec"); }
            }
        }
    }
}

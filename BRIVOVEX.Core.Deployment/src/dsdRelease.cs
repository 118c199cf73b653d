/*
 * Holds one release in a DataSet: a Release header keyed by the string ReleaseKey, and four child
 * tables for lookups, permissions, deployment links and module links, each tied to it by
 * ReleaseKey through a named relation. The public constructor adds all five tables before the
 * relations, because the relations reach columns through the typed table properties. Each
 * Add...Row method takes the parent Release row and copies its ReleaseKey into the child, and
 * ReleaseRow returns each kind of child through the matching relation name. Deployment links carry
 * a DeploymentID that no relation in this DataSet checks, plus a PushOrder number.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// One release being edited (ReleaseData.Data): header, lookups, permissions, and its links to deployments and modules.
    /// </summary>
    [Serializable]
    public class dsdRelease : DataSet
    {
        /// <summary>
        /// Same default as the deployment DataSets: the schema goes out with serialized data unless
        /// a caller sets another mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdRelease()
        {
            InitializeDerivedDataSet();
        }

        /// <summary>
        /// Used on deserialization; ConstructSchema is passed as false, and the body adds no tables
        /// itself.
        /// </summary>
        protected dsdRelease(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // The DataSet's name, used by DataSet, for example, as the root element when written
            // as XML.
            DataSetName = "dsdRelease";
            Tables.Add(new ReleaseDataTable());
            Tables.Add(new ReleaseLookupDataTable());
            Tables.Add(new ReleasePermissionDataTable());
            Tables.Add(new ReleaseDeploymentLinkDataTable());
            Tables.Add(new ReleaseModuleLinkDataTable());
            // ReleaseKey is the parent column of all four relations and so becomes unique: two
            // Release rows with the same key are rejected while constraints are enforced. Deleting
            // or rekeying a Release row cascades to all four child tables under the default rules.
            Relations.Add("FK_Release_ReleaseLookup", Release.Columns["ReleaseKey"], ReleaseLookup.Columns["ReleaseKey"]);
            Relations.Add("FK_Release_ReleasePermission", Release.Columns["ReleaseKey"], ReleasePermission.Columns["ReleaseKey"]);
            Relations.Add("FK_Release_ReleaseDeploymentLink", Release.Columns["ReleaseKey"], ReleaseDeploymentLink.Columns["ReleaseKey"]);
            Relations.Add("FK_Release_ReleaseModuleLink", Release.Columns["ReleaseKey"], ReleaseModuleLink.Columns["ReleaseKey"]);
        }

        /// <summary>
        /// Looks the table up by name and casts it; the name must match the one its constructor
        /// passes to the base class, or the property returns null.
        /// </summary>
        public ReleaseDataTable Release
        {
            get { return (ReleaseDataTable)Tables["Release"]; }
        }

        public ReleaseLookupDataTable ReleaseLookup
        {
            get { return (ReleaseLookupDataTable)Tables["ReleaseLookup"]; }
        }

        public ReleasePermissionDataTable ReleasePermission
        {
            get { return (ReleasePermissionDataTable)Tables["ReleasePermission"]; }
        }

        public ReleaseDeploymentLinkDataTable ReleaseDeploymentLink
        {
            get { return (ReleaseDeploymentLinkDataTable)Tables["ReleaseDeploymentLink"]; }
        }

        public ReleaseModuleLinkDataTable ReleaseModuleLink
        {
            get { return (ReleaseModuleLinkDataTable)Tables["ReleaseModuleLink"]; }
        }

        [Serializable]
        public class ReleaseDataTable : TypedTable<ReleaseRow>
        {
            public ReleaseDataTable() : base("Release")
            {
                // ReleaseKey is a string the caller supplies, not an identity column.
                // AddReleaseRow passes it first, so the caller must choose a key no other release
                // uses.
                AddColumn("ReleaseKey", typeof(string), true);
                AddColumn("Name", typeof(string));
                AddColumn("IsActive", typeof(bool));
                AddColumn("Unnamed1", typeof(bool));
            }

            /// <summary>
            /// Example: AddReleaseRow("R1", "Name", true, false) passes the four values straight to
            /// AddRow in column order.
            /// </summary>
            public ReleaseRow AddReleaseRow(string ReleaseKey, string Name, bool IsActive, bool Unnamed1)
            {
                return AddRow(ReleaseKey, Name, IsActive, Unnamed1);
            }
        }

        [Serializable]
        public class ReleaseLookupDataTable : TypedTable<ReleaseLookupRow>
        {
            public ReleaseLookupDataTable() : base("ReleaseLookup")
            {
                AddColumn("ReleaseKey", typeof(string));
                AddColumn("LookupName", typeof(string));
                AddColumn("LookupValue", typeof(string));
            }

            /// <summary>
            /// The parent's ReleaseKey goes first; a null parent puts null in the ReleaseKey
            /// position.
            /// </summary>
            public ReleaseLookupRow AddReleaseLookupRow(ReleaseRow parentReleaseRowByFK_Release_ReleaseLookup, string LookupName, string LookupValue)
            {
                return AddRow(parentReleaseRowByFK_Release_ReleaseLookup?.ReleaseKey, LookupName, LookupValue);
            }
        }

        [Serializable]
        public class ReleasePermissionDataTable : TypedTable<ReleasePermissionRow>
        {
            public ReleasePermissionDataTable() : base("ReleasePermission")
            {
                AddColumn("ReleaseKey", typeof(string));
                AddColumn("PermissionKey", typeof(string));
            }

            public ReleasePermissionRow AddReleasePermissionRow(ReleaseRow parentReleaseRowByFK_Release_ReleasePermission, string PermissionKey)
            {
                return AddRow(parentReleaseRowByFK_Release_ReleasePermission?.ReleaseKey, PermissionKey);
            }
        }

        /// <summary>
        /// Links the release to deployments by DeploymentID. PushOrder is an int stored as given,
        /// and this code neither sorts nor checks it.
        /// </summary>
        [Serializable]
        public class ReleaseDeploymentLinkDataTable : TypedTable<ReleaseDeploymentLinkRow>
        {
            public ReleaseDeploymentLinkDataTable() : base("ReleaseDeploymentLink")
            {
                AddColumn("ReleaseKey", typeof(string));
                AddColumn("DeploymentID", typeof(long));
                AddColumn("PushOrder", typeof(int));
            }

            /// <summary>
            /// Example: a parent with ReleaseKey "R1", DeploymentID 12 and PushOrder 2 give
            /// AddRow("R1", 12, 2).
            /// </summary>
            public ReleaseDeploymentLinkRow AddReleaseDeploymentLinkRow(ReleaseRow parentReleaseRowByFK_Release_ReleaseDeploymentLink, long DeploymentID, int PushOrder)
            {
                return AddRow(parentReleaseRowByFK_Release_ReleaseDeploymentLink?.ReleaseKey, DeploymentID, PushOrder);
            }
        }

        [Serializable]
        public class ReleaseModuleLinkDataTable : TypedTable<ReleaseModuleLinkRow>
        {
            /// <summary>
            /// ModuleKey precedes ReleaseKey in this table, the reverse of the other child tables,
            /// and the Add method keeps that order.
            /// </summary>
            public ReleaseModuleLinkDataTable() : base("ReleaseModuleLink")
            {
                AddColumn("ModuleKey", typeof(string));
                AddColumn("ReleaseKey", typeof(string));
            }

            /// <summary>
            /// Because of the column order, the module key is the first argument and the parent's
            /// ReleaseKey the second.
            /// </summary>
            public ReleaseModuleLinkRow AddReleaseModuleLinkRow(string ModuleKey, ReleaseRow parentReleaseRowByFK_Release_ReleaseModuleLink)
            {
                return AddRow(ModuleKey, parentReleaseRowByFK_Release_ReleaseModuleLink?.ReleaseKey);
            }
        }

        /// <summary>
        /// Only ReleaseKey and Name have properties; IsActive and Unnamed1 are filled in only
        /// through AddReleaseRow.
        /// </summary>
        public class ReleaseRow : TypedRow
        {
            public ReleaseRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// A new key cascades to the lookup, permission, deployment link and module link rows
            /// under the default relation rules, and it must not equal another release's key.
            /// </summary>
            public string ReleaseKey
            {
                get { return Get<string>("ReleaseKey"); }
                set { Set("ReleaseKey", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            /// <summary>
            /// Each getter returns children through the relation name registered in
            /// InitializeDerivedDataSet; renaming a relation there without changing these strings
            /// breaks the getters.
            /// </summary>
            public ReleaseLookupRow[] GetReleaseLookupRows()
            {
                return Children<ReleaseLookupRow>("FK_Release_ReleaseLookup");
            }

            public ReleasePermissionRow[] GetReleasePermissionRows()
            {
                return Children<ReleasePermissionRow>("FK_Release_ReleasePermission");
            }

            public ReleaseDeploymentLinkRow[] GetReleaseDeploymentLinkRows()
            {
                return Children<ReleaseDeploymentLinkRow>("FK_Release_ReleaseDeploymentLink");
            }

            public ReleaseModuleLinkRow[] GetReleaseModuleLinkRows()
            {
                return Children<ReleaseModuleLinkRow>("FK_Release_ReleaseModuleLink");
            }
        }

        /// <summary>
        /// Exposes the lookup name and value; the owning ReleaseKey has no property here.
        /// </summary>
        public class ReleaseLookupRow : TypedRow
        {
            public ReleaseLookupRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string LookupName
            {
                get { return Get<string>("LookupName"); }
                set { Set("LookupName", value); }
            }

            public string LookupValue
            {
                get { return Get<string>("LookupValue"); }
                set { Set("LookupValue", value); }
            }
        }

        public class ReleasePermissionRow : TypedRow
        {
            public ReleasePermissionRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string PermissionKey
            {
                get { return Get<string>("PermissionKey"); }
                set { Set("PermissionKey", value); }
            }
        }

        /// <summary>
        /// Has no property for ReleaseKey, so a link's release is reached only from the ReleaseRow
        /// side through GetReleaseDeploymentLinkRows.
        /// </summary>
        public class ReleaseDeploymentLinkRow : TypedRow
        {
            public ReleaseDeploymentLinkRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long DeploymentID
            {
                get { return Get<long>("DeploymentID"); }
                set { Set("DeploymentID", value); }
            }

            public int PushOrder
            {
                get { return Get<int>("PushOrder"); }
                set { Set("PushOrder", value); }
            }
        }

        /// <summary>
        /// Only ModuleKey has a property; the release side is reached from
        /// ReleaseRow.GetReleaseModuleLinkRows.
        /// </summary>
        public class ReleaseModuleLinkRow : TypedRow
        {
            public ReleaseModuleLinkRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ModuleKey
            {
                get { return Get<string>("ModuleKey"); }
                set { Set("ModuleKey", value); }
            }
        }
    }
}

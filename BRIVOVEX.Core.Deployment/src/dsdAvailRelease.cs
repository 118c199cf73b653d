/*
 * A typed DataSet of releases, deployments, the links between them and each deployment's
 * name/value properties. Release and Deployment each relate to ReleaseDeploymentLink, which makes
 * it a many-to-many join: a release reaches its deployments through its link rows and each link's
 * parent deployment. A third relation gives each deployment its property rows. Columns are
 * declared in the table classes and read by name in the row classes through the TypedTable and
 * TypedRow bases.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// The releases a user may start (IDeployment3.GetAvailableReleases), with their deployments and deployment properties.
    /// </summary>
    [Serializable]
    public class dsdAvailRelease : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdAvailRelease()
        {
            // Builds the four tables and three relations up front, so every instance made this way
            // is ready to receive data.
            InitializeDerivedDataSet();
        }

        protected dsdAvailRelease(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdAvailRelease";
            Tables.Add(new ReleaseDataTable());
            Tables.Add(new DeploymentDataTable());
            Tables.Add(new ReleaseDeploymentLinkDataTable());
            Tables.Add(new DeploymentPropertyDataTable());
            // Releases are identified by a string ReleaseKey, not a numeric id; the link table's
            // ReleaseKey is the child column of this relation.
            Relations.Add("FK_Release_ReleaseDeploymentLink", Release.Columns["ReleaseKey"], ReleaseDeploymentLink.Columns["ReleaseKey"]);
            // With both relations in place a deployment may appear under several releases and a
            // release may list several deployments, each pairing stored as one link row.
            Relations.Add("FK_Deployment_ReleaseDeploymentLink", Deployment.Columns["DeploymentID"], ReleaseDeploymentLink.Columns["DeploymentID"]);
            // Property rows have no id of their own; a deployment's settings are the
            // PropertyName/PropertyValue pairs reached through this relation.
            Relations.Add("FK_Deployment_DeploymentProperty", Deployment.Columns["DeploymentID"], DeploymentProperty.Columns["DeploymentID"]);
        }

        public ReleaseDataTable Release
        {
            get { return (ReleaseDataTable)Tables["Release"]; }
        }

        public DeploymentDataTable Deployment
        {
            get { return (DeploymentDataTable)Tables["Deployment"]; }
        }

        public ReleaseDeploymentLinkDataTable ReleaseDeploymentLink
        {
            get { return (ReleaseDeploymentLinkDataTable)Tables["ReleaseDeploymentLink"]; }
        }

        public DeploymentPropertyDataTable DeploymentProperty
        {
            get { return (DeploymentPropertyDataTable)Tables["DeploymentProperty"]; }
        }

        [Serializable]
        public class ReleaseDataTable : TypedTable<ReleaseRow>
        {
            public ReleaseDataTable() : base("Release")
            {
                AddColumn("ReleaseKey", typeof(string), true);
            }
        }

        [Serializable]
        public class DeploymentDataTable : TypedTable<DeploymentRow>
        {
            public DeploymentDataTable() : base("Deployment")
            {
                AddColumn("DeploymentID", typeof(long), true);
                AddColumn("Name", typeof(string));
                // This Deployment table holds only id, name and stage, fewer columns than the
                // Deployment table of the same name in dsdAvailDeployments3.
                AddColumn("DeploymentStageID", typeof(long));
            }
        }

        [Serializable]
        public class ReleaseDeploymentLinkDataTable : TypedTable<ReleaseDeploymentLinkRow>
        {
            public ReleaseDeploymentLinkDataTable() : base("ReleaseDeploymentLink")
            {
                AddColumn("ReleaseKey", typeof(string));
                AddColumn("DeploymentID", typeof(long));
            }
        }

        [Serializable]
        public class DeploymentPropertyDataTable : TypedTable<DeploymentPropertyRow>
        {
            public DeploymentPropertyDataTable() : base("DeploymentProperty")
            {
                AddColumn("DeploymentID", typeof(long));
                AddColumn("PropertyName", typeof(string));
                AddColumn("PropertyValue", typeof(string));
            }
        }

        public class ReleaseRow : TypedRow
        {
            public ReleaseRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string ReleaseKey
            {
                get { return Get<string>("ReleaseKey"); }
                set { Set("ReleaseKey", value); }
            }

            /// <summary>
            /// For a release keyed "R1" this returns its link rows; each link's DeploymentRow then
            /// gives the deployment, and its GetDeploymentPropertyRows lists that deployment's
            /// settings.
            /// </summary>
            public ReleaseDeploymentLinkRow[] GetReleaseDeploymentLinkRows()
            {
                return Children<ReleaseDeploymentLinkRow>("FK_Release_ReleaseDeploymentLink");
            }
        }

        public class DeploymentRow : TypedRow
        {
            public DeploymentRow(DataRowBuilder builder) : base(builder)
            {
            }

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

            public long DeploymentStageID
            {
                get { return Get<long>("DeploymentStageID"); }
                set { Set("DeploymentStageID", value); }
            }

            public DeploymentPropertyRow[] GetDeploymentPropertyRows()
            {
                return Children<DeploymentPropertyRow>("FK_Deployment_DeploymentProperty");
            }
        }

        public class ReleaseDeploymentLinkRow : TypedRow
        {
            public ReleaseDeploymentLinkRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Only DeploymentID has a property; the release side of a link is reached from
            /// ReleaseRow.
            /// </summary>
            public long DeploymentID
            {
                get { return Get<long>("DeploymentID"); }
                set { Set("DeploymentID", value); }
            }

            public DeploymentRow DeploymentRow
            {
                // Follows the deployment-to-link relation upward to the deployment this link
                // points at.
                get { return Parent<DeploymentRow>("FK_Deployment_ReleaseDeploymentLink"); }
            }
        }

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
                // Values are plain strings, and any typing or parsing of them is left to callers.
                get { return Get<string>("PropertyValue"); }
                set { Set("PropertyValue", value); }
            }
        }
    }
}

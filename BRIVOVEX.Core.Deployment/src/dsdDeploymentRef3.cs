/*
 * Holds two lookup lists for the deployment editor: deployment stages and file check types, each
 * an ID column with a Title. The public constructor adds both tables and registers no relations,
 * so nothing in this DataSet ties these IDs to the DeploymentStageID or DeploymentCheckTypeID
 * values stored elsewhere.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Deployment
{
    /// <summary>
    /// Reference lists of the deployment editor (IDeployment3.GetReferenceData): deployment stages and file check types, each with a Title to show.
    /// </summary>
    [Serializable]
    public class dsdDeploymentRef3 : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Adds both tables, which the two properties below then find by these table names.
        /// </summary>
        public dsdDeploymentRef3()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDeploymentRef3(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        protected override void InitializeDerivedDataSet()
        {
            // The DataSet's name, used by DataSet, for example, as the root element when the data
            // is written as XML.
            DataSetName = "dsdDeploymentRef3";
            Tables.Add(new DeploymentStageDataTable());
            Tables.Add(new DeploymentCheckTypeDataTable());
        }

        public DeploymentStageDataTable DeploymentStage
        {
            get { return (DeploymentStageDataTable)Tables["DeploymentStage"]; }
        }

        public DeploymentCheckTypeDataTable DeploymentCheckType
        {
            get { return (DeploymentCheckTypeDataTable)Tables["DeploymentCheckType"]; }
        }

        [Serializable]
        public class DeploymentStageDataTable : TypedTable<DeploymentStageRow>
        {
            public DeploymentStageDataTable() : base("DeploymentStage")
            {
                // The ID column takes true as a third argument, the same form dsdRelease uses for
                // ReleaseKey.
                AddColumn("DeploymentStageID", typeof(long), true);
                AddColumn("Title", typeof(string));
            }
        }

        [Serializable]
        public class DeploymentCheckTypeDataTable : TypedTable<DeploymentCheckTypeRow>
        {
            public DeploymentCheckTypeDataTable() : base("DeploymentCheckType")
            {
                AddColumn("DeploymentCheckTypeID", typeof(long), true);
                AddColumn("Title", typeof(string));
            }
        }

        /// <summary>
        /// No properties of its own, so neither the stage ID nor its Title has a typed accessor
        /// here.
        /// </summary>
        public class DeploymentStageRow : TypedRow
        {
            public DeploymentStageRow(DataRowBuilder builder) : base(builder)
            {
            }
        }

        public class DeploymentCheckTypeRow : TypedRow
        {
            public DeploymentCheckTypeRow(DataRowBuilder builder) : base(builder)
            {
            }
        }
    }
}

/*
 * Defines a three-level typed DataSet for the test editor: TEST_Parent rows own TEST_Child rows
 * through ParentID, and TEST_Child rows own TEST_GrandChild rows through ChildID. Each table
 * starts with an identity column. The child and grandchild tables have Add helpers that put null
 * in the identity slot and copy the parent's ID. Because the relations cascade, deleting a parent
 * also removes its children and, through them, their grandchildren.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Test.TestEditor
{
    /// <summary>
    /// The test editor's sample data: parents, their children and the children's children.
    /// </summary>
    [Serializable]
    public class dsdTest : DataSet
    {
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        public dsdTest()
        {
            InitializeDerivedDataSet();
        }

        protected dsdTest(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Both relations are added after all three tables, because each one reads its columns
        /// through the typed properties, which return null until their table is added. ParentID and
        /// ChildID become unique in their own tables, and foreign key constraints with cascade
        /// rules are created on the child columns.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdTest";
            Tables.Add(new TEST_ParentDataTable());
            Tables.Add(new TEST_ChildDataTable());
            Tables.Add(new TEST_GrandChildDataTable());
            Relations.Add("FK_TEST_Child_TEST_Parent", TEST_Parent.Columns["ParentID"], TEST_Child.Columns["ParentID"]);
            Relations.Add("FK_TEST_GrandChild_TEST_Child", TEST_Child.Columns["ChildID"], TEST_GrandChild.Columns["ChildID"]);
        }

        public TEST_ParentDataTable TEST_Parent
        {
            get { return (TEST_ParentDataTable)Tables["TEST_Parent"]; }
        }

        public TEST_ChildDataTable TEST_Child
        {
            get { return (TEST_ChildDataTable)Tables["TEST_Child"]; }
        }

        public TEST_GrandChildDataTable TEST_GrandChild
        {
            get { return (TEST_GrandChildDataTable)Tables["TEST_GrandChild"]; }
        }

        [Serializable]
        public class TEST_ParentDataTable : TypedTable<TEST_ParentRow>
        {
            public TEST_ParentDataTable() : base("TEST_Parent")
            {
                AddIdentity("ParentID");
                AddColumn("TestString", typeof(string));
                AddColumn("TestDateTime", typeof(DateTime));
                AddColumn("TestBoolean", typeof(bool));
                AddColumn("ProfileID", typeof(long));
            }

            /// <summary>
            /// The column indexer returns null if the name no longer matches the one used in the
            /// constructor.
            /// </summary>
            public DataColumn TestDateTimeColumn
            {
                get { return Columns["TestDateTime"]; }
            }

            public DataColumn ProfileIDColumn
            {
                get { return Columns["ProfileID"]; }
            }
        }

        [Serializable]
        public class TEST_ChildDataTable : TypedTable<TEST_ChildRow>
        {
            public TEST_ChildDataTable() : base("TEST_Child")
            {
                AddIdentity("ChildID");
                AddColumn("ParentID", typeof(long));
                AddColumn("Test1", typeof(string));
                AddColumn("Test2", typeof(string));
            }

            public DataColumn Test1Column
            {
                get { return Columns["Test1"]; }
            }

            /// <summary>
            /// Values go in column order: ChildID, ParentID, Test1, Test2, with null in the ChildID
            /// slot and the parent's ParentID read at call time. For example, a parent with
            /// ParentID 3 and the strings "a" and "b" give the values (null, 3, "a", "b").
            /// </summary>
            public TEST_ChildRow AddTEST_ChildRow(TEST_ParentRow parentTEST_ParentRowByFK_TEST_Child_TEST_Parent, string Test1, string Test2)
            {
                return AddRow(null, parentTEST_ParentRowByFK_TEST_Child_TEST_Parent.ParentID, Test1, Test2);
            }
        }

        [Serializable]
        public class TEST_GrandChildDataTable : TypedTable<TEST_GrandChildRow>
        {
            public TEST_GrandChildDataTable() : base("TEST_GrandChild")
            {
                AddIdentity("GrandChildID");
                AddColumn("ChildID", typeof(long));
                AddColumn("Data1", typeof(string));
                AddColumn("Data2", typeof(string));
            }

            /// <summary>
            /// Follows the same pattern one level down: (null, the parent's ChildID, Data1, Data2).
            /// A null parent throws NullReferenceException before AddRow is called.
            /// </summary>
            public TEST_GrandChildRow AddTEST_GrandChildRow(TEST_ChildRow parentTEST_ChildRowByFK_TEST_GrandChild_TEST_Child, string Data1, string Data2)
            {
                return AddRow(null, parentTEST_ChildRowByFK_TEST_GrandChild_TEST_Child.ChildID, Data1, Data2);
            }
        }

        /// <summary>
        /// Only ParentID and TestString have typed properties; the other columns are reached by
        /// name or through the table's column properties.
        /// </summary>
        public class TEST_ParentRow : TypedRow
        {
            public TEST_ParentRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ParentID
            {
                get { return Get<long>("ParentID"); }
                set { Set("ParentID", value); }
            }

            public string TestString
            {
                get { return Get<string>("TestString"); }
                set { Set("TestString", value); }
            }
        }

        public class TEST_ChildRow : TypedRow
        {
            public TEST_ChildRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long ChildID
            {
                get { return Get<long>("ChildID"); }
                set { Set("ChildID", value); }
            }

            public string Test1
            {
                get { return Get<string>("Test1"); }
                set { Set("Test1", value); }
            }
        }

        /// <summary>
        /// Only Data2 has a typed property; GrandChildID, ChildID and Data1 are reached by name.
        /// </summary>
        public class TEST_GrandChildRow : TypedRow
        {
            public TEST_GrandChildRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string Data2
            {
                get { return Get<string>("Data2"); }
                set { Set("Data2", value); }
            }
        }
    }
}

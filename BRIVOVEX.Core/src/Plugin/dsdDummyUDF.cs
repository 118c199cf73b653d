/*
 * Provides a DataSet with one typed table, UDF, whose 100 string columns run from UDF1 to UDF100.
 * The public constructor runs InitializeDerivedDataSet to name the set and add the table, and the
 * UDF property fetches that table back by name. Rows are added through AddUDFRow, which passes one
 * value per column in column order, and are read or changed through the row type, whose properties
 * access each column by its literal name through Get and Set. Column names, AddUDFRow parameters
 * and row properties are three parallel lists of the same 100 names, so a change to one must be
 * made in all three.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Plugin
{
    /// <summary>
    /// Sample ticket UDF values (UDF1 to UDF100) that the plugin XAML preview binds to.
    /// </summary>
    [Serializable]
    public class dsdDummyUDF : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so the 100 column definitions travel with the data whenever the
        /// set is serialized, unless a caller switches the mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Runs InitializeDerivedDataSet, so an instance made here already holds the empty UDF
        /// table before any row is added.
        /// </summary>
        public dsdDummyUDF()
        {
            InitializeDerivedDataSet();
        }

        protected dsdDummyUDF(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// Overrides the base property, whose setter accepts only IncludeSchema, so callers can
        /// store ExcludeSchema as well. The getter returns whatever was last stored.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Adds the only table. All columns come from the UDFDataTable constructor, so the schema
        /// is fixed once this returns.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdDummyUDF";
            Tables.Add(new UDFDataTable());
        }

        /// <summary>
        /// Fetches the table by the name given in its constructor. DataTableCollection returns null
        /// for an unknown name, so the two strings must match or this property yields null.
        /// </summary>
        public UDFDataTable UDF
        {
            get { return (UDFDataTable)Tables["UDF"]; }
        }

        /// <summary>
        /// Declares columns only, with no identity column, key column or find method, so rows are
        /// reached by position, as in UDF[0].
        /// </summary>
        [Serializable]
        public class UDFDataTable : TypedTable<UDFRow>
        {
            public UDFDataTable() : base("UDF")
            {
                // Columns are added in order, so UDFn lands at ordinal n-1: UDF1 at 0 and UDF10 at
                // 9.
                AddColumn("UDF1", typeof(string));
                AddColumn("UDF2", typeof(string));
                AddColumn("UDF3", typeof(string));
                AddColumn("UDF4", typeof(string));
                AddColumn("UDF5", typeof(string));
                AddColumn("UDF6", typeof(string));
                AddColumn("UDF7", typeof(string));
                AddColumn("UDF8", typeof(string));
                AddColumn("UDF9", typeof(string));
                AddColumn("UDF10", typeof(string));
                AddColumn("UDF11", typeof(string));
                AddColumn("UDF12", typeof(string));
                AddColumn("UDF13", typeof(string));
                AddColumn("UDF14", typeof(string));
                AddColumn("UDF15", typeof(string));
                AddColumn("UDF16", typeof(string));
                AddColumn("UDF17", typeof(string));
                AddColumn("UDF18", typeof(string));
                AddColumn("UDF19", typeof(string));
                AddColumn("UDF20", typeof(string));
                AddColumn("UDF21", typeof(string));
                AddColumn("UDF22", typeof(string));
                AddColumn("UDF23", typeof(string));
                AddColumn("UDF24", typeof(string));
                AddColumn("UDF25", typeof(string));
                AddColumn("UDF26", typeof(string));
                AddColumn("UDF27", typeof(string));
                AddColumn("UDF28", typeof(string));
                AddColumn("UDF29", typeof(string));
                AddColumn("UDF30", typeof(string));
                AddColumn("UDF31", typeof(string));
                AddColumn("UDF32", typeof(string));
                AddColumn("UDF33", typeof(string));
                AddColumn("UDF34", typeof(string));
                AddColumn("UDF35", typeof(string));
                AddColumn("UDF36", typeof(string));
                AddColumn("UDF37", typeof(string));
                AddColumn("UDF38", typeof(string));
                AddColumn("UDF39", typeof(string));
                AddColumn("UDF40", typeof(string));
                AddColumn("UDF41", typeof(string));
                AddColumn("UDF42", typeof(string));
                AddColumn("UDF43", typeof(string));
                AddColumn("UDF44", typeof(string));
                AddColumn("UDF45", typeof(string));
                AddColumn("UDF46", typeof(string));
                AddColumn("UDF47", typeof(string));
                AddColumn("UDF48", typeof(string));
                AddColumn("UDF49", typeof(string));
                // UDF50 is the halfway point at ordinal 49, and the remaining 50 columns follow
                // the same pattern.
                AddColumn("UDF50", typeof(string));
                AddColumn("UDF51", typeof(string));
                AddColumn("UDF52", typeof(string));
                AddColumn("UDF53", typeof(string));
                AddColumn("UDF54", typeof(string));
                AddColumn("UDF55", typeof(string));
                AddColumn("UDF56", typeof(string));
                AddColumn("UDF57", typeof(string));
                AddColumn("UDF58", typeof(string));
                AddColumn("UDF59", typeof(string));
                AddColumn("UDF60", typeof(string));
                AddColumn("UDF61", typeof(string));
                AddColumn("UDF62", typeof(string));
                AddColumn("UDF63", typeof(string));
                AddColumn("UDF64", typeof(string));
                AddColumn("UDF65", typeof(string));
                AddColumn("UDF66", typeof(string));
                AddColumn("UDF67", typeof(string));
                AddColumn("UDF68", typeof(string));
                AddColumn("UDF69", typeof(string));
                AddColumn("UDF70", typeof(string));
                AddColumn("UDF71", typeof(string));
                AddColumn("UDF72", typeof(string));
                AddColumn("UDF73", typeof(string));
                AddColumn("UDF74", typeof(string));
                AddColumn("UDF75", typeof(string));
                AddColumn("UDF76", typeof(string));
                AddColumn("UDF77", typeof(string));
                AddColumn("UDF78", typeof(string));
                AddColumn("UDF79", typeof(string));
                AddColumn("UDF80", typeof(string));
                AddColumn("UDF81", typeof(string));
                AddColumn("UDF82", typeof(string));
                AddColumn("UDF83", typeof(string));
                AddColumn("UDF84", typeof(string));
                AddColumn("UDF85", typeof(string));
                AddColumn("UDF86", typeof(string));
                AddColumn("UDF87", typeof(string));
                AddColumn("UDF88", typeof(string));
                AddColumn("UDF89", typeof(string));
                AddColumn("UDF90", typeof(string));
                AddColumn("UDF91", typeof(string));
                AddColumn("UDF92", typeof(string));
                AddColumn("UDF93", typeof(string));
                AddColumn("UDF94", typeof(string));
                AddColumn("UDF95", typeof(string));
                AddColumn("UDF96", typeof(string));
                AddColumn("UDF97", typeof(string));
                AddColumn("UDF98", typeof(string));
                AddColumn("UDF99", typeof(string));
                // UDF100 is the last column, at ordinal 99, which gives the table exactly 100
                // columns.
                AddColumn("UDF100", typeof(string));
            }

            /// <summary>
            /// Takes exactly one argument per column. The values reach AddRow in the same order the
            /// constructor adds the columns, so the kth argument fills UDFk. Reordering the
            /// parameters or the AddColumn calls without changing the other would shift values into
            /// the wrong columns.
            /// </summary>
            public UDFRow AddUDFRow(string UDF1, string UDF2, string UDF3, string UDF4, string UDF5, string UDF6, string UDF7, string UDF8, string UDF9, string UDF10, string UDF11, string UDF12, string UDF13, string UDF14, string UDF15, string UDF16, string UDF17, string UDF18, string UDF19, string UDF20, string UDF21, string UDF22, string UDF23, string UDF24, string UDF25, string UDF26, string UDF27, string UDF28, string UDF29, string UDF30, string UDF31, string UDF32, string UDF33, string UDF34, string UDF35, string UDF36, string UDF37, string UDF38, string UDF39, string UDF40, string UDF41, string UDF42, string UDF43, string UDF44, string UDF45, string UDF46, string UDF47, string UDF48, string UDF49, string UDF50, string UDF51, string UDF52, string UDF53, string UDF54, string UDF55, string UDF56, string UDF57, string UDF58, string UDF59, string UDF60, string UDF61, string UDF62, string UDF63, string UDF64, string UDF65, string UDF66, string UDF67, string UDF68, string UDF69, string UDF70, string UDF71, string UDF72, string UDF73, string UDF74, string UDF75, string UDF76, string UDF77, string UDF78, string UDF79, string UDF80, string UDF81, string UDF82, string UDF83, string UDF84, string UDF85, string UDF86, string UDF87, string UDF88, string UDF89, string UDF90, string UDF91, string UDF92, string UDF93, string UDF94, string UDF95, string UDF96, string UDF97, string UDF98, string UDF99, string UDF100)
            {
                // Passes back the row that AddRow returns, typed as UDFRow through the
                // TypedTable<UDFRow> base.
                return AddRow(UDF1, UDF2, UDF3, UDF4, UDF5, UDF6, UDF7, UDF8, UDF9, UDF10, UDF11, UDF12, UDF13, UDF14, UDF15, UDF16, UDF17, UDF18, UDF19, UDF20, UDF21, UDF22, UDF23, UDF24, UDF25, UDF26, UDF27, UDF28, UDF29, UDF30, UDF31, UDF32, UDF33, UDF34, UDF35, UDF36, UDF37, UDF38, UDF39, UDF40, UDF41, UDF42, UDF43, UDF44, UDF45, UDF46, UDF47, UDF48, UDF49, UDF50, UDF51, UDF52, UDF53, UDF54, UDF55, UDF56, UDF57, UDF58, UDF59, UDF60, UDF61, UDF62, UDF63, UDF64, UDF65, UDF66, UDF67, UDF68, UDF69, UDF70, UDF71, UDF72, UDF73, UDF74, UDF75, UDF76, UDF77, UDF78, UDF79, UDF80, UDF81, UDF82, UDF83, UDF84, UDF85, UDF86, UDF87, UDF88, UDF89, UDF90, UDF91, UDF92, UDF93, UDF94, UDF95, UDF96, UDF97, UDF98, UDF99, UDF100);
            }
        }

        /// <summary>
        /// Exposes one string property per column. Each property is a plain read or write by
        /// literal name through Get and Set, with no checks or conversions of its own.
        /// </summary>
        public class UDFRow : TypedRow
        {
            public UDFRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The getter and setter both name UDF1 as a string. A typo in either still compiles,
            /// because the name is matched only when Get or Set runs.
            /// </summary>
            public string UDF1
            {
                get { return Get<string>("UDF1"); }
                set { Set("UDF1", value); }
            }

            public string UDF2
            {
                get { return Get<string>("UDF2"); }
                set { Set("UDF2", value); }
            }

            public string UDF3
            {
                get { return Get<string>("UDF3"); }
                set { Set("UDF3", value); }
            }

            public string UDF4
            {
                get { return Get<string>("UDF4"); }
                set { Set("UDF4", value); }
            }

            public string UDF5
            {
                get { return Get<string>("UDF5"); }
                set { Set("UDF5", value); }
            }

            public string UDF6
            {
                get { return Get<string>("UDF6"); }
                set { Set("UDF6", value); }
            }

            public string UDF7
            {
                get { return Get<string>("UDF7"); }
                set { Set("UDF7", value); }
            }

            public string UDF8
            {
                get { return Get<string>("UDF8"); }
                set { Set("UDF8", value); }
            }

            public string UDF9
            {
                get { return Get<string>("UDF9"); }
                set { Set("UDF9", value); }
            }

            /// <summary>
            /// From UDF10 on, names carry two digits. Each property still uses its own full
            /// literal, so UDF1 and UDF10 never share a column.
            /// </summary>
            public string UDF10
            {
                get { return Get<string>("UDF10"); }
                set { Set("UDF10", value); }
            }

            public string UDF11
            {
                get { return Get<string>("UDF11"); }
                set { Set("UDF11", value); }
            }

            public string UDF12
            {
                get { return Get<string>("UDF12"); }
                set { Set("UDF12", value); }
            }

            public string UDF13
            {
                get { return Get<string>("UDF13"); }
                set { Set("UDF13", value); }
            }

            public string UDF14
            {
                get { return Get<string>("UDF14"); }
                set { Set("UDF14", value); }
            }

            public string UDF15
            {
                get { return Get<string>("UDF15"); }
                set { Set("UDF15", value); }
            }

            public string UDF16
            {
                get { return Get<string>("UDF16"); }
                set { Set("UDF16", value); }
            }

            public string UDF17
            {
                get { return Get<string>("UDF17"); }
                set { Set("UDF17", value); }
            }

            public string UDF18
            {
                get { return Get<string>("UDF18"); }
                set { Set("UDF18", value); }
            }

            public string UDF19
            {
                get { return Get<string>("UDF19"); }
                set { Set("UDF19", value); }
            }

            public string UDF20
            {
                get { return Get<string>("UDF20"); }
                set { Set("UDF20", value); }
            }

            public string UDF21
            {
                get { return Get<string>("UDF21"); }
                set { Set("UDF21", value); }
            }

            public string UDF22
            {
                get { return Get<string>("UDF22"); }
                set { Set("UDF22", value); }
            }

            public string UDF23
            {
                get { return Get<string>("UDF23"); }
                set { Set("UDF23", value); }
            }

            public string UDF24
            {
                get { return Get<string>("UDF24"); }
                set { Set("UDF24", value); }
            }

            public string UDF25
            {
                get { return Get<string>("UDF25"); }
                set { Set("UDF25", value); }
            }

            public string UDF26
            {
                get { return Get<string>("UDF26"); }
                set { Set("UDF26", value); }
            }

            public string UDF27
            {
                get { return Get<string>("UDF27"); }
                set { Set("UDF27", value); }
            }

            public string UDF28
            {
                get { return Get<string>("UDF28"); }
                set { Set("UDF28", value); }
            }

            public string UDF29
            {
                get { return Get<string>("UDF29"); }
                set { Set("UDF29", value); }
            }

            /// <summary>
            /// Properties follow the column order, so UDF30 maps to ordinal 29. Keeping this order
            /// makes a missing or doubled name easy to spot against the constructor.
            /// </summary>
            public string UDF30
            {
                get { return Get<string>("UDF30"); }
                set { Set("UDF30", value); }
            }

            public string UDF31
            {
                get { return Get<string>("UDF31"); }
                set { Set("UDF31", value); }
            }

            public string UDF32
            {
                get { return Get<string>("UDF32"); }
                set { Set("UDF32", value); }
            }

            public string UDF33
            {
                get { return Get<string>("UDF33"); }
                set { Set("UDF33", value); }
            }

            public string UDF34
            {
                get { return Get<string>("UDF34"); }
                set { Set("UDF34", value); }
            }

            public string UDF35
            {
                get { return Get<string>("UDF35"); }
                set { Set("UDF35", value); }
            }

            public string UDF36
            {
                get { return Get<string>("UDF36"); }
                set { Set("UDF36", value); }
            }

            public string UDF37
            {
                get { return Get<string>("UDF37"); }
                set { Set("UDF37", value); }
            }

            public string UDF38
            {
                get { return Get<string>("UDF38"); }
                set { Set("UDF38", value); }
            }

            public string UDF39
            {
                get { return Get<string>("UDF39"); }
                set { Set("UDF39", value); }
            }

            public string UDF40
            {
                get { return Get<string>("UDF40"); }
                set { Set("UDF40", value); }
            }

            public string UDF41
            {
                get { return Get<string>("UDF41"); }
                set { Set("UDF41", value); }
            }

            public string UDF42
            {
                get { return Get<string>("UDF42"); }
                set { Set("UDF42", value); }
            }

            public string UDF43
            {
                get { return Get<string>("UDF43"); }
                set { Set("UDF43", value); }
            }

            public string UDF44
            {
                get { return Get<string>("UDF44"); }
                set { Set("UDF44", value); }
            }

            public string UDF45
            {
                get { return Get<string>("UDF45"); }
                set { Set("UDF45", value); }
            }

            public string UDF46
            {
                get { return Get<string>("UDF46"); }
                set { Set("UDF46", value); }
            }

            public string UDF47
            {
                get { return Get<string>("UDF47"); }
                set { Set("UDF47", value); }
            }

            public string UDF48
            {
                get { return Get<string>("UDF48"); }
                set { Set("UDF48", value); }
            }

            public string UDF49
            {
                get { return Get<string>("UDF49"); }
                set { Set("UDF49", value); }
            }

            /// <summary>
            /// Matches the middle column added in the constructor, so UDF1 through UDF50 cover the
            /// first half of AddUDFRow's parameters.
            /// </summary>
            public string UDF50
            {
                get { return Get<string>("UDF50"); }
                set { Set("UDF50", value); }
            }

            public string UDF51
            {
                get { return Get<string>("UDF51"); }
                set { Set("UDF51", value); }
            }

            public string UDF52
            {
                get { return Get<string>("UDF52"); }
                set { Set("UDF52", value); }
            }

            public string UDF53
            {
                get { return Get<string>("UDF53"); }
                set { Set("UDF53", value); }
            }

            public string UDF54
            {
                get { return Get<string>("UDF54"); }
                set { Set("UDF54", value); }
            }

            public string UDF55
            {
                get { return Get<string>("UDF55"); }
                set { Set("UDF55", value); }
            }

            public string UDF56
            {
                get { return Get<string>("UDF56"); }
                set { Set("UDF56", value); }
            }

            public string UDF57
            {
                get { return Get<string>("UDF57"); }
                set { Set("UDF57", value); }
            }

            public string UDF58
            {
                get { return Get<string>("UDF58"); }
                set { Set("UDF58", value); }
            }

            public string UDF59
            {
                get { return Get<string>("UDF59"); }
                set { Set("UDF59", value); }
            }

            /// <summary>
            /// Every setter takes any string, including an empty one, and this class applies no
            /// length or format rule.
            /// </summary>
            public string UDF60
            {
                get { return Get<string>("UDF60"); }
                set { Set("UDF60", value); }
            }

            public string UDF61
            {
                get { return Get<string>("UDF61"); }
                set { Set("UDF61", value); }
            }

            public string UDF62
            {
                get { return Get<string>("UDF62"); }
                set { Set("UDF62", value); }
            }

            public string UDF63
            {
                get { return Get<string>("UDF63"); }
                set { Set("UDF63", value); }
            }

            public string UDF64
            {
                get { return Get<string>("UDF64"); }
                set { Set("UDF64", value); }
            }

            public string UDF65
            {
                get { return Get<string>("UDF65"); }
                set { Set("UDF65", value); }
            }

            public string UDF66
            {
                get { return Get<string>("UDF66"); }
                set { Set("UDF66", value); }
            }

            public string UDF67
            {
                get { return Get<string>("UDF67"); }
                set { Set("UDF67", value); }
            }

            public string UDF68
            {
                get { return Get<string>("UDF68"); }
                set { Set("UDF68", value); }
            }

            public string UDF69
            {
                get { return Get<string>("UDF69"); }
                set { Set("UDF69", value); }
            }

            public string UDF70
            {
                get { return Get<string>("UDF70"); }
                set { Set("UDF70", value); }
            }

            public string UDF71
            {
                get { return Get<string>("UDF71"); }
                set { Set("UDF71", value); }
            }

            public string UDF72
            {
                get { return Get<string>("UDF72"); }
                set { Set("UDF72", value); }
            }

            public string UDF73
            {
                get { return Get<string>("UDF73"); }
                set { Set("UDF73", value); }
            }

            public string UDF74
            {
                get { return Get<string>("UDF74"); }
                set { Set("UDF74", value); }
            }

            public string UDF75
            {
                get { return Get<string>("UDF75"); }
                set { Set("UDF75", value); }
            }

            public string UDF76
            {
                get { return Get<string>("UDF76"); }
                set { Set("UDF76", value); }
            }

            public string UDF77
            {
                get { return Get<string>("UDF77"); }
                set { Set("UDF77", value); }
            }

            public string UDF78
            {
                get { return Get<string>("UDF78"); }
                set { Set("UDF78", value); }
            }

            public string UDF79
            {
                get { return Get<string>("UDF79"); }
                set { Set("UDF79", value); }
            }

            public string UDF80
            {
                get { return Get<string>("UDF80"); }
                set { Set("UDF80", value); }
            }

            public string UDF81
            {
                get { return Get<string>("UDF81"); }
                set { Set("UDF81", value); }
            }

            public string UDF82
            {
                get { return Get<string>("UDF82"); }
                set { Set("UDF82", value); }
            }

            public string UDF83
            {
                get { return Get<string>("UDF83"); }
                set { Set("UDF83", value); }
            }

            public string UDF84
            {
                get { return Get<string>("UDF84"); }
                set { Set("UDF84", value); }
            }

            public string UDF85
            {
                get { return Get<string>("UDF85"); }
                set { Set("UDF85", value); }
            }

            public string UDF86
            {
                get { return Get<string>("UDF86"); }
                set { Set("UDF86", value); }
            }

            public string UDF87
            {
                get { return Get<string>("UDF87"); }
                set { Set("UDF87", value); }
            }

            public string UDF88
            {
                get { return Get<string>("UDF88"); }
                set { Set("UDF88", value); }
            }

            public string UDF89
            {
                get { return Get<string>("UDF89"); }
                set { Set("UDF89", value); }
            }

            /// <summary>
            /// Like every other property here, UDF90 has no null helper of its own. Test it by
            /// passing the name "UDF90" to the row's IsNull.
            /// </summary>
            public string UDF90
            {
                get { return Get<string>("UDF90"); }
                set { Set("UDF90", value); }
            }

            public string UDF91
            {
                get { return Get<string>("UDF91"); }
                set { Set("UDF91", value); }
            }

            public string UDF92
            {
                get { return Get<string>("UDF92"); }
                set { Set("UDF92", value); }
            }

            public string UDF93
            {
                get { return Get<string>("UDF93"); }
                set { Set("UDF93", value); }
            }

            public string UDF94
            {
                get { return Get<string>("UDF94"); }
                set { Set("UDF94", value); }
            }

            public string UDF95
            {
                get { return Get<string>("UDF95"); }
                set { Set("UDF95", value); }
            }

            public string UDF96
            {
                get { return Get<string>("UDF96"); }
                set { Set("UDF96", value); }
            }

            public string UDF97
            {
                get { return Get<string>("UDF97"); }
                set { Set("UDF97", value); }
            }

            public string UDF98
            {
                get { return Get<string>("UDF98"); }
                set { Set("UDF98", value); }
            }

            public string UDF99
            {
                get { return Get<string>("UDF99"); }
                set { Set("UDF99", value); }
            }

            /// <summary>
            /// The last property, matching ordinal 99 and AddUDFRow's hundredth parameter. A new
            /// column would need a property here, a parameter there and an AddColumn call in the
            /// constructor.
            /// </summary>
            public string UDF100
            {
                get { return Get<string>("UDF100"); }
                set { Set("UDF100", value); }
            }
        }
    }
}

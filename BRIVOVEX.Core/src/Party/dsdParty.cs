/*
 * Holds party records in one typed table, DG35Party_Party, built on the TypedTable and TypedRow
 * helpers. The public constructor runs InitializeDerivedDataSet, which names the set and adds the
 * table, and the DG35Party_Party property fetches that table back by name. The table constructor
 * defines the columns: PartyID, ProfileID, name, address and contact text, two FTZ fields and a
 * run of bool role flags. Some of these columns also get DataColumn accessors. Each row property
 * reads and writes its column by name through Get and Set, so a column renamed in the constructor
 * must also be renamed in its accessor and its row property.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Party
{
    /// <summary>
    /// Parties (shippers, consignees, carriers and the other roles) of a profile, one row each.
    /// </summary>
    [Serializable]
    public class dsdParty : DataSet
    {
        /// <summary>
        /// Starts at IncludeSchema, so serializing the set writes the column definitions along with
        /// the data unless a caller switches the mode.
        /// </summary>
        private SchemaSerializationMode _schemaSerializationMode = SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// Only this constructor calls InitializeDerivedDataSet, so it is the path that gives a
        /// fresh instance its DG35Party_Party table.
        /// </summary>
        public dsdParty()
        {
            InitializeDerivedDataSet();
        }

        protected dsdParty(SerializationInfo info, StreamingContext context) : base(info, context, false)
        {
        }

        /// <summary>
        /// The base DataSet setter accepts only IncludeSchema. Overriding the property with a
        /// backing field lets callers store ExcludeSchema as well, and the getter returns whatever
        /// was last stored.
        /// </summary>
        public override SchemaSerializationMode SchemaSerializationMode
        {
            get { return _schemaSerializationMode; }
            set { _schemaSerializationMode = value; }
        }

        /// <summary>
        /// Sets the set name and adds its only table. Every column comes from the table
        /// constructor, so the schema is complete once this returns.
        /// </summary>
        protected override void InitializeDerivedDataSet()
        {
            DataSetName = "dsdParty";
            Tables.Add(new DG35Party_PartyDataTable());
        }

        /// <summary>
        /// Looks the table up by name. DataTableCollection returns null for an unknown name, so if
        /// this string ever differs from the one the table constructor passes to its base, the
        /// property yields null instead of throwing.
        /// </summary>
        public DG35Party_PartyDataTable DG35Party_Party
        {
            get { return (DG35Party_PartyDataTable)Tables["DG35Party_Party"]; }
        }

        /// <summary>
        /// Defines 32 columns in a fixed order: PartyID first, then ProfileID, the text fields and
        /// finally the bool flags.
        /// </summary>
        [Serializable]
        public class DG35Party_PartyDataTable : TypedTable<DG35Party_PartyRow>
        {
            public DG35Party_PartyDataTable() : base("DG35Party_Party")
            {
                // PartyID is the only column added through AddIdentity rather than AddColumn. It
                // has no DataColumn accessor and is reached through the row's PartyID property.
                AddIdentity("PartyID");
                // The row reads ProfileID with Get<long>, so the type declared here and that type
                // argument must stay the same.
                AddColumn("ProfileID", typeof(long));
                AddColumn("Name", typeof(string));
                AddColumn("Address1", typeof(string));
                AddColumn("Address2", typeof(string));
                AddColumn("Address3", typeof(string));
                AddColumn("City", typeof(string));
                AddColumn("State", typeof(string));
                AddColumn("Zipcode", typeof(string));
                AddColumn("Country", typeof(string));
                AddColumn("Phone", typeof(string));
                AddColumn("Phone2", typeof(string));
                AddColumn("Mobile", typeof(string));
                AddColumn("Fax", typeof(string));
                AddColumn("Email", typeof(string));
                AddColumn("RefNumber", typeof(string));
                AddColumn("FTZCode", typeof(string));
                // PartyNum is declared but has neither a column accessor nor a row property, so
                // code can reach it only by its name.
                AddColumn("PartyNum", typeof(string));
                // From here on every column is a bool. The row exposes each one as a bool
                // property, and IsFTZ is the only one with a column accessor.
                AddColumn("IsFTZ", typeof(bool));
                AddColumn("IsDeleted", typeof(bool));
                AddColumn("IsShipper", typeof(bool));
                AddColumn("IsConsignee", typeof(bool));
                AddColumn("IsCarrier", typeof(bool));
                AddColumn("IsBuyer", typeof(bool));
                AddColumn("IsImporter", typeof(bool));
                AddColumn("IsNotify", typeof(bool));
                AddColumn("IsManufacturer", typeof(bool));
                AddColumn("IsProducer", typeof(bool));
                AddColumn("IsOwner", typeof(bool));
                AddColumn("IsBillTo", typeof(bool));
                AddColumn("IsDelivery", typeof(bool));
                AddColumn("IsContact", typeof(bool));
            }

            /// <summary>
            /// The accessors cover 16 columns, from Name through FTZCode. Each looks its column up
            /// by name on every call, and DataColumnCollection returns null if the name matches no
            /// column.
            /// </summary>
            public DataColumn NameColumn
            {
                get { return Columns["Name"]; }
            }

            public DataColumn Address1Column
            {
                get { return Columns["Address1"]; }
            }

            public DataColumn Address2Column
            {
                get { return Columns["Address2"]; }
            }

            public DataColumn Address3Column
            {
                get { return Columns["Address3"]; }
            }

            public DataColumn CityColumn
            {
                get { return Columns["City"]; }
            }

            public DataColumn StateColumn
            {
                get { return Columns["State"]; }
            }

            public DataColumn ZipcodeColumn
            {
                get { return Columns["Zipcode"]; }
            }

            public DataColumn CountryColumn
            {
                get { return Columns["Country"]; }
            }

            public DataColumn PhoneColumn
            {
                get { return Columns["Phone"]; }
            }

            public DataColumn Phone2Column
            {
                get { return Columns["Phone2"]; }
            }

            public DataColumn MobileColumn
            {
                get { return Columns["Mobile"]; }
            }

            public DataColumn FaxColumn
            {
                get { return Columns["Fax"]; }
            }

            public DataColumn EmailColumn
            {
                get { return Columns["Email"]; }
            }

            public DataColumn RefNumberColumn
            {
                get { return Columns["RefNumber"]; }
            }

            /// <summary>
            /// IsFTZ is listed next to FTZCode here although the constructor adds them far apart.
            /// The order of the accessors has no effect on column order.
            /// </summary>
            public DataColumn IsFTZColumn
            {
                get { return Columns["IsFTZ"]; }
            }

            public DataColumn FTZCodeColumn
            {
                get { return Columns["FTZCode"]; }
            }
        }

        /// <summary>
        /// Wraps one DataRow. Each property reads and writes its column through Get and Set with
        /// the literal column name, so that string must match the name used in the table
        /// constructor.
        /// </summary>
        public class DG35Party_PartyRow : TypedRow
        {
            public DG35Party_PartyRow(DataRowBuilder builder) : base(builder)
            {
            }

            public long PartyID
            {
                get { return Get<long>("PartyID"); }
                set { Set("PartyID", value); }
            }

            public long ProfileID
            {
                get { return Get<long>("ProfileID"); }
                set { Set("ProfileID", value); }
            }

            public string Name
            {
                get { return Get<string>("Name"); }
                set { Set("Name", value); }
            }

            /// <summary>
            /// State, Zipcode and Country have both a column accessor and a row property. Address1
            /// to Address3, City, Phone, Phone2, Mobile, Fax, Email and RefNumber have only
            /// accessors.
            /// </summary>
            public string State
            {
                get { return Get<string>("State"); }
                set { Set("State", value); }
            }

            public string Zipcode
            {
                get { return Get<string>("Zipcode"); }
                set { Set("Zipcode", value); }
            }

            public string Country
            {
                get { return Get<string>("Country"); }
                set { Set("Country", value); }
            }

            /// <summary>
            /// FTZCode and IsFTZ are separate columns, and nothing in this class changes one when
            /// the other is set.
            /// </summary>
            public string FTZCode
            {
                get { return Get<string>("FTZCode"); }
                set { Set("FTZCode", value); }
            }

            public bool IsFTZ
            {
                get { return Get<bool>("IsFTZ"); }
                set { Set("IsFTZ", value); }
            }

            /// <summary>
            /// Rows flagged IsDeleted stay in the table, and nothing in this class filters them out
            /// of reads.
            /// </summary>
            public bool IsDeleted
            {
                get { return Get<bool>("IsDeleted"); }
                set { Set("IsDeleted", value); }
            }

            /// <summary>
            /// Each role flag is its own column, so one row can carry several roles at once, for
            /// example IsShipper and IsBillTo both true.
            /// </summary>
            public bool IsShipper
            {
                get { return Get<bool>("IsShipper"); }
                set { Set("IsShipper", value); }
            }

            public bool IsConsignee
            {
                get { return Get<bool>("IsConsignee"); }
                set { Set("IsConsignee", value); }
            }

            public bool IsCarrier
            {
                get { return Get<bool>("IsCarrier"); }
                set { Set("IsCarrier", value); }
            }

            public bool IsBuyer
            {
                get { return Get<bool>("IsBuyer"); }
                set { Set("IsBuyer", value); }
            }

            public bool IsImporter
            {
                get { return Get<bool>("IsImporter"); }
                set { Set("IsImporter", value); }
            }

            public bool IsNotify
            {
                get { return Get<bool>("IsNotify"); }
                set { Set("IsNotify", value); }
            }

            public bool IsManufacturer
            {
                get { return Get<bool>("IsManufacturer"); }
                set { Set("IsManufacturer", value); }
            }

            public bool IsProducer
            {
                get { return Get<bool>("IsProducer"); }
                set { Set("IsProducer", value); }
            }

            public bool IsOwner
            {
                get { return Get<bool>("IsOwner"); }
                set { Set("IsOwner", value); }
            }

            public bool IsBillTo
            {
                get { return Get<bool>("IsBillTo"); }
                set { Set("IsBillTo", value); }
            }

            public bool IsDelivery
            {
                get { return Get<bool>("IsDelivery"); }
                set { Set("IsDelivery", value); }
            }

            public bool IsContact
            {
                get { return Get<bool>("IsContact"); }
                set { Set("IsContact", value); }
            }

            /// <summary>
            /// FTZCode is the only column with its own null check and clear method. Other columns
            /// can be tested the same way by passing their name to IsNull.
            /// </summary>
            public bool IsFTZCodeNull()
            {
                return IsNull("FTZCode");
            }

            /// <summary>
            /// Clears FTZCode by passing null to Set. IsFTZCodeNull is the matching check for the
            /// value written here.
            /// </summary>
            public void SetFTZCodeNull()
            {
                Set("FTZCode", null);
            }
        }
    }
}

/*
 * Registers fake session and dictionary services plus a session token, then drives two dictionary
 * paths without a UI. The first is DictionaryManager.Delete passing its ID through to the service.
 * The second is DataSetMerge.MergeDataSet folding a saved copy, whose new role and relation rows
 * now carry keys, back into the bound data set. The merge test checks that rows the bound objects
 * already reference keep their identity and take the new keys instead of being duplicated.
 * FakeDataDictionary records the deleted ID in a static field and refuses every other call.
 */
using System;
using System.Linq;
using BRIVOVEX.Core.DataDictionary;
using BRIVOVEX.Core.DataDictionary.Admin;
using BRIVOVEX.Core.Session;
using BRIVOVEX.Core.Utility;
using Xunit;

namespace BRIVOVEX.Tests.Dictionary
{
    /// <summary>
    /// The dictionary editor's paths that run without WPF: deleting a dictionary from the dashboard,
    /// and merging the saved dictionary the service returns into the one the parts are bound to.
    /// </summary>
    public class DictionaryTests
    {
        /// <summary>
        /// Fakes.Use registers each contract only once per process, so repeating it in every test's
        /// constructor registers nothing new.
        /// </summary>
        public DictionaryTests()
        {
            Fakes.Use(typeof(ISession), typeof(FakeSession));
            Fakes.Use(typeof(IDataDictionary), typeof(FakeDataDictionary));
            Cache.SessionToken = "dictionary-token";
        }

        [Fact]
        public void DeleteSendsTheGridsDictionaryID()
        {
            new DictionaryManager().Delete(12);
            Assert.Equal(12L, FakeDataDictionary.Deleted);
        }

        [Fact]
        public void SavedRolesAndRelationsReplaceTheNewRowsInsteadOfBeingAdded()
        {
            var bound = new dsdDictionary();
            bound.Dictionary.Rows.Add(1L);
            // Rows.Add with values fills columns in table order; the casts give the typed parent
            // rows that the role and relation rows attach to.
            var orders = (dsdDictionary.DictionaryTableRow)bound.DictionaryTable.Rows.Add(10L, 1L, "Orders");
            var lines = (dsdDictionary.DictionaryTableRow)bound.DictionaryTable.Rows.Add(11L, 1L, "OrderLines");
            // Accepting here leaves the three parent rows unchanged, so only the role and relation
            // added next are new rows going into the merge.
            bound.AcceptChanges();
            bound.DictionaryTableRole.AddDictionaryTableRoleRow(orders, "Clerk", true, false, false, false);
            var relation = bound.DictionaryTableRelation.AddDictionaryTableRelationRow(orders, lines, "Orders_Lines");
            // The accessor ending in 1 reaches the relation's second parent, OrderLines, not
            // Orders.
            Assert.Equal("OrderLines", relation.DictionaryTableRowByFK_DictionaryTableRelation_DictionaryTable1["TableName"]);

            // The copy's role and relation rows get the keys 500 and 600 and are accepted, so the
            // merge sees unchanged rows whose IDs differ from the bound added rows.
            dsdDictionary saved = (dsdDictionary)bound.Copy();
            saved.DictionaryTableRole[0]["DictionaryTableRoleID"] = 500L;
            saved.DictionaryTableRelation[0]["DictionaryTableRelationID"] = 600L;
            saved.AcceptChanges();

            DataSetMerge.MergeDataSet(saved, bound);
            bound.AcceptChanges();

            // A single role row holding 500, and the very same relation object now holding 600,
            // show the merge updated the bound rows in place instead of adding second copies.
            Assert.Equal(500L, bound.DictionaryTableRole.Single()["DictionaryTableRoleID"]);
            Assert.Same(relation, bound.DictionaryTableRelation.Single());
            Assert.Equal(600L, relation.DictionaryTableRelationID);
            // The role is still reached through the Orders parent row, so the merged row kept its
            // link to the table.
            Assert.Equal("Clerk", orders.GetDictionaryTableRoleRows().Single()["RoleName"]);
        }
    }

    /// <summary>The dictionary service: the dictionary it was asked to delete.</summary>
    public class FakeDataDictionary : IDataDictionary
    {
        /// <summary>
        /// Static because the test reads it without a handle on the service instance that receives
        /// the call.
        /// </summary>
        public static long Deleted;

        public void Delete(string Token, long DictionaryID) { Deleted = DictionaryID; }

        public DictionaryData Load(string Token, bool ReadOnly, long DictionaryID) { throw new NotSupportedException(); }
        public dsdDictionaryTable Load_Table(string Token, bool ReadOnly, long DictionaryID, long DictionaryTableID) { throw new NotSupportedException(); }
        public DictionaryData Save(string Token, dsdDictionary DictionaryData, string LockToken, bool UnlockAfterSave) { throw new NotSupportedException(); }
        public void Unlock(string Token, string LockToken) { throw new NotSupportedException(); }
        public dsdDictionaryPrefix LoadDictionaryPrefixByLogicalName(string Token, string DictionaryLogicalName) { throw new NotSupportedException(); }
        public dsdDictionary MergeDatabaseInfo(string Token, dsdDictionary dsDictionaryData, string ServerName, string DatabaseName) { throw new NotSupportedException(); }
    }
}

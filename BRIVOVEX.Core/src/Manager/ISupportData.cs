/*
 * Exposes a typed DataSet, which must have a public parameterless constructor, and shows the part
 * for a given row, new or existing.
 */
using BRIVOVEX.Core.Manager;
using System.Data;

namespace BRIVOVEX.Core.Manager
{
    public interface ISupportData<TDataSet> where TDataSet : System.Data.DataSet, new()
    {
        TDataSet Data { get; }
        void ShowPartByDataRow(DataRow Row, bool IsNewRow);

    }
}

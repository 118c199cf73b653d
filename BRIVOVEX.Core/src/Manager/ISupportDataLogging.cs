/*
 * Exposes the DataSet that is logged; the contract has only a getter, so callers cannot replace
 * it.
 */
using System.Data;
using BRIVOVEX.Core.DataManager;
using BRIVOVEX.Core.Manager;
using BRIVOVEX.Core.MVPVM;
using BRIVOVEX.Core.Part;
using BRIVOVEX.Core.Utility;

namespace BRIVOVEX.Core.Manager
{
    public interface ISupportDataLogging
    {
        DataSet LoggedDataset { get; }
    }

}

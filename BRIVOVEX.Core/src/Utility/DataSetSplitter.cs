/*
 * Declares an empty class that has only a parameterless constructor.
 */
namespace BRIVOVEX.Core.Utility
{
    public class DataSetSplitter
    {

        #region Constructors

        public DataSetSplitter()
        {

        }

        #endregion Constructors

    }
}

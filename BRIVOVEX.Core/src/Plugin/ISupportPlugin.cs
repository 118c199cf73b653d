/*
 * Offers a single operation that returns untyped test data as an object.
 */
using System.ServiceModel;

namespace BRIVOVEX.Core.Plugin
{
    public interface ISupportPlugin
    {
        [OperationContract]
        object GetTestData();
    }

}

/*
 * Marks a type that can show an audit view on request.
 */
namespace BRIVOVEX.Core.Manager
{
    public interface ISupportAudit
    {
        void ShowAudit();
    }
}

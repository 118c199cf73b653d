/*
 * Window listing audit details: the constructor fetches the cvsAuditDetails collection view source
 * from the XAML resources, and LoadData asks the audit service for details of a dataset and binds
 * them to it.
 */
namespace BRIVOVEX.Core.Audit
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Data;
    using System.IO;
    using BRIVOVEX.Core.Utility;

    public partial class RawView : Window
    {
        private System.Windows.Data.CollectionViewSource _cvsAuditDetails;
        public RawView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which loads the XAML that defines this resource;
            // FindResource throws if the key is absent.
            _cvsAuditDetails = (System.Windows.Data.CollectionViewSource)this.FindResource("cvsAuditDetails");
        }
        public void LoadData(DataSet Data)
        {
            IAudit proxy = Utility.WCF.Create<IAudit>();
            // Blocks until the service returns, authenticated by the cached session token.
            dsdAuditDetails dsData = proxy.GetAuditDetails(BRIVOVEX.Core.Utility.Cache.SessionToken, Data);
            // Only the AuditDetail table is bound, and replacing Source refreshes the view.
            _cvsAuditDetails.Source = dsData.AuditDetail;
        }
    }
}

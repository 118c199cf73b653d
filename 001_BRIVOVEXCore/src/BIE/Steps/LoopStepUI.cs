using DevExpress.Data.Filtering;
using System.Text;
using System.Xml.Serialization;
using Telerik.Windows.Controls;
using System.IO;

namespace BRIVOVEX.Core.BIE.Steps
{
    /// <summary>
    /// Interaction logic for LoopStepUI.xaml
    /// </summary>
    public partial class LoopStepUI : System.Windows.Controls.UserControl
    {

        #region Constructor
        public LoopStepUI()
        {
            InitializeComponent();
        }
		#endregion

		/// <summary>
		/// Carries the filter as XML of a CriteriaOperator. This text is what LoopStep deserializes
		/// at run time.
		/// </summary>
		public string FilterCriteriaXml
		{
			get
			{
				MemoryStream ms = new MemoryStream();

				XmlSerializer serializer = new XmlSerializer(typeof(DevExpress.Data.Filtering.CriteriaOperator));
				serializer.Serialize(ms, this.filterControl.ActualFilterCriteria);
				ms.Flush();
				ms.Position = 0;

				return System.Text.Encoding.Default.GetString(ms.GetBuffer());
			}
			set
			{
				// The value must be XML that deserializes to a CriteriaOperator, like the getter's
				// output.
				XmlSerializer serializer = new XmlSerializer(typeof(DevExpress.Data.Filtering.CriteriaOperator));
				MemoryStream ms = new MemoryStream();
				StreamWriter sw = new StreamWriter(ms);
				sw.Write(value);
				sw.Flush();
				ms.Position = 0;
				CriteriaOperator o = (DevExpress.Data.Filtering.CriteriaOperator)serializer.Deserialize(ms);
				this.filterControl.FilterCriteria = o;
			}
		}
	}
}

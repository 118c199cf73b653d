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
		/// The child relation of the current row whose rows the loop walks.
		/// </summary>
		public string RelationName
		{
			get { return txtRelationName.Text; }
			set { txtRelationName.Text = value; }
		}

		/// <summary>
		/// Carries the filter as XML of a CriteriaOperator, or "" when no filter is set (LoopStep
		/// then walks every child row). This text is what LoopStep deserializes
		/// at run time.
		/// </summary>
		public string FilterCriteriaXml
		{
			get
			{
				if (this.filterControl.ActualFilterCriteria == null) return "";
				MemoryStream ms = new MemoryStream();

				XmlSerializer serializer = new XmlSerializer(typeof(DevExpress.Data.Filtering.CriteriaOperator));
				serializer.Serialize(ms, this.filterControl.ActualFilterCriteria);
				ms.Flush();
				ms.Position = 0;

				return new StreamReader(ms).ReadToEnd();
			}
			set
			{
				// The value must be "" or XML that deserializes to a CriteriaOperator, like the
				// getter's output.
				if (value == "")
				{
					this.filterControl.FilterCriteria = null;
					return;
				}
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

/*
 * Window that lists the tables of a DataSet in a combo box and shows the chosen one in a grid. The
 * combo is filled once on Loaded with a hint entry followed by each table name, and selecting any
 * entry but the hint binds the grid to that table.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace BRIVOVEX.Core.BIE
{
  /// <summary>
  /// Interaction logic for ReferenceDataViewer.xaml
  /// </summary>
  public partial class ReferenceDataViewer : Window
  {
    public DataSet _refData;

    #region XAML Property

    public ObservableCollection<ComboBoxItem> RefTables { get; set; }
    public ComboBoxItem SelectedTable { get; set; }

    
    #endregion XAML Property

    #region XAML Constructors

    public ReferenceDataViewer()
    {
      InitializeComponent();
      this.Loaded += new RoutedEventHandler(ReferenceDataViewer_Loaded);
    }

    public ReferenceDataViewer(DataSet ReferenceData)
    {
      InitializeComponent();
      _refData = ReferenceData;
      this.Loaded += new RoutedEventHandler(ReferenceDataViewer_Loaded);
      // Set before the items exist, since SetReferenceData only fills the combo on Loaded.
      rcbTableNames.SelectedValue = "Select a table";
    }

    #endregion XAML Constructors


    #region XAML Events 

    public void ReferenceDataViewer_Loaded(object sender, RoutedEventArgs e)
    {
      SetReferenceData();
      // Unsubscribing keeps a later Loaded event from adding the hint and table names a second
      // time.
      this.Loaded -= ReferenceDataViewer_Loaded;
    }
    
    #endregion XAML Events

    #region Methods

    public void SetReferenceData()
    {
      // With no DataSet, the user gets a message and the combo stays empty.
      if (_refData == null)
      {
        MessageBox.Show("There is no data to displayed");
        return;
      }
      this.DataContext = this;
      RadComboBoxItem tableHint = new RadComboBoxItem();
      tableHint.Content = ("Select a table");
      rcbTableNames.Items.Add(tableHint);

      foreach (DataTable dt in _refData.Tables)
      {
        RadComboBoxItem tableName = new RadComboBoxItem(); 
        tableName.Content = dt.TableName;
        rcbTableNames.Items.Add(tableName);
      }
    }

    public void rcbTableNames_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {

      // The hint text is compared so choosing it leaves the grid unchanged; any other value is
      // used as a table name in _refData.
      if (rcbTableNames.SelectedValue.ToString() != "Select a table")
      {
        gridRefData.ItemsSource = _refData.Tables[rcbTableNames.SelectedValue.ToString()];   
      }
    }

    #endregion Methods

  }
}

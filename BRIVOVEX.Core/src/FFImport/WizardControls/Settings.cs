/*
 * Holds the state shared by the import wizard's pages: the target table name, the flat-file
 * importer, the Excel file and worksheet choices, the earlier and imported data sets, and a map
 * file path. The pages pass one instance from page to page. SetGUI copies the outgoing page's
 * size, header and image onto the incoming page so the wizard looks the same across steps.
 */
using System.IO;
using System.Windows;
using BRIVOVEX.Core.Viewer.WizardViewer;
using System.Xml.Serialization;
using System.Data;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
  public class Settings
  {

    #region Members

    private string _tableName;
    public string TableName
    {
      get { return _tableName; }
      set { _tableName = value; }
    }

    private bool _columnMappingDefinitionWasLoadedFromFile = false;
    public bool ColumnMappingDefinitionWasLoadedFromFile
    {
      get { return _columnMappingDefinitionWasLoadedFromFile; }
      set { _columnMappingDefinitionWasLoadedFromFile = value; }
    }

    private DataSet _PreviousPreview;
    public DataSet PreviousPreview
    {
      get { return _PreviousPreview; }
      set { _PreviousPreview = value; }
    }

    private DataSet _ImportedData;
    public DataSet ImportedData
    {
      get { return _ImportedData; }
      set { _ImportedData = value; }
    }

    private string _MapFile;
    public string MapFile
    {
      get
      {
        return _MapFile;
      }
      set
      {
        _MapFile = value;
      }
    }


    #endregion Members

    #region Text File Members

    /// <summary>
    /// Preview reads the flat-file import state from this, including test data, errors and
    /// completion, so it must be set before that page loads.
    /// </summary>
    private FFImport _FF = null;
    public FFImport FFImport
    {
      get { return _FF; }
      set { _FF = value; }
    }
    #endregion Text File Members

    #region Excel Members

    /// <summary>
    /// Starts as an empty string rather than null, as does the current worksheet name.
    /// </summary>
    private string _ExcelFileName = "";
    public string ExcelFileName
    {
      get { return _ExcelFileName; }
      set { _ExcelFileName = value; }
    }

    private string _CurWorkSheet = "";
    public string CurWorkSheet
    {
      get { return _CurWorkSheet; }
      set { _CurWorkSheet = value; }
    }

    /// <summary>
    /// The index starts at 0.
    /// </summary>
    private int _SelectedIndex = 0;
    public int SelectedIndex
    {
      get { return _SelectedIndex; }
      set { _SelectedIndex = value; }
    }

    #endregion Excel Members


    /// <summary>
    /// Called with the current page first and the new page second; copies six display properties so
    /// the new page keeps the old one's size, header text and image.
    /// </summary>
    public void SetGUI(WizControl OWC, WizControl NWC)
    {
      NWC.Height = OWC.Height;
      NWC.Width = OWC.Width;
      NWC.HeaderDescription = OWC.HeaderDescription;
      NWC.HeaderTitle = OWC.HeaderTitle;
      NWC.Image = OWC.Image;
      NWC.ImageLocation = OWC.ImageLocation;
    }
  }

}

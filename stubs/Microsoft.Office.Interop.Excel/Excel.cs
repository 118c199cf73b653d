// Stand-in for the Excel automation interfaces that DataSetPlaner.FlattenToExcel calls, written from
// those calls so that the program compiles. They are plain interfaces without Excel's COM identities,
// so the Excel object that Windows creates where Excel is installed can't be cast to them: with this
// stand-in the export ends in an error (without Excel, creating the object already fails). The export
// needs Excel installed and Excel's own interop assembly (Microsoft.Office.Interop.Excel, from
// Office) in place of this one.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate
    {
        xlWBATWorksheet = -4167
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public interface Application
    {
        bool DisplayAlerts { get; set; }
        int SheetsInNewWorkbook { get; set; }
        Workbooks Workbooks { get; }
        Range Cells { get; }
        Workbook ActiveWorkbook { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Add(object Template);
    }

    public interface Range
    {
        object this[object RowIndex, object ColumnIndex] { get; set; }
    }

    public interface _Workbook
    {
        void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Workbook : _Workbook
    {
    }
}

namespace BRIVOVEX.Core.AdhocReport.SOA
{
    /// <summary>
    /// The kinds of ad hoc report the report dashboards list (AdhocReportTypeID, as in
    /// dsdAdhocReportReference.AdhocReportType). Type 1, the grids, is passed as a number by
    /// DashBoardGrids and AdhocManager.Create.
    /// </summary>
    public enum ReportType : long
    {
        Dashboard = 2,
        ManagementPicker = 3
    }
}

namespace ThermviewPro
{
    /// <summary>
    /// The page MainWindow shows: the file browser, an image (Edit, EditOne) or the report.
    /// </summary>
    public enum PageTypeEnum
    {
        File,
        Edit,
        EditOne,
        Report
    }
}

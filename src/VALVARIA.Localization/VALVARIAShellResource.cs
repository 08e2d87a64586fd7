/*
 * Fixed English texts for the shell, among them ribbon captions and tooltips, messages, status
 * lines and a file dialog filter. Each property returns a literal, with no culture or resource
 * lookup.
 */
namespace BelneLia.TorroRex.Localization
{
    /// <summary>Texts of the VALVARIA shell: ribbon captions, messages, status lines and file filters.</summary>
    public static class VALVARIAShellResource
    {
        public static string Shell_ButtonCharacterizeAssay { get { return "Characterize"; } }
        public static string Shell_ButtonCharacterizeAssay_Tooltip { get { return "Characterize the assay and adjust it to its properties."; } }
        public static string Shell_ButtonCharacterizeAssayWithoutAdjusting_Tooltip { get { return "Characterize the assay without adjusting it."; } }
        public static string Shell_ProductName { get { return "VALVARIA Assay Management"; } }
        /// <summary>
        /// This value has no spaces and reads as an identifier rather than as display text.
        /// </summary>
        public static string Shell_TabView { get { return "VALVARIATabView"; } }
        public static string Shell_GroupZoom { get { return "Zoom"; } }
        public static string TextNewCaseFileName { get { return "NewCase"; } }
        public static string Message_FileAlreadyOpened { get { return "The file is already open in another program."; } }
        public static string Message_ImportFromPIMS { get { return "Importing assays from a PIMS file is not available."; } }
        public static string Status_ImportFromExcel { get { return "Importing assays from Excel..."; } }
        public static string Status_CreatingAssay { get { return "Creating assays..."; } }
        public static string Status_ImportFromExcelCompleted { get { return "Import from Excel completed."; } }
        public static string Status_ImportFromTextFile { get { return "Importing assays from text file..."; } }
        /// <summary>
        /// The placeholders appear in the order {0}, {1}, {3}, {2}, so the argument at index 3
        /// comes before the one at index 2 in the sentence. Callers must pass at least four
        /// arguments, or string.Format throws FormatException.
        /// </summary>
        public static string TextPropertyUnitChanged { get { return "Property {0}: unit {1} is changed to {3} for {2}."; } }
        public static string TextPropertyRowRemoveInfo { get { return "Property {0} is removed: unit {1} is not known to {2}."; } }
        /// <summary>
        /// Description and pattern alternate, separated by '|', as file dialog filters expect. That
        /// gives two entries here, the first covering both .xls and .xlsx.
        /// </summary>
        public static string Filter_PIMSAssayfile { get { return "PIMS assay files (*.xls;*.xlsx)|*.xls;*.xlsx|All files (*.*)|*.*"; } }
    }
}

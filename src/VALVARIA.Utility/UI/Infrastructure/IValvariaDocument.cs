using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The document of the shell component: the open case and its tree of view models.
    /// </summary>
    public interface IValvariaDocument
    {
        /// <summary>
        /// assayType is the view model kind: "VALVARIAAssayViewModel", "BackBlendingViewModel" or
        /// "VALVARIABlendAssayViewModel".
        /// </summary>
        void AddEmptyAssay(string assayname, string assayType, VALVARIANewAssaysOptions option = null);

        /// <summary>
        /// Builds the assays of an Excel workbook in the current case and returns their ids.
        /// </summary>
        List<Guid> ReadBelneLiaFormatExcelFile(string fileName, List<string> importSheetNameList, VALVARIADownloadLog logFile);
    }

    /// <summary>
    /// Options of a caller that adds assays, such as a simulation environment.
    /// </summary>
    public class VALVARIANewAssaysOptions
    {
        public bool IsSimEnv { get; set; }

        public bool IsMultiAssaysRestricted { get; set; }

        public string AssociatedFluidPackageName { get; set; }

        /// <summary>
        /// Set by the document to the name it gave the new assay.
        /// </summary>
        public string AssayName { get; set; }

        public object AssayOwnerStreamHandler { get; set; }
    }
}

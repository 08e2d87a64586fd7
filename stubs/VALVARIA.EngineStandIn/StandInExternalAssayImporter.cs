// Stand-in for the sibling module that imports external assays from Excel: asks for a workbook
// and hands it to the document. The only class of the stand-in that uses WPF (the file dialog),
// and only in AskForWorkbook, so it can be registered and resolved where WPF cannot load.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BelneLia.TorroRex.UI.Infrastructure;
using Unity;

namespace VALVARIA.EngineStandIn
{
    public class StandInExternalAssayImporter : IValvariaImportExternalAssay
    {
        private readonly IUnityContainer _container;

        public StandInExternalAssayImporter(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// False when no workbook was chosen or it gave no assays.
        /// </summary>
        public bool ExecuteImportExternalAssay(ref List<Guid> assayIds, VALVARIANewAssaysOptions options)
        {
            string fileName = AskForWorkbook();
            if (fileName == null)
            {
                return false;
            }
            List<Guid> ids = _container.Resolve<IValvariaDocument>().ReadBelneLiaFormatExcelFile(fileName, null, new VALVARIADownloadLog());
            if (ids == null || ids.Count == 0)
            {
                return false;
            }
            if (assayIds == null)
            {
                assayIds = new List<Guid>();
            }
            assayIds.AddRange(ids);
            return true;
        }

        /// <summary>
        /// Null when the dialog is cancelled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string AskForWorkbook()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Excel Files (*.xls;*.xlsx)|*.xls;*.xlsx",
                CheckFileExists = true
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaNavigatorTreeNode
    {
    }

    public interface IValvariaOptions
    {
        VALVARIARunMode RunMode { get; }

        string AppStartArg { get; }

        bool IsShowDialogOnTaskBar { get; }

        /// <summary>
        /// The folder of the PIMS model.
        /// </summary>
        string PimsModelPath { get; }

        void RestoreSetting();
    }

    public interface IValvariaComponentManager
    {
        void GenerateComponentManager();
    }

    public interface IValvariaPropertyManager
    {
        void GeneratePropertyManager();
    }

    public interface IValvariaExternalAssayDownloadManager
    {
        void GenerateAssayDownloadData();
    }

    /// <summary>
    /// Plots of the plot gallery, shown in their own screens.
    /// </summary>
    public interface IValvariaPlotManager
    {
        void CreateOrActivePlotScreen(string plotKey, List<object> attachedData);
    }

    /// <summary>
    /// A screen view model whose data goes with the plots it asks for.
    /// </summary>
    public interface IValvariaPlotData
    {
        IEnumerable<object> GetPlotAttachedData();
    }

    /// <summary>
    /// A screen view model that draws plots itself.
    /// </summary>
    public interface IValvariaPlotCaller
    {
        void GeneratePlotControl(string plotKey, List<object> attachedData);
    }

    public interface IValvariaPimsEntrance
    {
        void Intialize();
    }

    public interface IValvariaAssaySummary
    {
        /// <summary>
        /// The assays selected in the assay list of the given view model.
        /// </summary>
        List<IValvariaAssay> GetAllSelectedAssays(IValvariaViewModel viewModel);
    }

    public interface IValvariaImportExternalAssay
    {
        /// <summary>
        /// Adds the ids of the new assays to assayIds; false when nothing was imported.
        /// </summary>
        bool ExecuteImportExternalAssay(ref List<Guid> assayIds, VALVARIANewAssaysOptions options);
    }

    public interface IValvariaGetAssaysFromExcel
    {
        /// <summary>
        /// The tables of each assay found in the workbook, keyed by assay number.
        /// </summary>
        Dictionary<int, List<DataTable>> GetAssaysFromExcel(string fileName, List<string> sheetNames, VALVARIADownloadLog logFile);
    }

    public interface IValvariaBuildAssaysFromDataSet
    {
        List<Guid> BuildAssaysFromDataSet(IValvariaCase valvariaCase, IValvariaUnitTable unitTable, Dictionary<int, List<DataTable>> dataSetAssays, VALVARIADownloadLog logFile);
    }

    public interface IValvariaGetAssayFromCRUFile
    {
        void GetAssaysFromCRU(IValvariaCase valvariaCase, string fileName);
    }

    /// <summary>
    /// The lines reported while assays are downloaded or imported.
    /// </summary>
    public class VALVARIADownloadLog
    {
        private readonly List<string> _lines = new List<string>();

        public IList<string> Lines
        {
            get { return _lines; }
        }

        public void AddLine(string line)
        {
            _lines.Add(line);
        }
    }
}

namespace BelneLia.TorroRex.UI.Infrastructure.VM.CM
{
    using BelneLia.TorroRex.Infrastructure;

    /// <summary>
    /// The engine's characterization service.
    /// </summary>
    public interface IValvariaCharaterization
    {
        /// <summary>
        /// Re-cuts the assay's property table against its fluid package.
        /// </summary>
        void RecutPropertyTable(IValvariaAssay assay);
    }
}

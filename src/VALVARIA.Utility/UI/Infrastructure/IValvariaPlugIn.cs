using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// An add-in: a module's part that the plug-in manager holds under a mapping name.
    /// </summary>
    public interface IValvariaPlugIn
    {
        Guid ID { get; }

        /// <summary>
        /// Assemblies of the modules the add-in needs.
        /// </summary>
        IEnumerable<string> ModuleAssemblies { get; }

        bool Initialize(object args);

        void Exit();

        IEnumerable<IValvariaPlugInCommand> GetUICommandList();
    }

    public interface IValvariaPlugInCommand
    {
        ICommand ImplementCommand { get; }
    }

    public interface IValvariaPlugInManager
    {
        IValvariaPlugIn GetPlugInByName(string plugInName);

        void InitializeValvariaIntegrator();

        void ExitAllPlugIn();

        void RefreshPlugInCommands();

        void DynamicLoadAssembly(Dictionary<String, PlugInInfo> dicFilesToLoad);

        void DynamicRemoveAssembly(Dictionary<String, PlugInInfo> dicFilesToRemove);
    }

    /// <summary>
    /// An add-in DLL: its file, the mapping name it registers its add-in under, and the name of
    /// its module.
    /// </summary>
    public class PlugInInfo
    {
        public string DllName { get; set; }

        public string DllPath { get; set; }

        public string MappingName { get; set; }

        public string ModuleName { get; set; }
    }

    /// <summary>
    /// How the application was started, which decides the add-ins, ribbon groups and checks.
    /// </summary>
    public enum VALVARIARunMode
    {
        ApplicationStart,
        Full,
        BasicUser,
        Developer,
        Sample,
        Stand_Alone,
        Aspen_Plus,
        RefSYS,
        Hysys,
        IxreRio,
        AssayManager,
        Online4PIMS,
        Online4DCU,
        PimsIntegrationImport,
        PimsIntegrationExport,
        ExportImportLibraries,

        // Two spellings of the same two modes.
        Standalone = Stand_Alone,
        Aspenplus = Aspen_Plus
    }
}

/*
 * Keeps a registry of plug-ins keyed by mapping name and manages their lifecycle.
 * InitializeValvariaIntegrator fills the registry at startup. It first resolves built-in plug-ins
 * from the shared Unity container according to the run mode. It then reads extra assemblies listed
 * in AdditionModules.xml and any DLLs in the AdditionalModule folder, and DynamicLoadAssembly adds
 * their IModule types to the module catalog, loads them, and resolves a plug-in under each mapping
 * name. After that, callers use the dictionary to initialize, look up, refresh commands of, remove
 * or exit plug-ins.
 */
using Microsoft.Practices.Composite.Modularity;
using Unity;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace VALVARIA.ShellComponent
{
    public class PlugInManager : IValvariaPlugInManager
    {
        /// <summary>
        /// _dicValvariaIntegrator
        /// </summary>
        private Dictionary<string, IValvariaPlugIn> _dicValvariaIntegrator = new Dictionary<string, IValvariaPlugIn>();

        /// <summary>
        /// The container is fetched from the global accessor on every access rather than stored, so
        /// each resolve uses whatever container that accessor holds at that moment.
        /// </summary>
        public IUnityContainer Container
        {
            get
            {
                return VALVARIAGlobalObjectAccessor.Instance.UnityContainer;
            }
        }

        /// <summary>
        /// Add Plugin
        /// </summary>
        public void AddPlugIn(String mappingName, IValvariaPlugIn valvariaPlugIn)
        {
            // A null plug-in or an empty name is ignored silently. A name that is already present
            // makes Dictionary.Add throw ArgumentException, which is why DynamicAddPlugIn checks
            // ContainPlugIn first.
            if ((valvariaPlugIn != null) && (!string.IsNullOrEmpty(mappingName)))
            {
                this._dicValvariaIntegrator.Add(mappingName, valvariaPlugIn);
            }
        }


        /// <summary>
        /// ContainPlugIn
        /// </summary>
        public bool ContainPlugIn(string key)
        {
            // The default string comparer is ordinal and case-sensitive, so "PlugIn" and "plugin"
            // are different keys; a null key throws ArgumentNullException.
            if (this._dicValvariaIntegrator.ContainsKey(key))
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Exit All the Plug in.
        /// </summary>
        public void ExitAllPlugIn()
        {
            if (this._dicValvariaIntegrator == null)
                return;

            // An Exit that throws is swallowed, and the add-ins after it are still exited.
            foreach (var item in this._dicValvariaIntegrator)
            {
                try
                {
                    item.Value.Exit();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Get All the Plugin List
        /// </summary>
        public List<IValvariaPlugIn> GetAllPlugIn()
        {
            if (this._dicValvariaIntegrator == null)
                return null;

            // Copies the values into a new list in the dictionary's enumeration order, so callers
            // can change the list without touching the registry.
            List<IValvariaPlugIn> list = new List<IValvariaPlugIn>();
            foreach (var item in this._dicValvariaIntegrator)
            {
                list.Add(item.Value);
            }

            return list;
        }

        /// <summary>
        /// Get Plugin By ID
        /// </summary>
        public IValvariaPlugIn GetPlugInByID(Guid plugInID)
        {
            // Scans every plug-in. It returns null when no plug-in has this ID, and the first
            // match in enumeration order if several share it.
            return this._dicValvariaIntegrator.Values.Where(o => o.ID == plugInID).FirstOrDefault();
        }

        /// <summary>
        /// Get Plugin By Name
        /// </summary>
        public IValvariaPlugIn GetPlugInByName(string plugInName)
        {
            // Unlike ContainPlugIn and InitializePlugIn, a null or empty name yields null here
            // instead of an exception.
            if (string.IsNullOrEmpty(plugInName))
                return null;

            if (this._dicValvariaIntegrator.ContainsKey(plugInName))
            {
                return this._dicValvariaIntegrator[plugInName];
            }

            return null;
        }

        /// <summary>
        /// Initialize All the Plug in.
        /// </summary>
        public string InitializeAllPlugIn(object args)
        {
            // An empty string means every plug-in returned true; any other value is failure text.
            string result = string.Empty;
            try
            {
                if (this._dicValvariaIntegrator != null)
                {
                    foreach (var item in this._dicValvariaIntegrator)
                    {
                        bool bRet = item.Value.Initialize(args);
                        // A false return does not stop the loop. Each later failure overwrites
                        // result, so only the last failing key is reported.
                        if (!bRet)
                        {
                            result = string.Format(string.Format("{0} initialized failed", item.Key), VALVARIAShellResource.Shell_ProductName);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop at once and leaves the remaining plug-ins
                // uninitialized. Its message replaces any failure text gathered so far.
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Initialize Appoint Plug in
        /// </summary>
        public bool InitializePlugIn(string plugInName, object args)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown name. Otherwise
            // the plug-in's own success flag is returned.
            return this._dicValvariaIntegrator[plugInName].Initialize(args);   
        }

        /// <summary>
        /// Check and Refresh commands in plugin when each action.
        /// </summary>
        public void RefreshPlugInCommands()
        {
            // Iterates a copy from GetAllPlugIn, so the registry may change inside the command
            // callbacks without breaking this loop.
            List<IValvariaPlugIn> li = this.GetAllPlugIn();
            if (li == null)
                return;

            foreach (IValvariaPlugIn plugIn in li)
            {
                foreach (IValvariaPlugInCommand command in plugIn.GetUICommandList())
                {
                    // Only commands whose ImplementCommand is a DelegateCommand<object> are
                    // refreshed; commands of any other type are skipped.
                    DelegateCommand<object> dc = command.ImplementCommand as DelegateCommand<object>;
                    if (dc != null)
                    {
                        try
                        {
                            // RaiseCanExecuteChanged makes bound controls query CanExecute again.
                            // An exception from one command is swallowed so the rest still
                            // refresh.
                            dc.RaiseCanExecuteChanged();
                        }
                        catch (Exception)
                        {                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove PlugIn
        /// </summary>
        public void RemovePlugIn(string plugInName)
        {
            // Removing a name that is not present does nothing, because Dictionary.Remove just
            // returns false. The plug-in's Exit is not called here.
            this._dicValvariaIntegrator.Remove(plugInName);
        }

        /// <summary>
        /// Initialize ValvariaIntegrator Plugins
        /// </summary>
        public void InitializeValvariaIntegrator()
        {            
            // The run mode picks the built-ins. ApplicationStart gets the test add-in and the
            // library manager, both PIMS modes get the PIMS integrator, ExportImportLibraries gets
            // only the library manager, and any other mode adds none.
            IValvariaOptions options = Container.Resolve<IValvariaOptions>();
            switch (options.RunMode)
            {
                case VALVARIARunMode.ApplicationStart:
                    //Generate TestAddIn
                    IValvariaPlugIn testPlugIn = Container.Resolve<IValvariaPlugIn>("VALVARIATestAddIn");
                    // The return value of Initialize is not checked, so the plug-in is registered
                    // whether it succeeds or not.
                    testPlugIn.Initialize(null);
                    this.AddPlugIn("VALVARIATestAddIn", testPlugIn);

                    // Resolved by one name but registered under
                    // "ValvariaLibraryManagerIntegrator"; GetPlugInByName must use the mapping
                    // name.
                    IValvariaPlugIn libManagerAddIn = Container.Resolve<IValvariaPlugIn>("VALVARIALibraryManageAddIn");
                    libManagerAddIn.Initialize(null);
                    this.AddPlugIn("ValvariaLibraryManagerIntegrator", libManagerAddIn);
                    break;
                case VALVARIARunMode.PimsIntegrationImport:
                case VALVARIARunMode.PimsIntegrationExport:
                    IValvariaPlugIn pimsPlugIn = Container.Resolve<IValvariaPlugIn>("VALVARIAPimsIntegrator");
                    // Only the PIMS integrator receives the application start argument; the other
                    // built-ins get null.
                    pimsPlugIn.Initialize(options.AppStartArg);
                    this.AddPlugIn("VALVARIAPimsIntegrator", pimsPlugIn);

                    break;
                case VALVARIARunMode.ExportImportLibraries:
                    IValvariaPlugIn libManagerPlugIn = Container.Resolve<IValvariaPlugIn>("VALVARIALibraryManageAddIn");
                    libManagerPlugIn.Initialize(null);
                    this.AddPlugIn("ValvariaLibraryManagerIntegrator", libManagerPlugIn);

                    break;
            }


            // Both extra plug-in sources are found relative to the directory of this executing
            // assembly, not the process working directory.
            String strCurrentLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            #region LoadAddFeature
            string strXmlFileName = string.Format(@"{0}\AdditionModules.xml", strCurrentLocation);
            Dictionary<String, PlugInInfo> dicFilesToLoad = new Dictionary<string, PlugInInfo>();
            if (File.Exists(strXmlFileName))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(strXmlFileName);

                // Each child of the root ModuleList node is cast to XmlElement and read for its
                // AssemblyName, MappingName and ModuleName attributes.
                foreach (XmlNode node in doc.SelectSingleNode(@"ModuleList").ChildNodes)
                {
                    XmlElement xe = (XmlElement)node;


                    string FileName = xe.GetAttribute("AssemblyName").ToString();
                    string DllFile = FileName;
                    // For example, AssemblyName "Foo" becomes "<dir>\Foo.dll" for DllPath, while
                    // DllName keeps the raw "Foo". The suffix check is case-sensitive, so
                    // "Foo.DLL" becomes "Foo.DLL.dll".
                    if (!FileName.EndsWith(".dll"))
                    {
                        FileName = FileName + ".dll";
                    }

                    FileName = string.Format(@"{0}\{1}", strCurrentLocation, FileName);
                    string MappingName = xe.GetAttribute("MappingName");
                    string strModuleName = xe.GetAttribute("ModuleName");
                    PlugInInfo pii = new PlugInInfo();
                    pii.DllName = DllFile;
                    pii.DllPath = FileName;
                    pii.MappingName = MappingName;
                    pii.ModuleName = strModuleName;
                    // Dictionary.Add throws on a repeated MappingName. That ends the whole method
                    // before any module from the XML is loaded.
                    dicFilesToLoad.Add(MappingName, pii);
                }

                // XML-listed modules are loaded and resolved before the AdditionalModule folder is
                // scanned, so a mapping name registered here makes the folder pass skip that name
                // in DynamicAddPlugIn.
                this.DynamicLoadAssembly(dicFilesToLoad);
            }
            #endregion

            #region Load Add PlugIn
            string strAdditionalPlugInFolder = System.IO.Path.Combine(strCurrentLocation, "AdditionalModule");
            if (Directory.Exists(strAdditionalPlugInFolder))
            {
                Dictionary<String, PlugInInfo> dicAdditionPlugInList = new Dictionary<string, PlugInInfo>();
                // Without a search option EnumerateFiles is not recursive, so only files directly
                // in this folder are considered.
                IEnumerable<string> files = Directory.EnumerateFiles(strAdditionalPlugInFolder);
                IModuleManager moduleManager = (IModuleManager)Container.Resolve(typeof(IModuleManager));
                IModuleCatalog moduleCat = (IModuleCatalog)Container.Resolve(typeof(IModuleCatalog));
                foreach (string item in files)
                {
                    string extension = System.IO.Path.GetExtension(item);
                    // The extension test ignores case, so ".DLL" and ".dll" both qualify.
                    if (String.Equals(".dll", extension, StringComparison.OrdinalIgnoreCase))
                    {
                        PlugInInfo pii = new PlugInInfo();
                        pii.DllName = Path.GetFileName(item);
                        pii.DllPath = item;
                        // A DLL is kept only if it yields both a module name from a
                        // ModuleAttribute and a mapping name from a ValvariaPlugInRegister type.
                        // Both checks load the file with Assembly.LoadFrom.
                        pii.ModuleName = GetModuleName(item);
                        if (!string.IsNullOrEmpty(pii.ModuleName))
                        {
                            pii.MappingName = GetMappingName(item);
                            if (!string.IsNullOrEmpty(pii.MappingName))
                            {
                                // This uses indexer assignment rather than Add, so a later file
                                // with the same mapping name replaces an earlier one instead of
                                // throwing.
                                dicAdditionPlugInList[pii.MappingName] = pii;
                            }
                        }
                    }
                }
                DynamicLoadAssembly(dicAdditionPlugInList);
            }

            #endregion
        }

        /// <summary>
        /// DynamicLoadAssembly
        /// </summary>
        public void DynamicLoadAssembly(Dictionary<String, PlugInInfo> dicFilesToLoad)
        {
            IModuleManager moduleManager = (IModuleManager)Container.Resolve(typeof(IModuleManager));
            IModuleCatalog moduleCat = (IModuleCatalog)Container.Resolve(typeof(IModuleCatalog));
            Type IModuleType = typeof(IModule);
            foreach (var file in dicFilesToLoad)
            {
                try
                {
                    // LoadFile loads the exact path, and each public, non-abstract type
                    // implementing IModule is turned into a ModuleInfo by CreateModuleInfo. The
                    // query is lazy, so the types are inspected only when modulesToAdd is
                    // enumerated below, still inside the try.
                    var modulesToAdd = Assembly.LoadFile(file.Value.DllPath)
                                            .GetExportedTypes()
                                            .Where(IModuleType.IsAssignableFrom)
                                            .Where(t => t != IModuleType)
                                            .Where(t => !t.IsAbstract)
                                            .Select(t => this.CreateModuleInfo(t));

                    // Searches the catalog for the configured ModuleName of this DLL entry, not
                    // for the names of the types found. If that name is already there, none of
                    // this assembly's modules are added. The catalog and its items are cast to
                    // ModuleCatalog and ModuleInfo, so any other type ends in the catch.
                    bool bExistFlag = false;
                    foreach (IModuleCatalogItem item in (moduleCat as ModuleCatalog).Items)
                    {
                        if ((item as ModuleInfo).ModuleName == file.Value.ModuleName)
                        {
                            bExistFlag = true;
                        }
                    }

                    foreach (ModuleInfo item in modulesToAdd)
                    {
                        if (!bExistFlag)
                        {
                            (moduleCat as ModuleCatalog).AddModule(item);
                            // Modules are registered as OnDemand, so LoadModule requests this one
                            // right away, before DynamicAddPlugIn resolves from the container.
                            moduleManager.LoadModule(item.ModuleName);
                        }
                    }
                    // Runs even when the modules were already in the catalog. The container must
                    // resolve an IValvariaPlugIn under this mapping name, or the catch reports the
                    // DLL.
                    DynamicAddPlugIn(file);
                }
                catch (System.Exception)
                {
                    // A failure on one entry is reported through the message service, and the loop
                    // moves on to the next DLL.
                    VALVARIAMessageService.HandleMessage("Fail to initialize " + file.Value.DllName + Environment.NewLine + "Please remove it from PlugIn Manager.");
                }
            }
        }

        /// <summary>
        /// CreateModuleInfo
        /// </summary>
        private ModuleInfo CreateModuleInfo(Type type)
        {
            // The module name defaults to the simple type name. For example, class ReportModule
            // marked [Module(ModuleName = "Reports")] gets "Reports", and without the attribute it
            // gets "ReportModule".
            string moduleName = type.Name;

            // GetCustomAttributesData reads the attribute metadata without constructing it, and
            // the attribute is matched by full type name. Only a named ModuleName argument counts;
            // a constructor argument is ignored.
            var attribute = type.GetCustomAttributesData()
                                .FirstOrDefault(cad => cad.Constructor.DeclaringType.FullName ==
                                                        typeof(ModuleAttribute).FullName);
            if (attribute != null)
            {
                foreach (var argument in attribute.NamedArguments)
                {
                    if (argument.MemberInfo.Name == "ModuleName")
                    {
                        moduleName = (string)argument.TypedValue.Value;
                        break;
                    }
                }
            }

            // The entry records the type's assembly-qualified name and the assembly CodeBase as
            // Ref, with on-demand initialization.
            ModuleInfo moduleInfo = new ModuleInfo(moduleName, type.AssemblyQualifiedName)
            {
                InitializationMode = InitializationMode.OnDemand,
                Ref = type.Assembly.CodeBase,
            };
            return moduleInfo;
        }

        /// <summary>
        /// DynamicAddPlugIn
        /// </summary>
        private void DynamicAddPlugIn(KeyValuePair<String, PlugInInfo> file)
        {
            // Skips names that are already registered, such as built-ins added earlier under the
            // same key, so AddPlugIn never meets a duplicate from this path.
            if (ContainPlugIn(file.Key))
                return;

            IValvariaPlugIn plugIn = Container.Resolve<IValvariaPlugIn>(file.Key);
            // The result of Initialize is ignored, so the plug-in is registered even if it reports
            // failure.
            plugIn.Initialize(null);
            AddPlugIn(file.Key, plugIn);
        }

        /// <summary>
        /// LoadPlugInModule
        /// </summary>
        private void LoadPlugInModule(IValvariaPlugIn plugin)
        {
            IModuleManager moduleManager = (IModuleManager)Container.Resolve(typeof(IModuleManager));
            IModuleCatalog moduleCat = (IModuleCatalog)Container.Resolve(typeof(IModuleCatalog));
            Type iModuleType = typeof(IModule);
            FileInfo fi = new FileInfo(Assembly.GetExecutingAssembly().Location);
            string dir = fi.DirectoryName;
            // Each listed path is used as given. A relative path is checked against the process's
            // current directory, and a missing file is reported and skipped.
            foreach (string item in plugin.ModuleAssemblies)
            {
                string itemFullPath = item;
                if (!File.Exists(itemFullPath))
                {
                    VALVARIAMessageService.HandleMessage("Fail to load " + item);
                    continue;
                }

                var modulesToAdd = Assembly.LoadFile(itemFullPath)
                                        .GetExportedTypes()
                                        .Where(iModuleType.IsAssignableFrom)
                                        .Where(t => t != iModuleType)
                                        .Where(t => !t.IsAbstract)
                                        .Select(t => this.CreateModuleInfo(t));

                // Compares every catalog entry with the module names found in this assembly. A
                // single match blocks adding all of the assembly's modules.
                bool bExistFlag = false;
                foreach (IModuleCatalogItem iCatItem in (moduleCat as ModuleCatalog).Items)
                {
                    string modName = (iCatItem as ModuleInfo).ModuleName;
                    ModuleInfo config = modulesToAdd.FirstOrDefault(m => string.Equals(modName, m.ModuleName));
                    if (config != null)
                    {
                        bExistFlag = true;
                    }
                }
                foreach (ModuleInfo mod in modulesToAdd)
                {
                    if (!bExistFlag)
                    {
                        (moduleCat as ModuleCatalog).AddModule(mod);
                        moduleManager.LoadModule(mod.ModuleName);
                    }
                }

            }
        }

        /// <summary>
        /// DynamicRemoveAssembly
        /// </summary>
        public void DynamicRemoveAssembly(Dictionary<String, PlugInInfo> dicFilesToRemove)
        {
            // This only removes mapping names from the registry. The loaded assemblies and catalog
            // entries stay in place.
            foreach (var item in dicFilesToRemove)
            {
                DynamicRemovePlugIn(item);
            }
        }

        /// <summary>
        /// DynamicRemovePlugIn
        /// </summary>
        private void DynamicRemovePlugIn(KeyValuePair<String, PlugInInfo> file)
        {
            // Names that are not registered are skipped, so the container is not queried for them.
            if (!ContainPlugIn(file.Key))
                return;

            IValvariaPlugIn plugIn = Container.Resolve<IValvariaPlugIn>(file.Key);
            RemovePlugIn(file.Key);
        }

        /// <summary>
        /// GetMappingName
        /// </summary>
        public static string GetMappingName(string assemblyName)
        {
            // assemblyName is treated as a file path. The method returns null for a missing file,
            // an assembly that fails to load, or one with no type named ValvariaPlugInRegister.
            Assembly assembly = null;

            try
            {
                if (IsPathValid(assemblyName))
                {
                    // If LoadFrom throws, the catch below leaves assembly null, which leads to the
                    // null return.
                    assembly = Assembly.LoadFrom(assemblyName);
                }
                else
                {
                    //Path to the dlls is invalid
                    return null;
                }
            }
            catch (Exception)
            {
                // Basically do nothing, it's not our Plugin assembly
            }

            Type pluginKeyType = null;
            Object pluginKeyObject;
            if (assembly != null)
            {
                pluginKeyType = assembly.GetTypes()
                       .FirstOrDefault(t => t.Name == "ValvariaPlugInRegister");

            }

            if (pluginKeyType == null)
            {
                return null;
            }

            if (IsPathValid(assemblyName))
            {                
                // CreateInstance needs a public parameterless constructor on the register type.
                pluginKeyObject = Assembly.GetAssembly(pluginKeyType).CreateInstance(pluginKeyType.FullName);
            }
            else
            {
                return null;
            }

            // Reads the PlugInRegisterKey property by reflection and returns it as text. The
            // folder scan uses this value as the mapping name that DynamicAddPlugIn later resolves
            // from the container.
            return pluginKeyType.InvokeMember("PlugInRegisterKey",
                                              System.Reflection.BindingFlags.GetProperty, null, pluginKeyObject, null).ToString();
        }

        /// <summary>
        /// GetModuleName
        /// </summary>
        public static string GetModuleName(string assemblyPath)
        {
            // Picks the first type that implements an interface named IModule. Returns null
            // when there is none, it has no ModuleAttribute, or the file is no loadable assembly.
            string moduleName = null;

            Type attribute = null;
            try
            {
                attribute = Assembly.LoadFrom(assemblyPath)
                                    .GetTypes()
                                    .Where(t => t.GetInterfaces() != null && t.GetInterfaces().Any(i => i.Name == "IModule"))
                                    .FirstOrDefault();
            }
            catch (Exception)
            {
                // Not a .NET assembly, or its types cannot be loaded: not our plug-in.
            }

            if (attribute == null)
                return moduleName;

            // Attributes are matched by runtime type here, whereas CreateModuleInfo matches by
            // full name. If more than one is a ModuleAttribute, the last one enumerated wins.
            foreach (System.Attribute a in System.Attribute.GetCustomAttributes(attribute))          // gain custom attribute.
            {
                ModuleAttribute attri = a as ModuleAttribute;
                if (attri != null)
                {
                    moduleName = attri.ModuleName;
                }
            }

            return moduleName;
        }

        /// <summary>
        /// Determine if the path is valid
        /// </summary>
        public static bool IsPathValid(string assemblyName)
        {
            bool bRet = true;
            // A null path gives false instead of an exception. File.Exists also returns false for
            // a directory or a path it cannot access.
            if (assemblyName == null || !File.Exists(assemblyName))
            {
                bRet = false;
            }

            return bRet;
        }
       
    }
}

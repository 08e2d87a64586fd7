/*
 * Tests PlugInManager as a registry of add-ins by name and ID, its lifecycle calls over the
 * registered add-ins, and its loading from three sources: built-in add-ins chosen by the options'
 * run mode, modules listed in AdditionModules.xml beside the manager's assembly, and DLLs dropped
 * into the AdditionalModule folder. Each loading test builds the host, sets the run mode on the
 * host's options, writes the module list from assembly and mapping name pairs, then calls
 * InitializeValvariaIntegrator. Dispose removes the module list, copied DLLs and the additional
 * folder so tests do not see each other's files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelneLia.TorroRex.ShellComponent;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Composite.Presentation.Commands;
using Unity;
using VALVARIA.EngineStandIn;
using VALVARIA.ShellComponent;
using Xunit;

namespace VALVARIA.Tests
{
    public class PlugInManagerTests : IDisposable
    {
        // The plug-in manager looks for add-ins beside its own assembly, which is beside the tests.
        private static readonly string BinFolder = Path.GetDirectoryName(typeof(PlugInManager).Assembly.Location);
        /// <summary>
        /// The DLL built from the test add-in project; its mapping and module names are what the
        /// loading tests look for.
        /// </summary>
        private static readonly string AddInPath = Path.Combine(BinFolder, "VALVARIA.Tests.AddIn.dll");
        private static readonly string XmlPath = Path.Combine(BinFolder, "AdditionModules.xml");
        private static readonly string AdditionalFolder = Path.Combine(BinFolder, "AdditionalModule");
        /// <summary>
        /// Must equal the key the test add-in registers itself under.
        /// </summary>
        private const string AddInMapping = "TestAddInMapping";

        /// <summary>
        /// The module list is listed from the start because most loading tests write it;
        /// File.Delete does nothing when the file is absent.
        /// </summary>
        private readonly List<string> _filesToDelete = new List<string> { XmlPath };

        public void Dispose()
        {
            _filesToDelete.ForEach(File.Delete);
            if (Directory.Exists(AdditionalFolder))
            {
                Directory.Delete(AdditionalFolder, true);
            }
        }

        private static PlugInManager CreateManager(VALVARIARunMode runMode, out IUnityContainer container)
        {
            container = TestHost.Create();
            ((VALVARIAOptions)container.Resolve<IValvariaOptions>()).RunMode = runMode;
            return new PlugInManager();
        }

        private static void WriteModuleList(params string[] assemblyAndMappingNames)
        {
            string modules = string.Empty;
            // Arguments come in pairs, assembly name then mapping name, and every entry uses the
            // test add-in's module name; ("A", "M") gives one Module element with AssemblyName A
            // and MappingName M.
            for (int i = 0; i < assemblyAndMappingNames.Length; i += 2)
            {
                modules += string.Format("<Module AssemblyName=\"{0}\" MappingName=\"{1}\" ModuleName=\"TestAddInModule\"/>", assemblyAndMappingNames[i], assemblyAndMappingNames[i + 1]);
            }
            // The whole file is rewritten, so each call replaces any earlier list.
            File.WriteAllText(XmlPath, "<ModuleList>" + modules + "</ModuleList>");
        }

        [Fact]
        public void RegistryAddsFindsListsAndRemovesAddIns()
        {
            var manager = new PlugInManager();
            var first = new FakePlugIn();
            var second = new FakePlugIn();
            manager.AddPlugIn("First", first);
            manager.AddPlugIn("Second", second);

            Assert.Same(first, manager.GetPlugInByName("First"));
            Assert.Same(second, manager.GetPlugInByID(second.ID));
            Assert.True(manager.ContainPlugIn("Second"));
            // GetAllPlugIn is expected in the order the add-ins were added.
            Assert.Equal(new IValvariaPlugIn[] { first, second }, manager.GetAllPlugIn());

            manager.RemovePlugIn("First");
            Assert.False(manager.ContainPlugIn("First"));
            // After removal the name lookup gives null rather than throwing.
            Assert.Null(manager.GetPlugInByName("First"));
        }

        [Fact]
        public void RegistryRulesForNamesAndMissingAddIns()
        {
            var manager = new PlugInManager();
            manager.AddPlugIn("Name", new FakePlugIn());
            // A null add-in and an empty name are both skipped without an error, which is why only
            // one add-in is counted below.
            manager.AddPlugIn("Skipped", null);
            manager.AddPlugIn("", new FakePlugIn());

            // A repeated name throws instead of replacing the first entry.
            Assert.Throws<ArgumentException>(() => manager.AddPlugIn("Name", new FakePlugIn()));
            Assert.Single(manager.GetAllPlugIn());
            Assert.Null(manager.GetPlugInByName(null));
            Assert.Null(manager.GetPlugInByName("Unknown"));
            Assert.Null(manager.GetPlugInByID(Guid.NewGuid()));
            // Lookups differ on null: GetPlugInByName gives null while ContainPlugIn throws;
            // InitializePlugIn on an unknown name throws as well.
            Assert.Throws<ArgumentNullException>(() => manager.ContainPlugIn(null));
            Assert.Throws<KeyNotFoundException>(() => manager.InitializePlugIn("Unknown", null));
        }

        [Fact]
        public void LifecycleInitializesExitsAndRefreshesTheAddIns()
        {
            var manager = new PlugInManager();
            int refreshed = 0;
            var command = new DelegateCommand<object>(o => { }, o => true);
            command.CanExecuteChanged += (s, e) => refreshed++;
            var first = new FakePlugIn { ImplementCommand = command };
            var second = new FakePlugIn();
            manager.AddPlugIn("First", first);
            manager.AddPlugIn("Second", second);

            // An empty string means every add-in initialized.
            Assert.Equal(string.Empty, manager.InitializeAllPlugIn("all"));
            Assert.True(manager.InitializePlugIn("Second", "one"));
            manager.RefreshPlugInCommands();
            manager.ExitAllPlugIn();

            Assert.Equal(new object[] { "all" }, first.InitializeArgs);
            // Second was initialized twice, once by the call for all and once by name, each time
            // with that call's argument.
            Assert.Equal(new object[] { "all", "one" }, second.InitializeArgs);
            // Only First has a command, so the refresh raises CanExecuteChanged exactly once.
            Assert.Equal(1, refreshed);
            Assert.True(first.Exited && second.Exited);
        }

        [Fact]
        public void LifecycleReportsFailuresAndExitsTheAddInsAfterAThrowingExit()
        {
            var manager = new PlugInManager();
            // First fails to initialize and throws on Exit; Second also fails to initialize.
            manager.AddPlugIn("First", new FakePlugIn { OnInitialize = () => false, OnExit = () => { throw new InvalidOperationException(); } });
            manager.AddPlugIn("Second", new FakePlugIn { OnInitialize = () => false });
            var last = new FakePlugIn();
            manager.AddPlugIn("Last", last);

            // Both First and Second fail, yet the expected message names only Second.
            Assert.Equal("Second initialized failed", manager.InitializeAllPlugIn(null));
            manager.ExitAllPlugIn();
            // Last still exits although First's Exit threw before it.
            Assert.True(last.Exited);

            last.OnInitialize = () => { throw new InvalidOperationException("broken"); };
            // When an Initialize throws, the result is only the exception's message, not the
            // failure text for Second.
            Assert.Equal("broken", manager.InitializeAllPlugIn(null));
        }

        [Fact]
        public void RefreshGoesOnWhenACommandHandlerThrows()
        {
            var manager = new PlugInManager();
            var throwing = new DelegateCommand<object>(o => { });
            // This handler throws; the test checks that the refresh still reaches the next
            // add-in's command.
            throwing.CanExecuteChanged += (s, e) => { throw new InvalidOperationException(); };
            bool refreshed = false;
            var next = new DelegateCommand<object>(o => { });
            next.CanExecuteChanged += (s, e) => refreshed = true;
            manager.AddPlugIn("Throwing", new FakePlugIn { ImplementCommand = throwing });
            manager.AddPlugIn("Next", new FakePlugIn { ImplementCommand = next });

            manager.RefreshPlugInCommands();

            Assert.True(refreshed);
        }

        [Fact]
        public void LoadingAddsTheRunModeAddInsThenTheListedAndDroppedModules()
        {
            IUnityContainer container;
            PlugInManager manager = CreateManager(VALVARIARunMode.ApplicationStart, out container);
            // The list names the test add-in, which is added alongside the two add-ins expected
            // for this run mode.
            WriteModuleList("VALVARIA.Tests.AddIn", AddInMapping);

            manager.InitializeValvariaIntegrator();

            Assert.True(manager.ContainPlugIn("VALVARIATestAddIn"));
            Assert.True(manager.ContainPlugIn("ValvariaLibraryManagerIntegrator"));
            Assert.Equal("VALVARIA.Tests.AddIn.TestAddIn", manager.GetPlugInByName(AddInMapping).GetType().FullName);
            // Two run-mode add-ins plus the listed one make three.
            Assert.Equal(3, manager.GetAllPlugIn().Count);
        }

        [Theory]
        [InlineData(VALVARIARunMode.PimsIntegrationImport, "VALVARIAPimsIntegrator")]
        [InlineData(VALVARIARunMode.PimsIntegrationExport, "VALVARIAPimsIntegrator")]
        [InlineData(VALVARIARunMode.ExportImportLibraries, "ValvariaLibraryManagerIntegrator")]
        [InlineData(VALVARIARunMode.Full, null)]
        public void EachRunModeHasItsOwnBuiltInAddIns(VALVARIARunMode runMode, string expected)
        {
            IUnityContainer container;
            PlugInManager manager = CreateManager(runMode, out container);
            var options = (VALVARIAOptions)container.Resolve<IValvariaOptions>();
            options.AppStartArg = "start";
            var pims = new FakePlugIn();
            // A fake under the PIMS integrator name shows whether the manager resolves and
            // initializes it for the given run mode.
            container.RegisterInstance<IValvariaPlugIn>("VALVARIAPimsIntegrator", pims);

            manager.InitializeValvariaIntegrator();

            // Full run mode adds no run-mode add-in; each other mode adds one.
            Assert.Equal(expected == null ? 0 : 1, manager.GetAllPlugIn().Count);
            if (expected != null)
            {
                Assert.True(manager.ContainPlugIn(expected));
            }
            // Only the PIMS add-in is given the start argument.
            Assert.Equal(expected == "VALVARIAPimsIntegrator" ? new object[] { "start" } : new object[0], pims.InitializeArgs);
        }

        [Fact]
        public void ModuleListAppendsDllOnlyToNamesNotEndingInLowerCaseDll()
        {
            IUnityContainer container;
            PlugInManager manager = CreateManager(VALVARIARunMode.Full, out container);
            // The list gives VALVARIA.Tests.AddIn.DLL; as it does not end in lower-case dll, .dll
            // is appended and VALVARIA.Tests.AddIn.DLL.dll is the file loaded, so this copy must
            // exist.
            string upperCasePath = Path.Combine(BinFolder, "VALVARIA.Tests.AddIn.DLL.dll");
            File.Copy(AddInPath, upperCasePath, true);
            _filesToDelete.Add(upperCasePath);
            WriteModuleList("VALVARIA.Tests.AddIn.DLL", AddInMapping);

            manager.InitializeValvariaIntegrator();

            Assert.True(manager.ContainPlugIn(AddInMapping));
        }

        [Fact]
        public void ModuleListWithARepeatedMappingNameThrowsBeforeLoading()
        {
            IUnityContainer container;
            PlugInManager manager = CreateManager(VALVARIARunMode.Full, out container);
            // Two entries share one mapping name.
            WriteModuleList("VALVARIA.Tests.AddIn", AddInMapping, "VALVARIA.Tests.AddIn", AddInMapping);

            Assert.Throws<ArgumentException>(() => manager.InitializeValvariaIntegrator());
            // The throw comes before any add-in is added, leaving the registry empty.
            Assert.Empty(manager.GetAllPlugIn());
        }

        [Fact]
        public void AdditionalModuleFolderLoadsAddInDllsOnly()
        {
            IUnityContainer container;
            PlugInManager manager = CreateManager(VALVARIARunMode.Full, out container);
            Directory.CreateDirectory(AdditionalFolder);
            // The upper-case .DLL extension is still picked up: the single add-in expected below
            // can only come from this copy.
            File.Copy(AddInPath, Path.Combine(AdditionalFolder, "AddIn.DLL"));
            // The engine stand-in's DLL has a module name but no mapping name.
            File.Copy(typeof(EngineStandInModule).Assembly.Location, Path.Combine(AdditionalFolder, "NoMapping.dll"));
            // This test assembly has no module name, so it is expected to be skipped.
            File.Copy(typeof(PlugInManagerTests).Assembly.Location, Path.Combine(AdditionalFolder, "NoModule.dll"));
            File.WriteAllText(Path.Combine(AdditionalFolder, "Notes.txt"), "not a DLL");
            // A .dll that is not an assembly must be skipped without failing the load.
            File.WriteAllText(Path.Combine(AdditionalFolder, "Native.dll"), "not an assembly");

            manager.InitializeValvariaIntegrator();

            Assert.NotNull(manager.GetPlugInByName(AddInMapping));
            Assert.Single(manager.GetAllPlugIn());
        }

        [Fact]
        public void AModuleAlreadyInTheCatalogIsNotLoadedAgainButItsAddInIsAdded()
        {
            IUnityContainer container;
            PlugInManager manager = CreateManager(VALVARIARunMode.Full, out container);
            ((ModuleCatalog)container.Resolve<IModuleCatalog>()).AddModule(new ModuleInfo("TestAddInModule", "VALVARIA.Tests.AddIn.TestAddInModule"));
            var registered = new FakePlugIn();
            // Registering a fake under the mapping name beforehand shows which instance the
            // manager picks up.
            container.RegisterInstance<IValvariaPlugIn>(AddInMapping, registered);

            manager.DynamicLoadAssembly(new Dictionary<string, PlugInInfo>
            {
                { AddInMapping, new PlugInInfo { DllPath = AddInPath, MappingName = AddInMapping, ModuleName = "TestAddInModule" } }
            });

            // Loading the module again would have registered its own add-in over this one.
            Assert.Same(registered, manager.GetPlugInByName(AddInMapping));
            // The fake was initialized once, with a null argument.
            Assert.Equal(new object[] { null }, registered.InitializeArgs);

            // Removal goes by key; the PlugInInfo can be empty.
            manager.DynamicRemoveAssembly(new Dictionary<string, PlugInInfo> { { AddInMapping, new PlugInInfo() } });
            Assert.False(manager.ContainPlugIn(AddInMapping));
        }

        [Fact]
        public void MappingAndModuleNamesAreReadFromTheDll()
        {
            string noAddIn = typeof(EngineStandInModule).Assembly.Location;

            Assert.Equal(AddInMapping, PlugInManager.GetMappingName(AddInPath));
            Assert.Equal("TestAddInModule", PlugInManager.GetModuleName(AddInPath));
            // The engine assembly has a module but no mapping name, and this test assembly has no
            // module name, so both give null; a missing file also gives null instead of throwing.
            Assert.Null(PlugInManager.GetMappingName(noAddIn));
            Assert.Null(PlugInManager.GetModuleName(typeof(PlugInManagerTests).Assembly.Location));
            Assert.Null(PlugInManager.GetMappingName(Path.Combine(BinFolder, "Missing.dll")));
            Assert.True(PlugInManager.IsPathValid(AddInPath));
            // A null path is not valid.
            Assert.False(PlugInManager.IsPathValid(null));
        }
    }
}

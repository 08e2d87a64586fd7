/*
 * Acts as the shell's document: it owns the ribbon commands and the list of view models shown in
 * the shell, and it reaches case, options, plot and component state through the Unity container.
 * The constructor builds the commands, subscribes to aggregator events, loads a native library
 * from the assembly's folder, restores the options and then starts the plug-in manager. Most of
 * those events lead to RefreshCommandsExecuteStatus, which makes every ribbon command ask again
 * whether it can run. Current-case state is held by the case manager resolved on each access, not
 * by this object. RefreshCase keeps a case view model at the front of ModelList and adds library
 * and PIMS table models when they are missing.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;
using Microsoft.Win32;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Dialogs;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace BelneLia.TorroRex.ShellComponent
{
    public partial class VALVARIADocument : IValvariaDocument, INotifyPropertyChanged, IDisposable
    {
        private const string VALVARIA_FILE_REGKEY = @"SOFTWARE\BelneLia\VALVARIA\1.0";
        /// <summary>
        /// Each ribbon is created by its property getter on first read and cached here; the setters
        /// replace it outright.
        /// </summary>
        private XamRibbon _propertyManageRibbon = null;
        private XamRibbon _mainRibbon = null;
        /// <summary>
        /// Handles returned by the native LoadLibrary call in the constructor, kept for the life of
        /// the document.
        /// </summary>
        private List<IntPtr> LoadLibrarys = new List<IntPtr>();
        // The host hands in its application object when the container builds the document.
        [Dependency]
        public CommonShellApplication Application { get; set; }
        public IValvariaPlugInManager AAMPlugInManager { get; set; }
        private bool _isNewFlag = true;
        private bool _IsOpenCase = false;
        private Visibility _MCCharacterizationMenuVisibility = Visibility.Collapsed;
        private Visibility _CharacterizationSplitButtonVisibility = Visibility.Visible;
        
        private bool _IsKey = false;

        private string _applicationTitle;
       
        private DelegateCommand<object> _SaveCommand;
        private DelegateCommand<object> _SaveAsCommand;
        private DelegateCommand<object> _PrintPreviewCommand;
        private DelegateCommand<object> _PrintCommand;
        private DelegateCommand<object> _PrintSetupCommand;

        private ICommand _newAssayCommand;
        private ICommand _defaultCharacterizeCommand;
        private ICommand _plugInCommand;
        private ICommand _optionsCommand;

        private ObservableCollection<IValvariaViewModel> _modelList = new ObservableCollection<IValvariaViewModel>();
        /// <summary>
        /// Default file name for a new case: the localized new-case name with the .valvaria
        /// extension appended.
        /// </summary>
        private string _Filename = VALVARIAShellResource.TextNewCaseFileName + ".valvaria";
        private List<IValvariaAssay> _LibraryImportedAssays = new List<IValvariaAssay>();
        private Visibility _importCrudeSuiteVisible = Visibility.Collapsed;
      
        /// <summary>
        /// Unit set names in the order SI, Metric, English; the global unit set starts as the first
        /// of these, SI.
        /// </summary>
        private List<string> _UnitSets = new List<string>() { VALVARIABasicScreensResource.TextUnitSetSI, VALVARIABasicScreensResource.TextUnitSetMetric, VALVARIABasicScreensResource.TextUnitSetEnglish };
       
        /// <summary>
        /// Case and library unit-set selections start empty until one is chosen.
        /// </summary>
        private string _SelectedUnitSetCase = string.Empty;
        private string _SelectedUnitSetLibrary = string.Empty;

        private string _GlobalUnitSet = VALVARIABasicScreensResource.TextUnitSetSI;
        private bool _ShowMCDetails = false;
        private bool _isGlobalUnitSetChanged = false;

        /// <summary>
        /// The order of steps matters. The container must be stored first because the CaseList
        /// setter resolves the case manager from it. The commands are built before the event
        /// subscriptions because the refresh handlers read them.
        /// </summary>
        public VALVARIADocument(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            AAMPlugInManager = new VALVARIA.ShellComponent.PlugInManager();
            InitializeCommands();
            // Hands the case manager a new empty list, so any cases it held before this document
            // was built are dropped.
            CaseList = new List<IValvariaCase>();
            ModelList = new ObservableCollection<IValvariaViewModel>();
            // Every add, insert or removal on ModelList now publishes whether the ribbon tab
            // should be shown.
            ModelList.CollectionChanged += new NotifyCollectionChangedEventHandler(ModelList_CollectionChanged);
            DisplayContextRibbon = false;
            EventAggregator.GetEvent<VALVARIAActiveScreenChangedEvent>().Subscribe(OnActiveScreenChanged);
            EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>().Subscribe(VALVARIARefreshCharacterizeButtonEventHandler);

            // Both of these events share one handler, whose argument is optional and ignored.
            EventAggregator.GetEvent<VALVARIARefreshRibbonButtonsEvent>().Subscribe(RefreshCommandsExecuteStatus);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(RefreshCommandsExecuteStatus);
            EventAggregator.GetEvent<VALVARIAUpdatePlotGalleryEvent>().Subscribe(OnUpdatePlotGallery);
            EventAggregator.GetEvent<VALVARIASelectedGroupChangingEvent>().Subscribe(OnSelectedGroupChanged);
            // Application.Current is null when no WPF Application object exists, and then the
            // default styles are not merged.
            if (System.Windows.Application.Current != null)
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(VALVARIADefaultStyles.CreateBasicResDictionary());
            }
            // The folder of the assembly that contains this class is the base for the native
            // library paths below.
            FileInfo info = new FileInfo(Assembly.GetAssembly(typeof(VALVARIADocument)).Location);
            IntPtr libPtr;
            string libPath=info.DirectoryName + "\\ABMLdlld.dll";
            // If the first library file name is not present, the second name is loaded from the
            // same folder instead.
            if (File.Exists(libPath))
            {
                libPtr = NativeMethods.LoadLibrary(libPath);
            }
            else
            {
                libPtr = NativeMethods.LoadLibrary(info.DirectoryName + "\\ABMLdll.dll");
            }
            LoadLibrarys.Add(libPtr);
             
            // Fills the [Dependency] members of the global accessor singleton from this container
            // before anything reads them.
            UnityContainer.BuildUp(VALVARIAGlobalObjectAccessor.Instance);
            // Options are restored before the plug-in manager starts and before either ribbon
            // reads RunMode.
            var o = UnityContainer.Resolve<IValvariaOptions>();
            o.RestoreSetting();
            // The plug-in manager takes the container from the global accessor, so the add-ins
            // are loaded once the accessor is built up.
            AAMPlugInManager.InitializeValvariaIntegrator();
        }
        /// <summary>
        /// Resolves the add-in registered under this name. The launching event is published before
        /// Initialize is called, so subscribers see the launch before the add-in runs.
        /// </summary>
        private void InitializeLibraryMigration()
        {
            IValvariaPlugIn LibraryMigrationPlugIn = UnityContainer.Resolve<IValvariaPlugIn>("VALVARIALibraryMigrationAddIn");
            EventAggregator.GetEvent<VALVARIACustomDataMigrationLaunchingEvent>().Publish(new VALVARIACustomDataMigrationLaunchingEventArgs());
            LibraryMigrationPlugIn.Initialize(null);
        }

        private void OnUpdatePlotGallery(VALVARIAUpdatePlotGalleryEventArgs e)
        {
            UpdatePlotGallery();
        }
        
        

        /// <summary>
        /// The flag is flipped rather than set, so every call changes its value; only the change
        /// matters. This throws if MainRibbon has been set to a ribbon that is not an VALVARIARibbon.
        /// </summary>
        private void UpdatePlotGallery()
        {
            (MainRibbon as VALVARIARibbon).TriggerPlotToRefresh = !(MainRibbon as VALVARIARibbon).TriggerPlotToRefresh; 
        }

        /// <summary>
        /// The plot screens of the plot gallery belong to the plot manager registered in the
        /// container.
        /// </summary>
        public IValvariaPlotManager GetPlotManager()
        {
            return UnityContainer.Resolve<IValvariaPlotManager>();
        }

        /// <summary>
        /// The screen argument is ignored; any change of active screen only makes the commands ask
        /// again whether they can run.
        /// </summary>
        private void OnActiveScreenChanged(object activeScreen)
        {
            RefreshCommandsExecuteStatus();
        }

        /// <summary>
        /// The group argument is ignored; only the command states are refreshed.
        /// </summary>
        private void OnSelectedGroupChanged(object selectedGroup)
        {
            RefreshCommandsExecuteStatus();
        }

        /// <summary>
        /// Both characterize commands ask again whether they can run, and the button's tooltip is
        /// read again.
        /// </summary>
        private void VALVARIARefreshCharacterizeButtonEventHandler(object args)
        {
            (CharacterizeAssayCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            (CharacterizeAssayWithoutAdjustingCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
            DefaultCharacterizeToolTip = null;
        }

        /// <summary>
        /// Every command of the document asks again whether it can run, and so do the add-ins'
        /// commands.
        /// </summary>
        private void RefreshCommandsExecuteStatus(object args = null)
        {
            // The twenty commands refreshed here must be listed by hand; a new ribbon command must
            // also be added to this array, or its enabled state will not follow events. The print
            // commands are not in it.
            ICommand[] commands =
            {
                SaveCommand, SaveAsCommand, ImportAssayFromExcelCommand, ImportAssayFromTextCommand, ImportAssayFromSpiralCommand,
                ImportCrudeSuiteCommand, ImportFromPIMSCommand, NewAssayCommand, CharacterizeAssayCommand,
                CharacterizeAssayWithoutAdjustingCommand, BlendCommand, ImportLibraryAssayCommand, AssayDownloadCommand,
                GenerateReportCommand, AssayWatcherCommand, OptionsCommand, PlugInCommand, ReCutPIMSMappingCommand,
                MigrateCustomLibraryCommand, ManageAssayLibraryCommand
            };
            foreach (ICommand command in commands)
            {
                // Entries that are null or are not DelegateCommand<object> are skipped without
                // error.
                DelegateCommand<object> delegateCommand = command as DelegateCommand<object>;
                if (delegateCommand != null)
                {
                    delegateCommand.RaiseCanExecuteChanged();
                }
            }
            // The add-ins' own commands are refreshed after the document's.
            AAMPlugInManager.RefreshPlugInCommands();
        }

        

        /// <summary>
        /// Calling GetCurrentCase can make the first case current as a side effect. A view model
        /// matches when its Type string is the case view model and its data object equals the
        /// current case. The method returns null when there is no case or no such model.
        /// </summary>
        public IValvariaViewModel GetCurrentCaseModel()
        {
            IValvariaCase currentCase = GetCurrentCase();
            if (currentCase == null)
            {
                return null;
            }
            foreach(IValvariaViewModel model in ModelList)
            {
                if (model.Type == "VALVARIACaseViewModel")
                {
                    IValvariaCase tmpCase = model.GetDataObject() as IValvariaCase;
                    if (tmpCase != null && tmpCase.Equals(currentCase))
                    {
                        return model;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first model whose Type is the PIMS table view model, or null if none exists.
        /// </summary>
        public IValvariaViewModel GetPimsTableModel()
        {
            IValvariaViewModel pimsTableModel = null;
            if (ModelList != null)
            {
                pimsTableModel = ModelList.FirstOrDefault(m => string.Equals(m.Type, "VALVARIAPimsTableViewModel"));
            }
            return pimsTableModel;
        }

        public bool DisplayContextRibbon { get; set; }

        /// <summary>
        /// The run mode is read from the options on every get. The ribbon exists only in Full mode,
        /// and in any other mode the getter returns null even if a ribbon was assigned through the
        /// setter.
        /// </summary>
        public XamRibbon PropertyManageRibbon
        {
            get
            {
                var options = UnityContainer.Resolve<IValvariaOptions>();
                if (options.RunMode == VALVARIARunMode.Full)
                {
                    if (_propertyManageRibbon == null)
                    {
                        // Built once and cached, with the document attached so the ribbon's
                        // commands bind to this object.
                        _propertyManageRibbon = new VALVARIARibbon();
                        (_propertyManageRibbon as VALVARIARibbon).Document = this;

                        // The home tab must be taken before Tabs.Clear so it can be re-added
                        // alone. If no tab is named VALVARIATabHome, the Header assignment throws.
                        RibbonTabItem PropertyManageButton = _propertyManageRibbon.Tabs.FirstOrDefault(t => t.Name.Equals("VALVARIATabHome"));
                        PropertyManageButton.Header = "Assay Property Management";

                        _propertyManageRibbon.Tabs.Clear();
                        _propertyManageRibbon.Tabs.Add(PropertyManageButton);
                    }
                    return _propertyManageRibbon;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                _propertyManageRibbon = value;
                OnPropertyChanged("PropertyManageRibbon");
            }
        }

        /// <summary>
        /// The ribbon is built on first read and then cached, so a later change of run mode does
        /// not rebuild it.
        /// </summary>
        public XamRibbon MainRibbon
        {
            get
            {
                if (_mainRibbon == null)
                {
                    _mainRibbon = new VALVARIARibbon();
                    (_mainRibbon as VALVARIARibbon).Document = this;
                    var options = UnityContainer.Resolve<IValvariaOptions>();
                    (_mainRibbon as VALVARIARibbon).ResetGroup(options.RunMode);
                    // If no tab is named VALVARIATabHome, WorkButtons is null and the Header
                    // assignment throws.
                    RibbonTabItem WorkButtons = _mainRibbon.Tabs.FirstOrDefault(t => t.Name.Equals("VALVARIATabHome"));
                    WorkButtons.Header = "Assay Management";

                    // Only in Full mode is the ribbon cut down to the home tab; other modes keep
                    // every tab.
                    if (options.RunMode == VALVARIARunMode.Full)
                    {
                        _mainRibbon.Tabs.Clear();
                        _mainRibbon.Tabs.Add(WorkButtons);
                    }
                }
                return _mainRibbon;
            }

            set
            {
                _mainRibbon = value;
                OnPropertyChanged("MainRibbon");
            }
        }
        /// <summary>
        /// Most commands pair an execute method with a CanExecute method, which
        /// RefreshCommandsExecuteStatus queries again. The save and print commands are not created
        /// here.
        /// </summary>
        private void InitializeCommands()
        {
            ImportAssayFromExcelCommand = new DelegateCommand<object>(ExecuteImportAssayFromExcelCommand, CanExecuteImportAssayFromExcelCommand);
            ImportAssayFromTextCommand = new DelegateCommand<object>(ExecuteImportAssayFromTextCommand, CanExecuteImportAssayFromTextCommand);
            // This command and the next have no CanExecute predicate, so DelegateCommand treats
            // them as always runnable.
            ImportCrudeSuiteCommand = new DelegateCommand<object>(ExecuteImportCrudeSuiteCommand);
            ImportAssayFromSpiralCommand = new DelegateCommand<object>(ExecuteImportAssayFromSpiralCommand);
            ImportFromPIMSCommand = new DelegateCommand<object>(ExecuteImportFromPIMSCommand, CanExecuteImportFromPIMSCommand);
            NewAssayCommand = new DelegateCommand<object>(ExecuteNewAssayCommand, CanExecuteNewAssayCommand);
            CharacterizeAssayCommand = new DelegateCommand<object>(ExecuteCharacterizeAssayCommand, CanExecuteCharacterizeAssayCommand);
            CharacterizeAssayWithoutAdjustingCommand = new DelegateCommand<object>(ExecuteCharacterizeAssayWithoutAdjustingCommand, CanExecuteCharacterizeAssayWithoutAdjustingCommand);
            // The default characterize command is the same instance as CharacterizeAssayCommand,
            // so raising CanExecuteChanged on one updates both.
            DefaultCharacterizeCommand = CharacterizeAssayCommand;
            BlendCommand = new DelegateCommand<object>(ExecuteBlendCommand, CanExecuteBlendCommand);
            ImportLibraryAssayCommand = new DelegateCommand<object>(ExecuteImportLibraryAssayCommand, CanExecuteImportLibraryAssayCommand);
            AssayDownloadCommand = new DelegateCommand<object>(ExecuteAssayDownloadCommand, CanExecuteAssayDownloadCommand);
            GenerateReportCommand = new DelegateCommand<object>(ExecuteGenerateReportCommand, CanExecuteGenerateReportCommand);
            AssayWatcherCommand = new DelegateCommand<object>(ExecuteAssayWatcherCommand, CanExecuteAssayWatcherCommand);
            OptionsCommand = new DelegateCommand<object>(ExecuteOptionsCommand, CanExecute_Options);
            PlugInCommand = new DelegateCommand<object>(ExecutePlugInCommand, CanExecute_PlugIn);

            ReCutPIMSMappingCommand = new DelegateCommand<object>(ExecuteReCutPIMSMappingCommand, CanExecuteReCutPIMSMappingCommand);
            MigrateCustomLibraryCommand = new DelegateCommand<object>(ExecuteMigrateCustomLibraryCommand, CanExecuteMigrateCustomLibraryCommand);
            ManageAssayLibraryCommand = new DelegateCommand<object>(ExecuteManageAssayLibraryCommand, CanExecuteManageAssayLibraryCommand);
        }

        /// <summary>
        /// Publishes on every change, even when visibility stays the same. Adding the first model
        /// publishes isShow true, and removing the last one publishes false, since Count cannot be
        /// negative.
        /// </summary>
        private void ModelList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool isShow = true; 
            if (ModelList.Count <=0)
            {
                isShow = false;
            }
            EventAggregator.GetEvent<VALVARIADisplayRibbonTabEvent>()
                        .Publish(new VALVARIADisplayRibbonTabEventArgs() { isShow = isShow });
        }

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        public IUnityContainer UnityContainer { get; private set; }

        #region Properties

        public bool IsNewFlag
        {
            get
            {
                return _isNewFlag;
            }
            set
            {
                _isNewFlag = value;
            }
        }

        public bool SaveFlag { get; set; }

        public bool IsOpenCase
        {
            get
            {
                return _IsOpenCase;
            }
            set
            {
                _IsOpenCase = value;
            }
        }

        public Visibility CharacterizationSplitButtonVisibility
        {
            get { return _CharacterizationSplitButtonVisibility; }
            // Raises PropertyChanged only when the value really changes; the MC menu visibility
            // setter works the same way.
            set
            {
                if (value != _CharacterizationSplitButtonVisibility)
                {
                    _CharacterizationSplitButtonVisibility = value;
                    OnPropertyChanged("CharacterizationSplitButtonVisibility");
                }
            }
        }

        public Visibility MCCharacterizationMenuVisibility
        {
            get { return _MCCharacterizationMenuVisibility; }
            set
            {
                if (value != _MCCharacterizationMenuVisibility)
                {
                    _MCCharacterizationMenuVisibility = value;
                    OnPropertyChanged("MCCharacterizationMenuVisibility");
                }
            }
        }

        public IEventAggregator EventAggregator { get; private set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// No list is stored here. Each get and set resolves the case manager again and goes
        /// through its CaseList, so this property and GetCurrentCase always see the same cases.
        /// </summary>
        public List<IValvariaCase> CaseList { get
            {
                IValvariaCaseManager manager = UnityContainer.Resolve<IValvariaCaseManager>();
                return manager.CaseList;
            }
            private set
            {
                IValvariaCaseManager manager = UnityContainer.Resolve<IValvariaCaseManager>();
                manager.CaseList = value;
                OnPropertyChanged("CaseList");
            }
        }

        /// <summary>
        /// When no case is current but cases exist, the first one is made current and returned. For
        /// example, with cases [A, B] and none current, A becomes current and A is returned. An
        /// empty list gives null and leaves the current case unset.
        /// </summary>
        public IValvariaCase GetCurrentCase()
        {
            IValvariaCaseManager manager = UnityContainer.Resolve<IValvariaCaseManager>();
            IValvariaCase currentCase = manager.CurrentCase;
            List<IValvariaCase> caseList = manager.CaseList;
            if (currentCase == null)
            {
                if (caseList.Count > 0)
                {
                    manager.CurrentCase = caseList.First();
                    return caseList.First();
                }
                return null;
            }
            else
            {
                return currentCase;
            }
        }

        /// <summary>
        /// Only a case already in the manager's list is accepted. It becomes current, the component
        /// list's RefsysFlag is set true only in Full mode, any component manager model is
        /// refreshed, and a close-screens event with CloseType 1 is published.
        /// </summary>
        public bool SetCurrentCase(IValvariaCase targetcase)
        {
            IValvariaCaseManager manager = UnityContainer.Resolve<IValvariaCaseManager>();
            var cases = manager.CaseList;
            if (cases.Contains(targetcase))
            {
                manager.CurrentCase = targetcase;
                IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
                IValvariaComponentList manager1 = UnityContainer.Resolve<IValvariaComponentList>();
                if (options.RunMode == VALVARIARunMode.Full)
                {
                    manager1.RefsysFlag = true;
                }
                else {
                    manager1.RefsysFlag = false; 
                }
                IValvariaViewModel componentmanagermodel = GetViewModelByType("VALVARIAComponentManagerViewModel");
                if (componentmanagermodel != null)
                {
                    componentmanagermodel.RunCommand("Refresh", null);
                }
                VALVARIACloseScreensEventArgs closedata = new VALVARIACloseScreensEventArgs();
                closedata.CloseType = 1;
                EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(closedata);
                return true;
            }
            else if (targetcase == null)
            {
                manager.CurrentCase = null;
            }
            return false;
        }

        /// <summary>
        /// Keeps a case view model as the first entry of ModelList. With an empty list it appends
        /// one; if the first model is of another type it inserts one at index 0. Otherwise it swaps
        /// the case into slot 0 of CaseList and updates the first model, which throws if CaseList
        /// is empty. Each add or insert fires the ribbon-tab event.
        /// </summary>
        public void RefreshCase(IValvariaCase afamcase)
        {
            if (ModelList.Count <= 0)
            {
                IValvariaViewModel casemodel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
                casemodel.SetDataObject(afamcase);
                ModelList.Add(casemodel);
            }
            else if (!ModelList.First().Type.Equals("VALVARIACaseViewModel"))
            {
                IValvariaViewModel casemodel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
                casemodel.SetDataObject(afamcase);
                ModelList.Insert(0, casemodel);
            }
            else
            {
                CaseList[0] = afamcase;
                ModelList.First().SetDataObject(afamcase);
            }
            // A library model is added only if none is present, so repeated refreshes do not add
            // more.
            if (ModelList.FirstOrDefault(m => string.Equals(m.Type, "VALVARIALibraryViewModel")) == null)
            {
                AddLibraryModel();
            }
            IValvariaPlugIn pimsIntegratorPlugin = AAMPlugInManager.GetPlugInByName("VALVARIAPimsIntegrator");
            var options = UnityContainer.Resolve<IValvariaOptions>();
            if (pimsIntegratorPlugin != null)//if pims integrator dll is existed in same folder
            {
                // A PIMS table model is added once, and only in the Online4PIMS or Online4DCU run
                // modes. Its data is initialized before the model is added.
                if(ModelList.FirstOrDefault(m => string.Equals(m.Type, "VALVARIAPimsTableViewModel"))==null
                     && (options.RunMode == VALVARIARunMode.Online4PIMS
                         || options.RunMode == VALVARIARunMode.Online4DCU))
                {
                    InitializePimsData();
                    AddPimsTableModel();
                }
            }
            // The tree refresh is published on every call, whichever branch ran above.
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs());
        }
    }
}

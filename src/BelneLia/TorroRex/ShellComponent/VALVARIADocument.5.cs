/*
 * Imports assays into the current case from an assay library, from a Spiral XML file and through
 * an external-assay importer, then does the follow-up work after each import. Library import
 * groups the dialog's selected assays by library and opens each library once for copying. It adds
 * every assay under a name not yet used in the case, then recuts property tables inline for one
 * assay or on a progress-window worker thread for several. That worker reads the
 * _LibraryImportedAssays field, which RecutPropertyTableInParallel fills before it starts the
 * thread. After import, assay-change and navigator events go out through the EventAggregator so
 * that views refresh and move to the new assays. The library and Excel import commands are
 * disabled in Sample run mode.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.DataType;
using BelneLia.TorroRex.UI.Infrastructure.VM;
using BelneLia.TorroRex.UI.Infrastructure.VM.CM;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using BelneLia.Visualisation.CommonShell.Infrastructure;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf;
using BelneLia.Visualisation.CommonShell.Wpf;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Microsoft.Practices.Composite.Events;
using Unity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Markup;
using System.Threading;

namespace BelneLia.TorroRex.ShellComponent
{
    public partial class VALVARIADocument : IValvariaDocument, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Create library assay command
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteImportLibraryAssayCommand(object args)
        {
            bool fpResult = CreateFluidPackageWhenNoDefaultFP();
            bool fpcheckresult = CheckFluidPackageWhenAddAssays();

            // In IxreRio mode, a missing or invalid fluid package stops the import before the
            // dialog opens. Both checks run in every mode, because
            // CreateFluidPackageWhenNoDefaultFP can create the package as a side effect.
            if (UnityContainer.Resolve<IValvariaOptions>().RunMode == VALVARIARunMode.IxreRio)
            {
                if (!fpcheckresult || !fpResult)
                {
                    return;
                }
            }

            CheckLibrary();

            // checkFP is passed to every AddLibAssay call below. It becomes true only when the
            // caller's options mark a simulation environment.
            bool checkFP = false;

            //for add assay restrict
            VALVARIANewAssaysOptions checkoption = args == null ? null : (args as List<object>)[0] as VALVARIANewAssaysOptions;

            if (null != checkoption)
            {
                // IsMultiAssaysRestricted alone leaves checkFP false. It only changes the grid's
                // selection mode further down.
                if (checkoption.IsSimEnv || checkoption.IsMultiAssaysRestricted)
                {
                    if (checkoption.IsSimEnv)
                    {
                        checkFP = true;
                    }
                }
            }

            VALVARIALibraryAssaysSelectionDlg selectionDlg = new VALVARIALibraryAssaysSelectionDlg(
                new VALVARIALibraryAssaysSelectionVM(UnityContainer));

            IShellApplication app = UnityContainer.Resolve<IShellApplication>();

            selectionDlg.Owner = app.ActiveWindow as System.Windows.Window;

            // BuildUp injects container dependencies into the dialog after it is created, so they
            // are in place before InitializeSearchControl and ShowDialog run.
            UnityContainer.BuildUp(selectionDlg);

            // With no options the user may select many assays. A restricted caller gets single
            // selection so that only one assay can be added.
            if (null == checkoption)
            {
                selectionDlg.InitializeSearchControl(System.Windows.Controls.DataGridSelectionMode.Extended);
            }
            else
            {
                System.Windows.Controls.DataGridSelectionMode selectionMode = (checkoption.IsMultiAssaysRestricted ? System.Windows.Controls.DataGridSelectionMode.Single : System.Windows.Controls.DataGridSelectionMode.Extended);
                selectionDlg.InitializeSearchControl(selectionMode);
            }
            bool? isOk = selectionDlg.ShowDialog();
            // A null result or false (cancel) skips the whole import, and the dialog is cleared at
            // the end of the method.
            if (isOk.HasValue && isOk.Value)
            {
                IValvariaCase Case = GetCurrentCase();
                if (Case == null)
                {
                    return;
                }
                List<Guid> assayIds = new List<Guid>();
                VALVARIANavigatorToEventArgs arg = null;

                // id walks SelectedAssays and SelectedLibrarys in step, because the two lists are
                // parallel by index. Example: assays [A, B, C] from libraries [2012, Custom, 2012]
                // give indLibrary2012 = [0, 2] and indSpecialLibs {Custom: [1]}.
                int id = 0;
                List<int> indLibrary2012 = new List<int>();
                List<int> indLibrary2013 = new List<int>();
                Dictionary<string, List<int>> indSpecialLibs = new Dictionary<string, List<int>>();
                foreach (string aName in selectionDlg.SearchControl.SelectedAssays)
                {
                    string libName = VALVARIALibraryConfiguration.GetLibraryNameByUIText(selectionDlg.SearchControl.SelectedLibrarys[id]);
                    // A library that cannot be resolved from its UI text still advances id, so the
                    // indexes that follow stay aligned with SelectedAssays.
                    if (string.IsNullOrEmpty(libName))
                    {
                        id++;
                        continue;
                    }
                    if (libName.Equals("Assay Library 2012"))
                    {
                        indLibrary2012.Add(id++);
                        continue;
                    }
                    if (libName.Equals("Assay Library 2013"))
                    {
                        indLibrary2013.Add(id++);
                        continue;
                    }

                    if (indSpecialLibs.ContainsKey(libName))
                    {
                        indSpecialLibs[libName].Add(id++);
                    }
                    else
                    {
                        indSpecialLibs.Add(libName, new List<int>(){id++}); 
                    }
                }
                string libraryName = "Assay Library 2012";
                IValvariaAssayLibrary library = null;
                // The library is opened once for the whole group rather than once per assay, and
                // it is closed after the group's last assay.
                if (indLibrary2012.Count() > 0)
                {
                    library = GetLibrary(libraryName);
                    library.OpenForCopy();
                }
                //Add library2012 assay
                foreach (int each in indLibrary2012)
                {
                    string aName = selectionDlg.SearchControl.SelectedAssays[each];
                    // The copy gets a name that is unique in the case. The library is still read
                    // by the original name aName.
                    string newaName = GetCorrectAssayName(aName, Case);
                    if (string.IsNullOrEmpty(newaName))
                    {
                        continue;
                    }
                    Guid id1;
                    // A non-empty AssociatedFluidPackageName is passed on to AddLibAssay.
                    // Otherwise an empty name is sent.
                    bool bAssoFluidPkgName = checkoption != null && !string.IsNullOrEmpty(checkoption.AssociatedFluidPackageName);
                    if (bAssoFluidPkgName)
                    {
                        id1 = AddLibAssay(aName, newaName, libraryName, library, out arg, checkFP, checkoption.AssociatedFluidPackageName);
                    }
                    else
                    {
                        id1 = AddLibAssay(aName, newaName, libraryName, library, out arg, checkFP, "");
                    }
                    
                    // The caller's list also receives Guid.Empty results, so its entries match the
                    // attempted adds. assayIds keeps only the ids that were really created.
                    if (null != args)
                    {
                        (args as List<object>).Add(id1);
                    }
                    if (id1 != Guid.Empty)
                    {
                        assayIds.Add(id1);
                    }
                }
                // library is cleared once closed, so an empty 2013 list does not close it again.
                if (null != library)
                {
                    library.CloseOutLibrary();
                    library = null;
                }

                // The 2013 group repeats the 2012 steps against its own library object.
                libraryName = "Assay Library 2013";
                if (indLibrary2013.Count() > 0)
                {
                    library = GetLibrary(libraryName);
                    library.OpenForCopy();
                }
                //Add library2013 assay 
                foreach (int each in indLibrary2013)
                {
                    string aName = selectionDlg.SearchControl.SelectedAssays[each];
                    string newaName = GetCorrectAssayName(aName, Case);
                    if (string.IsNullOrEmpty(newaName))
                    {
                        continue;
                    }
                    Guid id1;
                    bool bAssoFluidPkgName = checkoption != null && !string.IsNullOrEmpty(checkoption.AssociatedFluidPackageName);
                    if (bAssoFluidPkgName)
                    {
                        id1 = AddLibAssay(aName, newaName, libraryName, library, out arg, checkFP, checkoption.AssociatedFluidPackageName);
                    }
                    else
                    {
                        id1 = AddLibAssay(aName, newaName, libraryName, library, out arg, checkFP, "");
                    }
                    if (null != args)
                    {
                        (args as List<object>).Add(id1);
                    }
                    if (id1 != Guid.Empty)
                    {
                        assayIds.Add(id1);
                    }
                }
                if (null != library)
                {
                    library.CloseOutLibrary();
                }

                // Each special library gets its own open, add and close cycle. A group is always
                // created with one index, so its Count check is true whenever the group exists.
                foreach (KeyValuePair<string, List<int>> pair in indSpecialLibs)
                {
                    libraryName = pair.Key;
                    //Add special library assay 
                    if (pair.Value.Count() > 0)
                    {
                        library = GetLibrary(libraryName);
                        library.OpenForCopy();
                    }
                    foreach (int each in pair.Value)
                    {
                        string aName = selectionDlg.SearchControl.SelectedAssays[each];
                        string newaName = GetCorrectAssayName(aName, Case);
                        if (string.IsNullOrEmpty(newaName))
                        {
                            continue;
                        }
                        Guid id1;
                        bool bAssoFluidPkgName = checkoption != null && !string.IsNullOrEmpty(checkoption.AssociatedFluidPackageName);
                        if (bAssoFluidPkgName)
                        {
                            id1 = AddLibAssay(aName, newaName, libraryName, library, out arg, checkFP, checkoption.AssociatedFluidPackageName); ;
                        }
                        else
                        {
                            id1 = AddLibAssay(aName, newaName, libraryName, library, out arg, checkFP, ""); ;
                        }
                        
                        if (null != args)
                        {
                            (args as List<object>).Add(id1);
                        }
                        if (id1 != Guid.Empty)
                        {
                            assayIds.Add(id1);
                        }
                    }
                    if (null != library)
                    {
                        library.CloseOutLibrary();
                    }
                }

                // For exactly one assay with a valid reference fluid package, the recut runs
                // inline on this thread. Assays not from raw CSV recut the reference property
                // table. Raw CSV assays are overwritten only when their table has neither cuts nor
                // properties.
                if (assayIds.Count == 1)
                {
                    IValvariaAssay assay = Case.Assays.FirstOrDefault(x => x.uuid == assayIds.First());
                    if (assay != null && assay.RefsysFluidPkg !=null && assay.RefsysFluidPkg.IsValid)
                    {
                        if (!assay.IsFromRawCSV())
                        {
                            assay.ReCutRefSYSPropertyTable();
                        }
                        else if (assay.RefSYSPropertyTable.Cuts.Cuts.Count() == 0 && assay.RefSYSPropertyTable.Properties.PropertyInstances.Count() == 0)
                        {
                            assay.RecutOverwritePropertyTable();
                        }
                    }
                }
                else
                {
                     // Two or more assays go to the threaded recut. That path returns at once
                     // outside IxreRio mode, and also when the list is empty.
                     RecutPropertyTableInParallel(assayIds);    
                }
            
                // Every assay added by this command is reported as a new assay.
                VALVARIAAssayChangedType changeType = VALVARIAAssayChangedType.New;
                if (assayIds.Count > 0)
                {
                    #region update view model chilren object 
                    
                    // The view-model refresh and the change event happen only when at least one
                    // assay was really added.
                    IValvariaViewModel DesignModel = GetCurrentCaseModel();
                    IValvariaCase currentCase = GetCurrentCase();
                    // The existing assay view models are pointed again at the case's current assay
                    // objects by uuid, so the views no longer hold stale instances. This line
                    // assumes the case model has a child of type VALVARIAAssaysViewModel;
                    // FirstOrDefault returning null would throw.
                    var AssayListModel = DesignModel.Children.FirstOrDefault(a => a.Type.Equals("VALVARIAAssaysViewModel")).Children;

                    foreach (var assayVM in AssayListModel)
                    {
                        var existAssay = assayVM.GetDataObject() as IValvariaAssay;
                        if (existAssay == null)
                        {
                            continue;
                        }

                        var findAssay = currentCase.Assays.FirstOrDefault(p => object.Equals(p.uuid, existAssay.uuid));

                        if (findAssay != null)
                        {
                            assayVM.SetDataObject(findAssay);
                        }
                    }
                    #endregion update view model chilren object end 
                    // The event carries every new assay id and the current case's uuid, or
                    // Guid.Empty when no case is found.
                    VALVARIAAssayChangeEventArgs assayChange = new VALVARIAAssayChangeEventArgs(changeType, assayIds, currentCase == null ? Guid.Empty : currentCase.uuid);
                    if (null != checkoption)
                    {
                        // In a simulation environment, subscribers also get the stream handler
                        // that owns the assay.
                        assayChange.IsSimEnv = checkoption.IsSimEnv;
                        assayChange.AssayOwnerStreamHandler = checkoption.AssayOwnerStreamHandler;
                    }

                    EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(assayChange);
                }
                // Navigation is skipped in a simulation environment. arg holds the out value of
                // the latest AddLibAssay call, so for a single new assay the navigator goes
                // straight to it. Several new assays send the navigator to the assay list instead.
                if (null == checkoption || !checkoption.IsSimEnv)
                {
                    if (assayIds.Count == 1 && arg != null)
                    {
                        EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(arg);
                    }
                    else if (assayIds.Count > 1)
                    {
                        var currentCaseModel = GetCurrentCaseModel();
                        if (currentCaseModel != null)
                        {
                            // Children are rebuilt first so that the assay list view model exists
                            // and includes the new assays before its DataId is used as the
                            // navigation path.
                            currentCaseModel.UpdateChildren();
                            var assayListCollectionViewModel = currentCaseModel.Children.FirstOrDefault(a => a.Type.Equals("VALVARIAAssaysViewModel"));

                            if (assayListCollectionViewModel != null)
                            {
                                VALVARIANavigatorToEventArgs e = new VALVARIANavigatorToEventArgs();
                                e.Path.Add(assayListCollectionViewModel.DataId.ToString());
                                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(e);
                            }
                        }
                    }
                }
            }
            // Runs after a cancel as well as after an import. The early return taken when no
            // current case exists does not reach it.
            selectionDlg.Clear();
        }

        /// <summary>
        /// Finds the library view model in ModelList and runs the "CheckLibrary" command on its
        /// assay-library summary child. Nothing happens when no library view model is present.
        /// </summary>
        public void CheckLibrary()
        {
            IValvariaViewModel AssayLibrary = ModelList.FirstOrDefault(vm => string.Equals(vm.Type, "VALVARIALibraryViewModel"));
            if (AssayLibrary != null)
            {
                IValvariaViewModel LibraryParent = AssayLibrary.Children.FirstOrDefault(vm => string.Equals(vm.Type, "VALVARIAAssayLibrarySummaryViewModel"));
                LibraryParent.RunCommand("CheckLibrary", null);
            }
        }

        /// <summary>
        /// Sets up and starts the background recut for several assays and shows a progress window
        /// while the work runs.
        /// </summary>
        private void RecutPropertyTableInParallel(List<Guid> assayIds)
        {
            // The parallel recut is available only in IxreRio mode. In any other run mode the
            // imported assays are left as they are.
            if ((UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions).RunMode != VALVARIARunMode.IxreRio)
            {
                return;
            }
            if (assayIds == null || !assayIds.Any())
            {
                return;
            }
            // Every imported assay that is not from raw CSV is recut against the case's default
            // reference fluid package. Without a valid package there is nothing to recut against.
            IValvariaCase Case = GetCurrentCase();
            // Here need FP objects.
            var fluidPackage = Case.FindFluidPackage(Case.DefaultRefsysFP);
            if (fluidPackage == null || !fluidPackage.IsValid)
            {
                return;
            }

            // _LibraryImportedAssays is the list that CalculatePropertyTableInParallel reads on
            // the worker thread, so it must be rebuilt here before StartWorkThread. Ids with no
            // assay in the case are left out.
            _LibraryImportedAssays.Clear();
            foreach (Guid assayID in assayIds)
            {
                IValvariaAssay assay = Case.Assays.FirstOrDefault(p => object.Equals(p.uuid, assayID));
                if (assay != null)
                {
                    if (!assay.IsFromRawCSV())
                    {
                        // Raw CSV assays keep their own reference fluid package. Only the other
                        // assays are pointed at the default one.
                        assay.RefsysFluidPkg = fluidPackage;
                    }
                    _LibraryImportedAssays.Add(assay);
                }
            }

            string headerString = VALVARIABasicScreensResource.MessageRecutPropertyTable;
            // processCount counts the ids passed in, including any that were not found in the
            // case.
            int processCount = assayIds.Count;
            // The progress window is tied to the application's main window. With more than one
            // assay it is also given the total count.
            VALVARIAProgressWindowHelp.Initialize(System.Windows.Application.Current.MainWindow);
            if (processCount == 1)
            {
                VALVARIAProgressWindowHelp.InitializeProgressWindow(headerString);
            }
            else
            {
                VALVARIAProgressWindowHelp.InitializeProgressWindow(headerString, processCount);
            }
            // The worker starts before the window is shown. The stop button is hidden, so the run
            // cannot be cancelled from the window.
            VALVARIAProgressWindowHelp.StartWorkThread(new ThreadStart(CalculatePropertyTableInParallel));
            VALVARIAProgressWindowHelp.ShowStopButton(false);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
        }

        /// <summary>
        /// Calculate property table which have been imported into current case.
        /// </summary>
        private void CalculatePropertyTableInParallel()
        {
            // Runs on the worker thread started by RecutPropertyTableInParallel. It resolves its
            // services from the container and passes the shared assay list to the utility's
            // parallel calculation.
            IValvariaCharaterization wrapper = UnityContainer.Resolve<IValvariaCharaterization>();
            IValvariaDocument doc = this;
            IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
            IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();

            VALVARIAUtility.CalculatePropertyTableInParallel(_LibraryImportedAssays, wrapper, doc, caseManager, options.RunMode, true);
        }

        /// <summary>
        /// Adds the named assays from one library to the current case through AddLibraryAssay,
        /// without the fluid-package checks, the selection dialog or any navigation. It then runs
        /// the threaded recut and publishes one change event for the assays that were added.
        /// </summary>
        public void SendLibraryAssaysToCase(List<string> AssayNameList, string libname)
        {
            IValvariaCase Case = GetCurrentCase();
            if (Case == null)
            {
                return;
            }

            VALVARIANavigatorToEventArgs arg = null;
            List<Guid> assayIds = new List<Guid>();
            foreach (string aName in AssayNameList)
            {
                string newaName = GetCorrectAssayName(aName, Case);

                if (string.IsNullOrEmpty(newaName))
                {
                    continue;
                }
                // Fluid-package checking is off and no associated package name is given. Failed
                // adds return Guid.Empty and are not reported.
                Guid id = AddLibraryAssay(aName, newaName, libname, out arg, false, "");
                if (id != Guid.Empty)
                {
                    assayIds.Add(id);
                }
            }

            RecutPropertyTableInParallel(assayIds);
            VALVARIAAssayChangedType changeType = VALVARIAAssayChangedType.New;
            if (assayIds.Count > 0)
            {
                var block = new VALVARIAAssayChangeEventArgs(changeType, assayIds, Case.uuid);
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(block);
            }
        }

        /// <summary>
        /// if the object's name is existed, add the number to the name
        /// the added number must be end of the string.
        /// </summary>
        /// <param name="origName"></param>
        /// <param name="valvariaCase"></param>
        private string GetCorrectAssayName(string origName, IValvariaCase valvariaCase)
        {
            // Example: with "Crude" and "Crude - 1" in the case, "Crude" becomes "Crude - 1", that
            // name is found, so " - 1" is cut and "Crude - 2" is tried and returned. A name that
            // already ends in " - 1", such as "Feed - 1", goes straight to "Feed - 2".
            string newName = origName;
            int defaultSuffix = 1;

            // The loop ends only when FindAssay returns null, so the returned name does not match
            // any assay in the case.
            while (valvariaCase.FindAssay(newName) != null)
            {
                if (!newName.EndsWith(" - " + defaultSuffix))
                {
                    newName += " - " + defaultSuffix;
                }
                else
                {
                    // Only the trailing " - n" is removed before the next suffix is appended.
                    newName = newName.Substring(0, newName.Length - (" - " + defaultSuffix).Length);
                    defaultSuffix ++;
                    newName += " - " + defaultSuffix;
                }
            }
            return newName;
        }

        private bool CanExecuteImportLibraryAssayCommand(object args)
        {
            var concreteOptions = UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions;
            // Library import is turned off in Sample mode. The cast assumes the registered options
            // object is a VALVARIAOptions.
            if (concreteOptions.RunMode == VALVARIARunMode.Sample)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the Spiral import control only when the registry helper reports that loading from
        /// Spiral is possible. Collapsed also removes the control from the layout.
        /// </summary>
        public System.Windows.Visibility SpiralVisible
        {
            get
            {
                if (RegKeyHelper.CanLoadFromSpiral())
                {
                    return System.Windows.Visibility.Visible;
                }
                return System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The private setter means only this class can assign the command.
        /// </summary>
        public System.Windows.Input.ICommand ImportAssayFromSpiralCommand { get; private set; }

        /// <summary>
        /// Create Assay From Spiral program
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteImportAssayFromSpiralCommand(object args)
        {
            // Runs the same fluid-package checks as library import. A failure stops the import
            // only in IxreRio mode.
            bool fpResult = CreateFluidPackageWhenNoDefaultFP();
            bool fpcheckresult = CheckFluidPackageWhenAddAssays();
            if (UnityContainer.Resolve<IValvariaOptions>().RunMode == VALVARIARunMode.IxreRio)
            {
                if (!fpcheckresult || !fpResult)
                {
                    return;
                }
            }
            OpenFileDialog opendlg = new OpenFileDialog();
            // The filter limits the dialog to .xml files, and DefaultExt is appended when the user
            // types a name without an extension.
            opendlg.Filter = "Xml Files(*.XML)|*.xml";
            opendlg.AddExtension = true;
            opendlg.DefaultExt = "xml";
            bool? isOk = opendlg.ShowDialog();

            // A cancel or a closed dialog returns null or false and imports nothing.
            if (isOk == true)
            {
                // The reader is given the container and the event aggregator. It builds the assays
                // from the chosen file, and no event is published in this method.
                var xml = new HysysRefSpiralXml(UnityContainer, EventAggregator);
                xml.CreateAssaysFromSpiralXml(opendlg.FileName);
            }
        }

        public System.Windows.Input.ICommand ImportAssayFromExcelCommand { get; private set; }

        /// <summary>
        /// Create Assay From Excel file
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteImportAssayFromExcelCommand(object args)
        {
            IValvariaOptions option = UnityContainer.Resolve<IValvariaOptions>();


            //for add assay restrict
            VALVARIANewAssaysOptions checkoption = args == null ? null : (args as List<object>)[0] as VALVARIANewAssaysOptions;

            // 解耦合
            IValvariaImportExternalAssay  ImportAssayFromExcelHandler = UnityContainer.Resolve<IValvariaImportExternalAssay>();

            List<Guid> assayIds = new List<Guid>();

            // The handler fills assayIds through ref with the ids of the imported assays. A false
            // return skips all events and navigation.
            if (ImportAssayFromExcelHandler.ExecuteImportExternalAssay(ref assayIds, checkoption))
            {
                VALVARIAAssayChangedType changeType = VALVARIAAssayChangedType.New;
                // The change event is published here only in a simulation environment. The first
                // new id is returned to the caller through args.
                if (assayIds.Count > 0 && null != checkoption && checkoption.IsSimEnv)
                {
                    IValvariaCase Case = GetCurrentCase();
                    VALVARIAAssayChangeEventArgs assayChange = new VALVARIAAssayChangeEventArgs(changeType, assayIds, Case == null ? Guid.Empty : Case.uuid);
                    if (null != args)
                    {
                        (args as List<object>).Add(assayIds.First()); // ADD an Assay
                    }
                    assayChange.IsSimEnv = checkoption.IsSimEnv;
                    assayChange.AssayOwnerStreamHandler = checkoption.AssayOwnerStreamHandler;


                    EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(assayChange);

                }
                if (assayIds.Count >= 1)
                {
                    // Children are rebuilt so that the assay list view model includes the imports.
                    // The navigator first goes to the case model itself.
                    var currentCaseModel = GetCurrentCaseModel();
                    if (currentCaseModel != null)
                    {
                        currentCaseModel.UpdateChildren();
                        IValvariaViewModel assayListCollectionViewModel = null;
                        assayListCollectionViewModel = currentCaseModel.Children.FirstOrDefault(a => a.Type.Equals("VALVARIAAssaysViewModel"));
                        if (assayListCollectionViewModel != null)
                        {
                            VALVARIANavigatorToEventArgs e = new VALVARIANavigatorToEventArgs();
                            e.Path.Add(currentCaseModel.DataId.ToString());
                            EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(e);
                        }

                        if (assayListCollectionViewModel != null)
                        {
                            // Outside a simulation environment the navigator then moves on. A
                            // single import goes to that assay's path from the utility, and
                            // several imports go to the assay list.
                            if (null == checkoption || !checkoption.IsSimEnv)
                            {
                                VALVARIANavigatorToEventArgs e = new VALVARIANavigatorToEventArgs();
                                if( assayIds.Count == 1 )
                                {
                                    IValvariaViewModel model = GetAssayViewModelByUUID(assayIds[0]);
                                    string PathStr = VALVARIAUtility.GetAutoNavigatorToArgsPathOfAssayVM(model.GetDataObject() as IValvariaAssay, model);
                                    e.Path.Add(PathStr);   
                                }
                                else
                                {
                                    e.Path.Add(assayListCollectionViewModel.DataId.ToString());
                                }
                                
                                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(e);
                            }
                        }
                    }
                }

                // The navigator bar is shown after any successful handler call outside a
                // simulation environment, even when no ids came back.
                if (null == checkoption || !checkoption.IsSimEnv)
                {
                    EventAggregator.GetEvent<VALVARIADisplayNavigatorBarEvent>().Publish(new VALVARIADisplayNavigatorBarEventArgs() { isShow = System.Windows.Visibility.Visible, });
                }
            }
        }

        private bool CanExecuteImportAssayFromExcelCommand(object args)
        {
            // As with library import, the command is disabled only in Sample run mode.
            var concreteOptions = UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions;
            if (concreteOptions.RunMode == VALVARIARunMode.Sample)
            {
                return false;
            }
            return true;
        }
    }
}

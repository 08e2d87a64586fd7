/*
 * Imports assays from Excel and text files into the current case, and defines the shell's assay
 * commands, each as an Execute method paired with a CanExecute check. Most pairs resolve services
 * from UnityContainer when they run and gate on the current case from GetCurrentCase and the run
 * mode from IValvariaOptions. Many commands do not do their work here: they publish events on
 * EventAggregator, such as run-command, navigation, tree-refresh and license-check events, for
 * other modules to handle. The import methods set a wait cursor and restore the previous one in a
 * finally block. Between steps they post status messages through VALVARIAProgressWindowHelp.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;

using Unity;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Win32;
using Microsoft.Practices.Composite.Presentation.Events;
using System.Xml.Serialization;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf;

namespace BelneLia.TorroRex.ShellComponent
{
    public partial class VALVARIADocument : IValvariaDocument, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Reads the workbook through IValvariaGetAssaysFromExcel, then builds assays into the
        /// current case. It returns null when nothing usable was read: no entries, a null or empty
        /// first list, or a null first table. Only the first entry is checked this way; the other
        /// entries go to the builder unchecked. It returns an empty list when there is no current
        /// case, and otherwise the ids the builder returns.
        /// </summary>
        public List<Guid> ReadBelneLiaFormatExcelFile(string fileName, List<string> importSheetNameList, VALVARIADownloadLog logFile)
        {
            // The previous override is kept so the finally block restores it. This happens on
            // every early return and on an exception.
            var oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                VALVARIAProgressWindowHelp.UpdateUIElement(ShowStatusMessage, VALVARIAShellResource.Status_ImportFromExcel);
                var ids = new List<Guid>();
                var handler = UnityContainer.Resolve<IValvariaGetAssaysFromExcel>();
                var datasetAssays = handler.GetAssaysFromExcel(fileName, importSheetNameList, logFile);
                if (datasetAssays.Count == 0)
                    return null;

                var dts = datasetAssays.First().Value;
                if (dts == null)
                    return null;
                if (dts.Count == 0)
                    return null;
                if (dts.First() == null)
                    return null;

                VALVARIAProgressWindowHelp.UpdateUIElement(ShowStatusMessage, VALVARIAShellResource.Status_CreatingAssay);
                // A missing case gives an empty list rather than null, so callers can tell "no
                // case" apart from "nothing read".
                var document = GetCurrentCase();
                if (document == null)
                    return ids;

                var handlerBuildAssays = UnityContainer.Resolve<IValvariaBuildAssaysFromDataSet>();
                var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                ids = handlerBuildAssays.BuildAssaysFromDataSet(document, unitTable, datasetAssays, logFile);

                VALVARIAProgressWindowHelp.UpdateUIElement(ShowStatusMessage, VALVARIAShellResource.Status_ImportFromExcelCompleted);
                return ids;
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
        }

        /// <summary>
        /// Column 0 holds the property name and column 1 the unit, and only rows from index 4 on
        /// are checked. A unit of VOL%, WT% or MOL%, ignoring spaces and case, is rewritten to "%"
        /// and logged, and that row skips the unit check. Any other row whose unit is not a known
        /// unit name is removed and logged. Example: " wt %" becomes "WT%" and is rewritten to "%",
        /// while a unit absent from the unit table drops the row.
        /// </summary>
        private void RemoveInvalidPropertyRows(DataTable assayTable, VALVARIADownloadLog logFile)
        {
            var propNameIndex = 0;
            var unitColIndex = 1;

            // Tables with fewer than two columns are left untouched.
            if (unitColIndex >= assayTable.Columns.Count) return;
            
            // GetDataRows returns a separate list, so removing rows from assayTable inside the
            // loop does not disturb the iteration.
            var dataRows = GetDataRows(assayTable);

            var unitValueNames = GetUnitValueNames();
            dataRows.ToList().ForEach(row =>
            {
                // A cell that is not a string, such as DBNull, gives null. The row is then removed
                // unless the unit names contain null.
                var name = row[propNameIndex] as string;
                var unit = row[unitColIndex] as string;
                // Only units ending in "%" are tested against the three forms. "WT %" still ends
                // in "%", and its space is stripped before the compare.
                if (!string.IsNullOrEmpty(unit) && unit.EndsWith("%"))
                {
                    if (unit.Replace(" ", "").ToUpperInvariant() == "VOL%" ||
                        unit.Replace(" ", "").ToUpperInvariant() == "WT%" ||
                        unit.Replace(" ", "").ToUpperInvariant() == "MOL%")
                    {
                        row[unitColIndex] = "%";
                        // The arguments are the property name, the original unit, the product name
                        // and the new unit "%".
                        logFile.AddLine(string.Format(string.Format(VALVARIAShellResource.TextPropertyUnitChanged, name,
                            unit,
                            VALVARIAShellResource.Shell_ProductName,"%")));
                        // This return leaves only this row's lambda, so a rewritten row is never
                        // removed by the unit check.
                        return;
                    }
                }
                if (!unitValueNames.Contains(unit))
                {
                    assayTable.Rows.Remove(row);
                    logFile.AddLine(string.Format(VALVARIAShellResource.TextPropertyRowRemoveInfo, name, unit,
                                    VALVARIAShellResource.Shell_ProductName));
                }
            });
        }

        /// <summary>
        /// Skips rows 0 to 3. Example: 10 rows give indexes 4 to 9, six rows in all. A table with
        /// four rows or fewer gives an empty list.
        /// </summary>
        private static List<DataRow> GetDataRows(DataTable assayTable)
        {
            var startRowIndex = 4;
            var dateRows = new List<DataRow>();
            for (var rowIndex = startRowIndex; rowIndex < assayTable.Rows.Count; rowIndex++)
            {
                dateRows.Add(assayTable.Rows[rowIndex]);
            }
            return dateRows;
        }

        /// <summary>
        /// Flattens the value names of all dimensions in the unit table into one list. Duplicates
        /// are dropped, so the first occurrence keeps its place. Contains is a linear scan, so the
        /// work grows with the square of the number of names.
        /// </summary>
        private List<string> GetUnitValueNames()
        {
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            var unitValueNames = new List<string>();
            unitTable.Dimensions.ToList().ForEach(dimension => dimension.Values.ToList().ForEach(unitValue =>
            {
                if (!unitValueNames.Contains(unitValue.Name))
                {
                    unitValueNames.Add(unitValue.Name);
                }
            }));
            return unitValueNames;
        }

        /// <summary>
        /// Builds assays from tables the caller has already parsed, so neither the file read nor
        /// the checks of ReadBelneLiaFormatExcelFile happen here. Whatever GetCurrentCase returns
        /// goes straight to the builder together with dsAssays.
        /// </summary>
        public List<Guid> ReadResultOfBelneLiaFormatExcelFile(Dictionary<int, List<DataTable>> dsAssays, VALVARIADownloadLog logFile)
        {
            var oldCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                VALVARIAProgressWindowHelp.UpdateUIElement(ShowStatusMessage, VALVARIAShellResource.Status_ImportFromExcel);

                var ids = new List<Guid>();
                // This posts the same two status messages as the Excel path, one straight after
                // the other, because there is no read step between them.
                VALVARIAProgressWindowHelp.UpdateUIElement(ShowStatusMessage, VALVARIAShellResource.Status_CreatingAssay);
                var document = GetCurrentCase();

                var handlerBuildAssays = UnityContainer.Resolve<IValvariaBuildAssaysFromDataSet>();
                var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                ids = handlerBuildAssays.BuildAssaysFromDataSet(document, unitTable, dsAssays, logFile);

                VALVARIAProgressWindowHelp.UpdateUIElement(ShowStatusMessage,VALVARIAShellResource.Status_ImportFromExcelCompleted);
                return ids;
            }
            finally
            {
                Mouse.OverrideCursor = oldCursor;
            }
        }
         
        /// <summary>
        /// Adapts the object-typed callback: the message is cast to string, and anything else
        /// becomes null before it is forwarded.
        /// </summary>
        private void ShowStatusMessage(Object message)
        {
            var msg = message as string;
            ShowStatusMessage(msg);
        }

        public ICommand ImportAssayFromTextCommand { get; private set; }
        /// <summary>
        /// Both fluid package methods run first in every mode, so their side effects happen even
        /// where their results are ignored. Only in Hysys mode does a false from either one stop
        /// the import. After a confirmed .txt dialog, the CRU loader fills the current case, which
        /// is skipped when there is none.
        /// </summary>
        private void ExecuteImportAssayFromTextCommand(object args)
        {
            var isCreated = CreateFluidPackageWhenNoDefaultFP();
            var isChecked = CheckFluidPackageWhenAddAssays();

            var options = UnityContainer.Resolve<IValvariaOptions>(); 
            if (options.RunMode == VALVARIARunMode.Hysys)
            {
                if (!isChecked || !isCreated)
                    return;
            }

            var dlg = new OpenFileDialog {Filter = "Text Files(*.txt)|*.txt", AddExtension = true, DefaultExt = "txt"};
            var result = (bool)dlg.ShowDialog();
            if (result)
            {
                var oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                var fileName = dlg.FileName;

                // The cursor is restored even if the loader throws. An exception still propagates,
                // so the navigator event below is then not published.
                try
                {
                    ShowStatusMessage(VALVARIAShellResource.Status_ImportFromTextFile);
                    var loader = UnityContainer.Resolve<IValvariaGetAssayFromCRUFile>();
                    var document = GetCurrentCase();
                    if (document != null)
                    {
                        loader.GetAssaysFromCRU(document, fileName);
                    }
                }
                finally
                {
                    Mouse.OverrideCursor = oldCursor;
                }
            }
            // This runs whether the dialog was confirmed or cancelled, so the navigator bar is
            // shown in both cases.
            EventAggregator.GetEvent<VALVARIADisplayNavigatorBarEvent>().Publish(new VALVARIADisplayNavigatorBarEventArgs() { isShow = Visibility.Visible });
        }

        private bool CanExecuteImportAssayFromTextCommand(object args)
        {
            // The cast assumes the registered options are VALVARIAOptions; any other implementation
            // yields null and throws on RunMode.
            var options = UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions;
            // Only AssayManager mode disables this command; every other mode enables it.
            if (options.RunMode == VALVARIARunMode.AssayManager)
                return false;

            return true;
        }

        public Visibility ImportCrudeSuiteVisible
        {
            get { return _importCrudeSuiteVisible; }
            // The change event is raised on every assignment, even when the value is unchanged.
            set
            {
                _importCrudeSuiteVisible = value;
                OnPropertyChanged("ImportCrudeSuiteVisible");
            }
        }

        public ICommand ImportCrudeSuiteCommand { get; private set; }
        /// <summary>
        /// Unlike the text import, both fluid package steps must succeed in every run mode. The
        /// check runs only after the create step has returned true. The import itself is requested
        /// by name through the run-command event.
        /// </summary>
        private void ExecuteImportCrudeSuiteCommand(object args)
        {
            var isCreated = CreateFluidPackageWhenNoDefaultFP();
            if (!isCreated)
                return;
            var isChecked = CheckFluidPackageWhenAddAssays();
            if (!isChecked)
                return;

            var commandEventarg = new VALVARIARunCommandEventArgs()
            {
                CommandName = "ImportCrudeSuite"
            };
            EventAggregator.GetEvent<VALVARIARunCommandEvent>().Publish(commandEventarg);
        }

        public ICommand ImportFromPIMSCommand { get; private set; }
        private void ExecuteImportFromPIMSCommand(object args)
        {
            // The check's result is not read, so the dialog opens whatever it returns.
            CheckFluidPackageWhenAddAssays();

            var dlg = new OpenFileDialog { DefaultExt = "*.xls", Filter = VALVARIAShellResource.Filter_PIMSAssayfile, AddExtension = true };
            // ShowDialog returns a nullable bool, which is cast to bool before the test.
            var result = (bool)dlg.ShowDialog();
            if (result)
            {
                MessageBox.Show(VALVARIAShellResource.Message_ImportFromPIMS, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private bool CanExecuteImportFromPIMSCommand(object args)
        {
            return true;
        }

        public ICommand NewAssayCommand
        {
            get { return _newAssayCommand; }
            private set
            {
                _newAssayCommand = value;
                OnPropertyChanged("NewAssayCommand");
            }
        }

        /// <summary>
        /// BuildUp injects the container's dependencies into objects made with new. ReInitDatas
        /// runs after it, so those dependencies are in place when the view model reinitialises. The
        /// window is then given the view model and shown modally.
        /// </summary>
        private void ExecuteNewAssayCommand(object args)
        {
            var shellApplication = UnityContainer.Resolve<IShellApplication>();
            var viewModel = new NewAssayWindowViewModel();
            UnityContainer.BuildUp(viewModel);
            viewModel.ReInitDatas();
            var win = new NewAssayWindow(UnityContainer);
            UnityContainer.BuildUp(win);
            win.ViewModel = viewModel;
            win.ShowDialog();
        }

        /// <summary>
        /// As for the text import, only AssayManager mode disables this command.
        /// </summary>
        private bool CanExecuteNewAssayCommand(object args)
        {
            var options = UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions;
            if (options.RunMode == VALVARIARunMode.AssayManager)
                return false;

            return true;
        }

        public ICommand CharacterizeAssayCommand { get; private set; }
        /// <summary>
        /// The license result is read straight after Publish, so it reflects only subscribers that
        /// set Result during the publish call. Without a license the message service is told and
        /// nothing runs. Otherwise a view model argument runs "CharacterMatchCut" with the
        /// "Characterize" parameter, and a non-view-model argument does nothing.
        /// </summary>
        private void ExecuteCharacterizeAssayCommand(object args)
        {
            var eventArgs = new VALVARIACheckLicenseEventArgs();
            EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(eventArgs);
            if (!eventArgs.Result)
            {
                VALVARIALicenseMessageService.HandleMessage(VALVARIABasicScreensResource.MessageWithoutRefsysLicense);
                return;
            }

            var viewModel = args as IValvariaViewModel;
            if (viewModel != null)
            {
                viewModel.RunCommand("CharacterMatchCut", "Characterize");
            }
        }

        /// <summary>
        /// Needs a current case with at least one assay and a view model argument. The final answer
        /// comes from the view model's own CanRunCommand for "CharacterMatchCut".
        /// </summary>
        private bool CanExecuteCharacterizeAssayCommand(object args)
        {
            var document = GetCurrentCase();
            if (document == null)
                return false;
            {
                if (document.Assays.Count() == 0)
                    return false;
            }

            var viewModel = args as IValvariaViewModel;
            if (viewModel == null)
                return false;

            return viewModel.CanRunCommand("CharacterMatchCut", viewModel);
        }

        /// <summary>
        /// Counts the selected assays that are ready and returns true if at least one is. Both
        /// paths need validYield, which requires both a completed cut yield and a valid fluid
        /// package. A non-MolChar assay is ready when it is BulkCharacterized or ReconciledCut. A
        /// MolChar assay is never ready when AdjustingCommand is true; otherwise it also needs
        /// InputComplete and one of those two statuses. Example: with AdjustingCommand set, a
        /// MolChar assay and a BulkCharacterized non-MolChar assay with valid yield count 1, so the
        /// result is true.
        /// </summary>
        private bool IsSummaryVMReadyFor_CCCharacterize(IValvariaViewModel vm, bool AdjustingCommand = false)
        {
            var assays = UnityContainer.Resolve<IValvariaAssaySummary>().GetAllSelectedAssays(vm);
            // A null or empty selection returns false before any assay is examined.
            if (assays == null || assays.Count == 0)
                return false;
            var input = assays.Count(a =>
            {
                //Check Yield
                var validYield = VALVARIAUtility.IsCutYieldCompleted(UnityContainer, a) && VALVARIAUtility.IsWithValidFp(UnityContainer, a);
                //QuickCut Yield Ready Or Detailed Yield Ready And Bulk chracterized Ready
                if (!a.MolecularCharacterization)
                {
                    if (a.Description.Status == ValvariaAssayStatus.BulkCharacterized && validYield)
                        return true;
                    
                    if (a.Description.Status == ValvariaAssayStatus.ReconciledCut && validYield)
                        return true;
                }
                //MolChar Ready
                if (a.MolecularCharacterization)
                {
                    //if AdjustingCommand is true, perform CC will adjust crude then perform MolChar, this operation will cause extra time to proceed, and adjusting crude will taint assay, then user may need to delete assay chains (CutCharDetection record) with cuts in orieigine assay and do again
                    if (AdjustingCommand)
                        return false;

                    if (a.Description.Status != ValvariaAssayStatus.BulkCharacterized && a.Description.Status != ValvariaAssayStatus.ReconciledCut)
                        return false;

                    if (a.MolChar.InputComplete && validYield)
                        return true;
                }
                return false;
            });

            return input > 0;
        }

        /// <summary>
        /// Accepts only the two assay view model types whose data object is a non-imported
        /// IValvariaAssay. For a non-back-blend MolChar assay of type VALVARIAAssayViewModel, the
        /// first MolChar child decides through its CanRunCommand, and the yield and fluid package
        /// checks are skipped. If there is no such child, or in every other case, both the cut
        /// yield and the fluid package must be valid.
        /// </summary>
        private bool ValidateAssayViewModelForCharacterzing(IValvariaViewModel viewModel)
        {
            if (viewModel == null)
                return false;

            if (viewModel.Type != "VALVARIAAssayViewModel" && viewModel.Type != "HysysBackBlendingAssayViewModel")
                return false;

            var assay = viewModel.GetDataObject() as IValvariaAssay;
            if (assay == null)
                return false;

            //Not support for import assay for now
            if (assay.AssayType == ValvariaAssayType.Imported)
                return false;

            if (!assay.IsBackBlend)
            {
                if (assay.MolecularCharacterization && viewModel.Type == "VALVARIAAssayViewModel")
                {
                    foreach (var childViewModel in viewModel.Children)
                    {
                        if (childViewModel.Type == "VALVARIAMolecularCharacterizationViewModel")
                            return childViewModel.CanRunCommand("ExecuteRegressOrEvaluationCommand", null);
                    }
                }
            }

            if (VALVARIAUtility.IsCutYieldCompleted(UnityContainer, assay))
            {
                if (VALVARIAUtility.IsWithValidFp(UnityContainer, assay))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works only when the summary is not null and the node is of type VALVARIAAssaysViewModel;
        /// otherwise the list is empty. With an empty selection, every valid child is taken. With a
        /// selection, children are matched to selected assays by data-object name, and only valid
        /// matches are kept. A child matching more than one selected assay is added once for each
        /// match. A null selection gives an empty list.
        /// </summary>
        private List<IValvariaViewModel> GetViewModelFromSummaryNode(IValvariaAssaySummary assaySummary, IValvariaViewModel viewModel)
        {
            var assaysInSummaryVm = new List<IValvariaViewModel>();
            if (assaySummary != null)
            {
                //get readyAssayvm from summary vm first
                if (viewModel.Type == "VALVARIAAssaysViewModel")
                {
                    var assays = assaySummary.GetAllSelectedAssays(viewModel);
                    if (assays != null && assays.Count == 0)
                    {
                        foreach (var viewModelAssay in viewModel.Children)
                        {
                            if (ValidateAssayViewModelForCharacterzing(viewModelAssay))
                            {
                                assaysInSummaryVm.Add(viewModelAssay);
                            }
                        }
                    }
                    if (assays != null && assays.Count > 0)
                    {
                        foreach (var assay in assays)
                        {
                            foreach (var viewModelAssay in viewModel.Children)
                            {
                                var dobj = viewModelAssay.GetDataObject() as IValvariaAssay;
                                if (dobj != null && dobj.Name.Equals(assay.Name))
                                {
                                    if (ValidateAssayViewModelForCharacterzing(viewModelAssay))
                                    {
                                        assaysInSummaryVm.Add(viewModelAssay);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return assaysInSummaryVm;
        }

        private void NavigateToCharacterizedNode(IValvariaViewModel assayViewModel)
        {
            // The type compare is ordinal and case-sensitive, so other node types publish nothing.
            if (assayViewModel != null && assayViewModel.Type.Equals("VALVARIAAssayViewModel"))
            {
                var args = new VALVARIANavigatorToEventArgs();

                // The path starts with the assay's DataId and then adds the name of each
                // characterization child, in child order. With no such child it holds the id alone
                // and is still published.
                args.Path.Add(assayViewModel.DataId.ToString());
                foreach (var vm in assayViewModel.Children)
                {
                    if (vm.Type.Equals("ValvariaCharacterizationViewModel"))
                        args.Path.Add(vm.Name);
                }
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
            }
        }

        /// <summary>
        /// Publishes a single-segment path made of the view model's DataId; a null view model
        /// publishes nothing.
        /// </summary>
        private void NavigateToModelNode(IValvariaViewModel vm)
        {
            if (vm != null)
            {
                var eventArgs = new VALVARIANavigatorToEventArgs();
                eventArgs.Path.Add(vm.DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(eventArgs);
            }
        }

        public void UpdateNodesByViewModels(List<IValvariaViewModel> assayViewModels)
        {
            //External program, refresh case selection
            //Not such senaro find which nodes needed to be update. Just update the complete tree
            var commandEventarg = new VALVARIARefreshTreeEventArgs()
            {
                Type = "update"
            };
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(commandEventarg);
        }

        public ICommand DefaultCharacterizeCommand
        {
            get { return _defaultCharacterizeCommand; }
            private set
            {
                _defaultCharacterizeCommand = value;
                OnPropertyChanged("DefaultCharacterizeCommand");
            }
        }

        /// <summary>
        /// Derived from which command is currently the default, compared with object.Equals. Any
        /// other default, including null, falls back to the plain Characterize button text.
        /// </summary>
        public string DefaultCharacterizeToolTip
        {
            get
            {
                if (object.Equals(DefaultCharacterizeCommand, CharacterizeAssayCommand))
                {
                    return VALVARIAShellResource.Shell_ButtonCharacterizeAssay_Tooltip;
                }
                else if (object.Equals(DefaultCharacterizeCommand, CharacterizeAssayWithoutAdjustingCommand))
                {
                    return VALVARIAShellResource.Shell_ButtonCharacterizeAssayWithoutAdjusting_Tooltip;
                }
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
            }
            // The setter ignores its value and only raises the change event. Assigning anything
            // therefore makes bindings re-read the getter, for example after
            // DefaultCharacterizeCommand changes.
            private set
            {
                OnPropertyChanged("DefaultCharacterizeToolTip");
            }
        }

        public ICommand CharacterizeAssayWithoutAdjustingCommand { get; private set; }
        /// <summary>
        /// Uses the same license gate as CharacterizeAssayCommand. It then runs
        /// "CharacterMatchWholeCrude" with a null parameter instead of "CharacterMatchCut".
        /// </summary>
        private void ExecuteCharacterizeAssayWithoutAdjustingCommand(object args)
        {
            var eventArgs = new VALVARIACheckLicenseEventArgs();
            EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(eventArgs);
            if (!eventArgs.Result)
            {
                VALVARIALicenseMessageService.HandleMessage(VALVARIABasicScreensResource.MessageWithoutRefsysLicense);
                return;
            }

            var viewModel = args as IValvariaViewModel;
            if (viewModel != null)
            {
                viewModel.RunCommand("CharacterMatchWholeCrude", null);
            }
        }

        /// <summary>
        /// Mirrors CanExecuteCharacterizeAssayCommand, but asks the view model about
        /// "CharacterMatchWholeCrude".
        /// </summary>
        private bool CanExecuteCharacterizeAssayWithoutAdjustingCommand(object args)
        {
            var document = GetCurrentCase();
            if (document == null)
                return false;
            {
                if (document.Assays.Count() == 0)
                    return false;
            }

            var viewModel = args as IValvariaViewModel;
            if (viewModel == null)
                return false;

            return viewModel.CanRunCommand("CharacterMatchWholeCrude", viewModel);
        }

        public ICommand BlendCommand { get; private set; }

        /// <summary>
        /// The blend is created in the case; its node is added when the tree has none for it.
        /// </summary>
        private void ExecuteBlendCommand(object args)
        {
            BlendAssays();
            // The lookup uses the literal name "Blend". The UUID check keeps repeated blends from
            // adding a second node for an assay that already has one.
            IValvariaAssay blend = GetCurrentCase().FindAssay("Blend");
            if (blend != null && GetAssayViewModelByUUID(blend.uuid) == null)
            {
                AddEmptyAssay(blend.Name, "VALVARIABlendAssayViewModel");
            }
        }

        /// <summary>
        /// Blending needs a current case with at least one characterized assay.
        /// </summary>
        private bool CanExecuteBlendCommand(object args)
        {
            var document = GetCurrentCase();
            // Any stops at the first Characterized assay; a case with no assays returns false.
            return document != null && document.Assays.Any(a => a.Description.Status == ValvariaAssayStatus.Characterized);
        }

        public ICommand AssayDownloadCommand { get; private set; }
        private void ExecuteAssayDownloadCommand(object args)
        {
            // No case check is made here; the download manager gathers its data itself.
            UnityContainer.Resolve<IValvariaExternalAssayDownloadManager>().GenerateAssayDownloadData();
        }

        /// <summary>
        /// Downloading adds assays, which Sample mode does not allow, as for the other imports.
        /// </summary>
        private bool CanExecuteAssayDownloadCommand(object args)
        {
            var options = UnityContainer.Resolve<IValvariaOptions>();
            return options.RunMode != VALVARIARunMode.Sample;
        }

        /// <summary>
        /// The screens of these commands belong to other modules, which run a command when this
        /// event names it.
        /// </summary>
        private void PublishRunCommand(string commandName)
        {
            EventAggregator.GetEvent<VALVARIARunCommandEvent>().Publish(new VALVARIARunCommandEventArgs { CommandName = commandName });
        }

        public ICommand GenerateReportCommand { get; private set; }
        private void ExecuteGenerateReportCommand(object args)
        {
            PublishRunCommand("GenerateReport");
        }

        private bool CanExecuteGenerateReportCommand(object args)
        {
            // The report needs only a current case.
            return GetCurrentCase() != null;
        }

        public ICommand AssayWatcherCommand { get; private set; }
        private void ExecuteAssayWatcherCommand(object args)
        {
            PublishRunCommand("AssayWatcher");
        }

        private bool CanExecuteAssayWatcherCommand(object args)
        {
            // The watcher likewise needs only a current case.
            return GetCurrentCase() != null;
        }

        public ICommand ReCutPIMSMappingCommand { get; private set; }
        private void ExecuteReCutPIMSMappingCommand(object args)
        {
            PublishRunCommand("ReCutPIMSMapping");
        }

        /// <summary>
        /// The mapping is that of the PIMS table, which the tree has only with the PIMS
        /// integrator.
        /// </summary>
        private bool CanExecuteReCutPIMSMappingCommand(object args)
        {
            return GetPimsTableModel() != null;
        }

        public ICommand ManageAssayLibraryCommand { get; private set; }
        private void ExecuteManageAssayLibraryCommand(object args)
        {
            PublishRunCommand("ManageAssayLibrary");
        }

        /// <summary>
        /// Assay libraries are managed by the library manager add-in, which only some run modes
        /// load.
        /// </summary>
        private bool CanExecuteManageAssayLibraryCommand(object args)
        {
            return AAMPlugInManager.GetPlugInByName("ValvariaLibraryManagerIntegrator") != null;
        }

        public ICommand OptionsCommand
        {
            get { return _optionsCommand; }
            private set
            {
                _optionsCommand = value;
                OnPropertyChanged("OptionsCommand");
            }
        }

        private void ExecuteOptionsCommand(object args)
        {
            PublishRunCommand("Options");
        }

        /// <summary>
        /// Options is always enabled.
        /// </summary>
        private bool CanExecute_Options(object args)
        {
            return true;
        }

        public ICommand PlugInCommand
        {
            get { return _plugInCommand; }
            private set
            {
                _plugInCommand = value;
                OnPropertyChanged("PlugInCommand");
            }
        }

        /// <summary>
        /// On OK the add-ins left in the Plug-In Manager are loaded and the removed ones dropped.
        /// </summary>
        private void ExecutePlugInCommand(object args)
        {
            var dlg = new VALVARIA.ShellComponent.VALVARIAPlugInManageDlg();
            dlg.Owner = Application.ActiveWindow as Window;
            // ShowDialog returns a nullable bool, and "== true" treats null like false. Closing or
            // cancelling therefore loads and removes nothing.
            if (dlg.ShowDialog() == true)
            {
                // New assemblies are loaded before the removed ones are dropped, each from the
                // dialog's own list.
                AAMPlugInManager.DynamicLoadAssembly(dlg.DicFilesToLoad);
                AAMPlugInManager.DynamicRemoveAssembly(dlg.DicFilesToRemove);
            }
        }

        private bool CanExecute_PlugIn(object args)
        {
            return true;
        }

        public ICommand MigrateCustomLibraryCommand { get; private set; }
        private void ExecuteMigrateCustomLibraryCommand(object args)
        {
            // All migration work is done in InitializeLibraryMigration, and CanExecute has already
            // required the migration add-in to be registered.
            InitializeLibraryMigration();
        }

        /// <summary>
        /// The migration needs its add-in in the container, since resolving a missing one throws.
        /// </summary>
        private bool CanExecuteMigrateCustomLibraryCommand(object args)
        {
            return UnityContainer.IsRegistered<IValvariaPlugIn>("VALVARIALibraryMigrationAddIn");
        }
    }
}

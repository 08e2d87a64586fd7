/*
 * Handles the document's unit-set choice and the saving, opening and clearing of case files. The
 * unit set lives in three fields: the global one and the case and library selections. It is read
 * from or written to a per-user registry value, and the user is prompted when that value is
 * absent. Display names (the SI, Metric and English texts) map to the unit table's internal names
 * SI, EuroSI and Field, and back again. Saving runs from ribbon commands through SaveToFile or
 * SaveAsCaseFile, which both pass the current case to the case manager and then move the file to
 * the front of the recent-files list. Opening closes any current case, opens the new one, takes
 * the unit set from it and moves the tree to the case and its assays node.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Navigation;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Unity;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.Specialized;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.Ribbon;
using BelneLia.TorroRex.ImportExportWZ;

namespace BelneLia.TorroRex.ShellComponent
{
	public partial class VALVARIADocument : IValvariaDocument, INotifyPropertyChanged, IDisposable
	{
        #region public variables

        /// <summary>
        /// Loads the global unit set from the registry and copies it to both selections. IsKey is
        /// raised only for the length of the read, so GetGlobalUnitSetFromRegistry may prompt for a
        /// choice when none is stored. The fields are written directly, so no PropertyChanged is
        /// raised here.
        /// </summary>
        public void InitializeGlobalUnitSet()
        {
            IsKey = true;
            _GlobalUnitSet = GetGlobalUnitSetFromRegistry();
            _SelectedUnitSetCase = _GlobalUnitSet;
            _SelectedUnitSetLibrary = _GlobalUnitSet;
            IsKey = false;
        }

        /// <summary>
        /// Takes the given name only when it equals one of the three display names; anything else,
        /// null included, falls back to the registry read above.
        /// </summary>
        public void InitializeGlobalUnitSet(string set)
        {
            if (string.Equals(set, VALVARIABasicScreensResource.TextUnitSetSI)
            || string.Equals(set, VALVARIABasicScreensResource.TextUnitSetMetric)
            || string.Equals(set, VALVARIABasicScreensResource.TextUnitSetEnglish))
            {
                IsKey = true;
                _GlobalUnitSet = set;
                _SelectedUnitSetCase = _GlobalUnitSet;
                _SelectedUnitSetLibrary = _GlobalUnitSet;
                IsKey = false;
            }
            else
            {
                InitializeGlobalUnitSet();
            }
        }

        /// <summary>
        /// Maps a case's internal unit-set name back to its display name; for example, "EuroSI"
        /// becomes the Metric text. An unrecognised name leaves the global field unchanged, but the
        /// two selections are still reassigned and raise PropertyChanged. The global field is set
        /// directly, so no GlobalUnitSet notification is raised.
        /// </summary>
        public void UpdateUnitSetInOpenCase(string caseUnitSet)
        {
            if (caseUnitSet.Equals("SI"))
            {
                _GlobalUnitSet = VALVARIABasicScreensResource.TextUnitSetSI;
            }
            else if (caseUnitSet.Equals("EuroSI"))
            {
                _GlobalUnitSet = VALVARIABasicScreensResource.TextUnitSetMetric;
            }
            else if (caseUnitSet.Equals("Field"))
            {
                _GlobalUnitSet = VALVARIABasicScreensResource.TextUnitSetEnglish;
            }

            SelectedUnitSetCase = _GlobalUnitSet;
            SelectedUnitSetLibrary = _GlobalUnitSet;
        }

        /// <summary>
        /// Returns the stored global unit set. When the user's key or its value is missing and
        /// IsKey is true, it prompts for a choice and stores it; when IsKey is false it only reads.
        /// </summary>
        public string GetGlobalUnitSetFromRegistry()
        {
            RegistryKey rootKey = Registry.CurrentUser.OpenSubKey(VALVARIA_FILE_REGKEY);
            string retVal = null;

            if (rootKey == null)				// no VALVARIA key
            {
                if (IsKey)
                {
                    try
                    {

                        // A confirmed prompt sets _GlobalUnitSet; a cancelled one leaves the
                        // earlier value, and that value is what gets written and returned below.
                        SelectGlobalUnitSet();

                        rootKey = Registry.CurrentUser.OpenSubKey(VALVARIA_FILE_REGKEY, true);

                        // CreateSubKey opens the key when it already exists and creates it
                        // otherwise, returning a writable key for SetValue.
                        rootKey = Registry.CurrentUser.CreateSubKey(VALVARIA_FILE_REGKEY);
                        rootKey.SetValue("GlobalUnitSet", _GlobalUnitSet);

                        retVal = _GlobalUnitSet;
                    }
                    catch (Exception)
                    {
                        retVal = _GlobalUnitSet;
                    }
                    finally
                    {
                        if (rootKey != null)
                        {
                            rootKey.Close();
                        }
                    }
                }
            }
            else
            {
                // A value that is present but empty is treated like a missing one and leads to the
                // same prompt.
                if (rootKey.GetValue("GlobalUnitSet") == null || string.IsNullOrEmpty(rootKey.GetValue("GlobalUnitSet").ToString()))
                {
                    if (IsKey)
                    {
                        // The key from the first OpenSubKey is read-only, so it is closed and
                        // reopened with write access before SetValue.
                        SelectGlobalUnitSet();
                        rootKey.Close();

                        try
                        {

                            rootKey = Registry.CurrentUser.OpenSubKey(VALVARIA_FILE_REGKEY, true);

                            rootKey.SetValue("GlobalUnitSet", _GlobalUnitSet);

                            retVal = _GlobalUnitSet;
                        }
                        catch (Exception)
                        {
                            retVal = _GlobalUnitSet;
                        }
                        finally
                        {
                            if (rootKey != null)
                            {
                                rootKey.Close();
                            }
                        }
                    }
                }
                else if (rootKey.GetValue("GlobalUnitSet") != null && !string.IsNullOrEmpty(rootKey.GetValue("GlobalUnitSet").ToString()))
                {
                    retVal = rootKey.GetValue("GlobalUnitSet").ToString();
                }
            }

            // This close covers the branch that only read the value, which does not close its key
            // itself; the other branches have already closed theirs.
            if (rootKey != null)
            {
                rootKey.Close();
            }

            // Returns null when the key or value is missing and IsKey is false. When the registry
            // write throws, the unit set chosen before it is returned.
            return retVal;
        }

        /// <summary>
        /// Asks the user for the global unit set in a dialog owned by the main window and offers
        /// UnitSets. A confirmed choice goes through the public setters, so PropertyChanged fires,
        /// and is stored in the registry; a cancelled dialog changes nothing. With no main window,
        /// SI is stored without asking, and SetGlobalUnitSetToRegistry also makes it the global
        /// unit set.
        /// </summary>
        private void SelectGlobalUnitSet()
        {
            Window ownWnd = System.Windows.Application.Current.MainWindow;
            if (ownWnd != null)
            {
                SelectGlobalUnitSetWnd selectUnitSetDgl = new SelectGlobalUnitSetWnd();
                IValvariaOptions valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
                selectUnitSetDgl.ShowInTaskbar = valvariaOptions.IsShowDialogOnTaskBar;
                selectUnitSetDgl.Owner = ownWnd;
                selectUnitSetDgl.SetUnitSetList(UnitSets);

                bool? ret = selectUnitSetDgl.ShowDialog();
                if (ret == true)
                {
                    GlobalUnitSet = selectUnitSetDgl.SelectedUnitSet;
                    SelectedUnitSetCase = selectUnitSetDgl.SelectedUnitSet;
                    SelectedUnitSetLibrary = selectUnitSetDgl.SelectedUnitSet;
                    SetGlobalUnitSetToRegistry(selectUnitSetDgl.SelectedUnitSet);
                }
            }
            else
            {
                SetGlobalUnitSetToRegistry(VALVARIABasicScreensResource.TextUnitSetSI);
            }
        }

        /// <summary>
        /// Finds the unit-table set for a display name: the SI text matches the set named "SI",
        /// Metric matches "EuroSI" and English matches "Field". Each pass skips sets whose name
        /// doesn't fit and stops at the first match. A display name outside the three, or a table
        /// without the matching set, gets a new set from CreateUnitSet based on the table's SI set.
        /// Returns null only when the resolved unit table is null.
        /// </summary>
        public IValvariaUnitSet GetGlobalUnitSet(string unitsSetName)
        {
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            if (unitTable == null)
            {
                return null;
            }

            IValvariaUnitSet unitSet = null;
            foreach (IValvariaUnitSet setTemp in unitTable.UnitSets)
            {
                if (unitsSetName.Equals(VALVARIABasicScreensResource.TextUnitSetSI))
                {
                    if (!setTemp.Name.Equals("SI"))
                        continue;

                    unitSet = setTemp;
                    break;
                }

                if (unitsSetName.Equals(VALVARIABasicScreensResource.TextUnitSetMetric))
                {
                    if (!setTemp.Name.Equals("EuroSI"))
                        continue;

                    unitSet = setTemp;
                    break;
                }

                if (unitsSetName.Equals(VALVARIABasicScreensResource.TextUnitSetEnglish))
                {
                    if (!setTemp.Name.Equals("Field"))
                        continue;

                    unitSet = setTemp;
                    break;
                }
            }

            if (unitSet == null)
            {
                unitSet = unitTable.CreateUnitSet(unitsSetName, unitTable.SISet);
            }

            return unitSet;
        }

        /// <summary>
        /// The unit set names offered, in the order SI, Metric, English.
        /// </summary>
        public List<string> UnitSets
        {
            get { return _UnitSets; }
        }

        /// <summary>
        /// These setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public string SelectedUnitSetCase
        {
            get { return _SelectedUnitSetCase; }
            set
            {
                _SelectedUnitSetCase = value;
                OnPropertyChanged("SelectedUnitSetCase");
            }
        }

        public string SelectedUnitSetLibrary
        {
            get { return _SelectedUnitSetLibrary; }
            set
            {
                _SelectedUnitSetLibrary = value;
                OnPropertyChanged("SelectedUnitSetLibrary");
            }
        }

        public string GlobalUnitSet
        {
            get { return _GlobalUnitSet; }
            set
            {
                _GlobalUnitSet = value;
                OnPropertyChanged("GlobalUnitSet");
            }
        }

        /// <summary>
        /// Makes the unit set the global one and stores it in the user's VALVARIA key, which is
        /// created when missing.
        /// </summary>
        public void SetGlobalUnitSetToRegistry(string unitSet)
        {
            // GlobalUnitSet changes before the registry write, so the in-memory value is updated
            // even if the write throws.
            GlobalUnitSet = unitSet;
            using (RegistryKey rootKey = Registry.CurrentUser.CreateSubKey(VALVARIA_FILE_REGKEY))
            {
                rootKey.SetValue("GlobalUnitSet", unitSet);
            }
        }

        /// <summary>
        /// The unit set chosen in the ribbon's combo becomes the current case's unit set, the
        /// selections follow it and the tree is refreshed.
        /// </summary>
        public void UnitSetChanged(string selectedUnitSet, string comboName, string oldValue, string newValue)
        {
            IValvariaCase currentCase = GetCurrentCase();
            if (currentCase == null)
            {
                return;
            }
            // For example, choosing the Metric text resolves the EuroSI set, whose name maps back
            // to the Metric text in the next call. A set whose name is none of SI, EuroSI or Field
            // leaves the global field as it was.
            currentCase.CurrentUnits = GetGlobalUnitSet(selectedUnitSet);
            UpdateUnitSetInOpenCase(currentCase.CurrentUnits.Name);
            // The tree refresh comes last, after the case's units and the selections have been
            // updated.
            UnitSetChange();
        }
        //End of unit set
        #endregion

        #region public properties
        public static string CORRECT_VALVARIA_EXTN
		{
            get { return ".valvaria"; }
		}

        public string FileName
        {
            get { return _Filename; }
            set { _Filename = value; }
        }
        public string ApplicationTitle
        {
            get { return _applicationTitle; }
            set
            {
                _applicationTitle = value;
                OnApplicationTitleChanged();
            }
        }
        private void OnApplicationTitleChanged()
        {
            // Every assignment to ApplicationTitle publishes the title event and then raises
            // PropertyChanged, even when the title is unchanged.
            EventAggregator.GetEvent<VALVARIATitleChangedEvent>().Publish(new VALVARIATitleChangedEventArgs { Title = ApplicationTitle });
            OnPropertyChanged("ApplicationTitle");
        }

        /// <summary>
        /// Moves FileName to the front of the recent-files list. Removing an existing entry before
        /// inserting keeps each file listed once, and at most one entry is dropped from the end.
        /// With a limit of 4, [a,b,c,d] plus file e gives [e,a,b,c,d] and d is dropped; [a,b,c,d]
        /// plus file c gives [c,a,b,d] and nothing is dropped. A list already over the limit keeps
        /// its size.
        /// </summary>
        private void UpdateRecentFileMRU()
        {
            VALVARIAOptions valvariaUserOptions = UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions;
            StringCollection MRUfiles = SystemEnvironment.MostRecentlyUsedFiles;
            if (MRUfiles.Contains(FileName))
            {
                MRUfiles.Remove(FileName);
            }
            MRUfiles.Insert(0, FileName);
            if (MRUfiles.Count > valvariaUserOptions.MaxRecentCasesNum)
            {
                MRUfiles.RemoveAt(MRUfiles.Count - 1);
            }
            SystemEnvironment.ApplicationSettings.Save();
        }
        #endregion

        #region command Properties for ribbon


		public ICommand SaveCommand
		{
			get
			{
                // The command is created on first read and the same instance is returned
                // afterwards.
                if (_SaveCommand == null)
				{
                    _SaveCommand = new DelegateCommand<object>(
						ExecuteSaveCommand,
						CanExecuteSaveCommand);
				}
                return _SaveCommand;
			}
		}

		/// <summary>
		/// New documents, and documents without a file name, go through Save As; otherwise the
		/// existing file is rewritten through SaveToFile. The save event is published on every
		/// path, including when the Save As dialog was cancelled.
		/// </summary>
		private void ExecuteSaveCommand(Object args)
        {
            if(IsNewFlag)
            {
                SaveAsCommand.Execute(args);
                EventAggregator.GetEvent<VALVARIASaveCaseFileEvent>().Publish(null);
            }
            else
            {
                SaveFlag = true;
                if (string.IsNullOrEmpty(FileName))
                {
                    SaveAsCommand.Execute(args);
                    EventAggregator.GetEvent<VALVARIASaveCaseFileEvent>().Publish(null);
                }
                else
                {
                    SaveToFile(args);
                    EventAggregator.GetEvent<VALVARIASaveCaseFileEvent>().Publish(null);
                }
            }
        }

		/// <summary>
		/// Enabled only when there is a current case with unsaved changes.
		/// </summary>
		private bool CanExecuteSaveCommand(object args)
        {
            if (GetCurrentCase() == null)
			{
				return false;
			}

            if (! GetCurrentCase().IsDirty)
            {
                return false;
            }
			
			return true;
		}

        /// <summary>
        /// Saves to the current FileName without a Save As prompt and returns false only when there
        /// is no file name. It returns true and clears IsNewFlag even when SaveToFile stopped
        /// early: no case, a declined confirmation, no case manager or a cancelled dialog.
        /// </summary>
        public bool SaveDocument()
        {
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }

            SaveFlag = true;
            SaveToFile();
            IsNewFlag = false;

            return true;
        }

		/// <summary>
		/// Writes the current case to FileName, and both callers shown reach it only with a
		/// non-empty FileName. A non-null delinkTag skips the question asked when CheckFileTime
		/// reports a mismatch; with a null tag the user must answer Yes to go on.
		/// </summary>
		private void SaveToFile(Object delinkTag = null)
		{
            SaveFlag = true;
            System.Windows.Window mainWnd = Application.ActiveWindow as Window;
            IValvariaCase currentCase = GetCurrentCase();
            if (currentCase == null)
            {
                return;
            }

            IValvariaOptions valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
            // The question appears only after CheckFileTime returns false and the tag is null,
            // because && evaluates left to right and stops at the first false.
            if (!VALVARIAUtility.CheckFileTime(currentCase, valvariaOptions, true) && delinkTag == null && MessageBox.Show(VALVARIABasicScreensResource.MessageConfirmIgnoreInconsistency, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
            if (caseManager == null)
            {
                return;
            }

            // When the file no longer exists on disk, the user confirms the target in a dialog
            // preset to the old name and folder; cancelling clears SaveFlag and saves nothing.
            if (!File.Exists(FileName))
            {
                SaveFileDialog saveFileDlg = new SaveFileDialog();
                saveFileDlg.Filter = @"Corvane Assay Management files (*.valvaria)|*.valvaria";
                if (!string.IsNullOrEmpty(FileName))
                {
                    saveFileDlg.FileName = FileName;
                    saveFileDlg.InitialDirectory = Path.GetDirectoryName(FileName);

                    if (saveFileDlg.ShowDialog(mainWnd) != true)
                    {
                        SaveFlag = false;
                        return;
                    }

                    FileName = saveFileDlg.FileName;
                }
            }

            // This checks whether ".valvaria" appears anywhere in the name, not only at the end. For
            // example, "a.valvaria.bak" would be left unchanged.
            if (FileName.LastIndexOf(CORRECT_VALVARIA_EXTN) == -1)
            {
                FileName += CORRECT_VALVARIA_EXTN;
            }
            // IsNewFlag and the recent-files list change only after the case manager has saved.
            caseManager.SaveCaseAs(currentCase, FileName);
            
            IsNewFlag = false;
            
            UpdateRecentFileMRU();
		}

		#endregion

		#region Command Properties for File Explorer

		public ICommand SaveAsCommand
		{
			get
			{
				if (_SaveAsCommand == null)
				{
					_SaveAsCommand = new DelegateCommand<object>(
						ExecuteSaveAsCommand,
						CanExecuteSaveAsCommand);
				}
				return _SaveAsCommand;
			}
		}

		private void ExecuteSaveAsCommand(object args)
		{
            SaveAsCaseFile();
		}

        /// <summary>
        /// Asks for a new path and format, saves the case there, then updates the title, the tree
        /// node name, IsNewFlag and recent files. The result is SaveFlag, which is false only after
        /// a cancelled dialog. The early returns for no case, a failed CheckFileTime or no case
        /// manager all return true without saving.
        /// </summary>
        public bool SaveAsCaseFile()
        {
            SaveFlag = true;
            IValvariaCase currentCase = GetCurrentCase();
             if (currentCase == null)
             {
                 return SaveFlag;
             }

            IValvariaOptions valvariaOptions = UnityContainer.Resolve<IValvariaOptions>();
            // The file-time check runs only in the Standalone and Aspenplus run modes, and unlike
            // SaveToFile it offers no way to go on when the check fails.
            if (valvariaOptions.RunMode == VALVARIARunMode.Standalone || valvariaOptions.RunMode == VALVARIARunMode.Aspenplus)
            {
                if (!VALVARIAUtility.CheckFileTime(currentCase, valvariaOptions, true))
                {
                    return SaveFlag;
                }
            }

            IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
             if (caseManager == null)
             {
                 return SaveFlag;
             }

            SaveFileDialog saveFileDlg = new SaveFileDialog();
            saveFileDlg.DefaultExt = "valvaria";
            string fileVersionDes = string.Format("Corvane Assay Management {0} files (*.valvaria)|*.valvaria", "V12");
            string fileOldVersionDes = @"Corvane Assay Management V8.7 files (*.valvaria)|*.valvaria";
            saveFileDlg.Filter = string.Format("{0} | {1}", fileVersionDes, fileOldVersionDes);
            // The initial folder comes from the options' PimsModelPath, and only when a file name
            // is already known.
            if(!string.IsNullOrEmpty(FileName))
            {
                saveFileDlg.InitialDirectory = valvariaOptions.PimsModelPath;
            }
			
            Window mainWnd = Application.ActiveWindow as Window;
            if (saveFileDlg.ShowDialog(mainWnd) != true)
            {
                SaveFlag = false;
                return SaveFlag;
            }

            FileName = saveFileDlg.FileName;

            string saveFileVersion = "";
            // FilterIndex is one-based: the first filter saves in the current format, passed as an
            // empty version string, and the second passes "V8.7". Any other index keeps the empty
            // string.
            if (saveFileDlg.FilterIndex == 1)
            {
                saveFileVersion = "";
            }
            else if (saveFileDlg.FilterIndex == 2)
            {
                saveFileVersion = "V8.7";
            }
            caseManager.SaveCaseAs(currentCase, FileName, saveFileVersion);
            ApplicationTitle = FormatAppliactionTitle(Path.GetFileName(FileName));
            EventAggregator.GetEvent<VALVARIARenameCaseNodeEvent>().Publish(null);

            IsNewFlag = false;
            UpdateRecentFileMRU();

            return SaveFlag;
        }

		/// <summary>
		/// Save As needs only a current case, not unsaved changes.
		/// </summary>
		private bool CanExecuteSaveAsCommand(object args)
		{
            if (GetCurrentCase() == null)
			{
				return false;
			}

			return true;
		}

		public ICommand PrintPreviewCommand
		{   
			get
			{
				if (_PrintPreviewCommand == null)
				{
                    _PrintPreviewCommand = new DelegateCommand<object>(
						ExecutePrintPreviewCommand,
						CanExecutePrintPreviewCommand);
				}
                return _PrintPreviewCommand;
			}
		}

		private void ExecutePrintPreviewCommand(object arg)
		{
		}

		private bool CanExecutePrintPreviewCommand(object arg)
        {
           return false;
		}


        public ICommand PrintCommand
		{
			get
			{
				if (_PrintCommand == null)
				{
                    _PrintCommand = new DelegateCommand<object>(
						ExecutePrintCommand,
						CanExecutePrintCommand);
				}
                return _PrintCommand;
			}
		}

		private void ExecutePrintCommand(object arg)
		{
		}

		private bool CanExecutePrintCommand(object arg)
        {
            return false;
		}


        public ICommand PrintSetupCommand
		{
			get
			{
                if (_PrintSetupCommand == null)
				{
                    _PrintSetupCommand = new DelegateCommand<object>(
						ExecutePrintSetupCommand,
						CanExecutePrintSetupCommand);
				}
                return _PrintSetupCommand;
			}
		}

		private void ExecutePrintSetupCommand(object arg)
		{
		}

		private bool CanExecutePrintSetupCommand(object arg)
        {
            return false;
		}

		#endregion


		#region IDisposable Members

		/// <summary>
		/// Plug-ins are exited before each native library handle in LoadLibrarys is released with
		/// FreeLibrary. SuppressFinalize then tells the runtime not to finalize this object.
		/// </summary>
		public void Dispose()
		{
            AAMPlugInManager.ExitAllPlugIn();
            foreach (IntPtr lib in LoadLibrarys)
            {
                NativeMethods.FreeLibrary(lib);
            }
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
		}
		#endregion

        #region IValvariaDocument Implementation
        /// <summary>
        /// Empties the case and model lists, removes user libraries, then clears and nulls the
        /// library configuration list and asks the tree to reset. Only libraries that are neither
        /// built in nor failed are removed, and only when the manager reports any user libraries. A
        /// removal that throws is ignored, so the remaining libraries are still processed.
        /// </summary>
        public void ClearDocument()
        {
            CaseList.Clear();
            ModelList.Clear();

            // remove all the user libraries
            IValvariaAssayLibraryManager libManager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            if (libManager.UserLibraries.Count > 0)
            {
                foreach (LibraryConfig config in VALVARIALibraryConfiguration.Libraries)
                {
                    if (!config.IsBuildIn && !config.IsFail)
                    {
                        try
                        {
                            libManager.RemoveUserLibrary(config.FilePath, config.FileName);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            
            // After this the configuration list is null, so code that reads
            // VALVARIALibraryConfiguration.Libraries must cope with null until it is assigned
            // again.
            VALVARIALibraryConfiguration.Libraries.Clear();
            VALVARIALibraryConfiguration.Libraries = null;

            //reset treeview
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs());
        }

        /// <summary>
        /// Emptiness is judged by ModelList alone; CaseList is not checked.
        /// </summary>
        public bool IsEmpty()
        {
            if (ModelList.Count <= 0)
            {
                return true;
            }
            return false;
        }

        public void RefreshCommands()
        {
            //refresh commands executiion status
            RefreshCommandsExecuteStatus();
        }
		
        /// <summary>
        /// Status text is always shown in blue.
        /// </summary>
        public void ShowStatusMessage(string message)
        {
            EventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs { Text = message, TextForeground = Brushes.Blue });
        }

        /// <summary>
        /// Relative names are resolved against the current directory, and forward slashes are
        /// converted, so the same file matches an existing entry. For example, "x/a.valvaria" becomes
        /// "&lt;cwd&gt;\x\a.valvaria".
        /// </summary>
        private void UpdateFileMRU(string fileName)
        {
            VALVARIAOptions valvariaUserOptions = UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions;
            string temp = string.Empty;
            // A name containing a colon, such as "C:\a.valvaria", is taken as absolute; any other
            // name is combined with the current directory. Path.Combine returns the second part
            // unchanged when it is rooted, so "\\srv\a.valvaria" stays as it is.
            if (!fileName.Contains(":"))
            {
                temp = Path.Combine(Environment.CurrentDirectory, fileName);
            }
            else
            {
                temp = fileName;
            }
            fileName = temp.Replace("/", "\\");
            // The list comes from ApplicationSettings.Default and is saved through
            // SystemEnvironment.ApplicationSettings, with the same move-to-front and trim steps as
            // UpdateRecentFileMRU.
            StringCollection MRUfiles = ApplicationSettings.Default.MostRecentlyUsedFiles;

            if (MRUfiles.Contains(fileName))
            {
                MRUfiles.Remove(fileName);
            }
            MRUfiles.Insert(0, fileName);
            if (MRUfiles.Count > valvariaUserOptions.MaxRecentCasesNum)
            {
                MRUfiles.RemoveAt(MRUfiles.Count - 1);
            }
            SystemEnvironment.ApplicationSettings.Save();
        }

        private bool CanExecuteOpenFileCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Starts another instance of the executable with "/sessioned" and adds the file name in
        /// quotes when one is given; for example, "a b.valvaria" gives the arguments /sessioned "a
        /// b.valvaria". An empty or null name passes only the switch.
        /// </summary>
        private void OpenFileInNewProcess(string fileName)
        {
            string command = "/sessioned";
            if (!string.IsNullOrEmpty(fileName))
            {
                command += " \"" + fileName + "\"";
            }
            System.Diagnostics.Process.Start(SystemEnvironment.ExecutablePath, command);
        }

        /// <summary>
        /// Opens the file the same way OpenDocument does and discards the returned view model.
        /// </summary>
        public void OpenDocumentForSpotCrudeEvaluation(string fileName)
        {
            OpenDocument(fileName);
        }

        /// <summary>
        /// Refuses a file that is already in use, showing a message and returning null. Otherwise
        /// any current case is closed before the new one opens, but only when the model list is not
        /// empty.
        /// </summary>
        public IValvariaViewModel OpenDocument(string fileName)
        {
            if (VALVARIAUtility.CheckFileAlreadyInUsing(fileName))
            {
                System.Windows.MessageBox.Show(VALVARIAShellResource.Message_FileAlreadyOpened, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK);
                return null;
            }
            if (!IsEmpty())
            {
                IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
                SetRunModeToEngine(caseManager);
                if (GetCurrentCase() != null)
                {
                    caseManager.CloseCase(GetCurrentCase());
                }
                
            }
            return OpenDocumentImpl(fileName);
        }
        /// <summary>
        /// Opens the case and makes it the current case and the only entry in CaseList. The unit
        /// set is taken from the case before FileName or CaseList change. SetCurrentCase comes
        /// before RefreshCase and GetCurrentCaseModel. With no case manager or a failed open it
        /// returns null before FileName or CaseList change. With no case view model it returns null
        /// after FileName, CaseList and the title have changed, and IsOpenCase and IsNewFlag keep
        /// their old values.
        /// </summary>
        private IValvariaViewModel OpenDocumentImpl(string fileName)
        {
            IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
            if (caseManager == null)
            {
                return null;
            }
            SetRunModeToEngine(caseManager);
            IValvariaCase newCase = caseManager.OpenCase(fileName);
            
            if (newCase == null)
            {
                return null;
            }
            if (newCase.CurrentUnits != null)
            {
                UpdateUnitSetInOpenCase(newCase.CurrentUnits.Name);
            }
            
            FileName = fileName;
            CaseList.Clear();
            CaseList.Add(newCase);

            // set current case
            SetCurrentCase(newCase);

            //refresh case and all models
            RefreshCase(newCase);

            ApplicationTitle = FormatAppliactionTitle(Path.GetFileName(fileName));

            IValvariaViewModel casModel = GetCurrentCaseModel();
            if (casModel == null)
            {
                return null;
            }

            casModel.UpdateChildren();

            // Navigates first to the case node without showing its screen. Then, if the case has a
            // child of type VALVARIAAssaysViewModel, it navigates to that child, leaving
            // ShowScreen at its default. UpdateChildren runs before the children are searched.
            VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
            args.Path.Add(casModel.DataId.ToString());
            args.ShowScreen = false;
            EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);

            IValvariaViewModel assayMod = casModel.Children.FirstOrDefault(a => a.Type.Equals("VALVARIAAssaysViewModel"));
	
			// assay
            if (assayMod != null)
            {
                VALVARIANavigatorToEventArgs args2 = new VALVARIANavigatorToEventArgs();
                args2.Path.Add(assayMod.DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args2);
            }

            IsOpenCase = true;
			IsNewFlag = false;

            return casModel;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// For example, "a.valvaria" becomes "a.valvaria - Corvane Assay Management V12 - Corvane Suite".
        /// </summary>
        public static string FormatAppliactionTitle(string fileName)
        {
            return string.Format("{0} - {1} - {2}", fileName, "Corvane Assay Management V12", "Corvane Suite");
        }
        #endregion

        /// <summary>
        /// Clears the document before creating the new case, so when creation fails false is
        /// returned with the document already cleared. The title uses whatever FileName holds after
        /// CreateNewCase.
        /// </summary>
        public bool NewDocument()
        {
            // clear all models in the treeview
            ClearDocument();
            if(!CreateNewCase(string.Empty))
            {
                return false;
            }

            ApplicationTitle = FormatAppliactionTitle(Path.GetFileName(FileName));
            return true;
        }

        /// <summary>
        /// Asks the tree to refresh with the "update" type after a unit-set change, and does
        /// nothing when there is no current case.
        /// </summary>
        public void UnitSetChange()
        {
            IValvariaCase currentCase = GetCurrentCase();
            if (currentCase == null)
            {
                return;
            }

            List<Guid> assayIds = new List<Guid>();

            foreach (IValvariaAssay assayOne in currentCase.Assays)
            {
                assayIds.Add(assayOne.uuid);
            }

            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs { Type = "update" });
        }

        public ICommand ImportLibraryAssayCommand { get; private set; }
    }
}

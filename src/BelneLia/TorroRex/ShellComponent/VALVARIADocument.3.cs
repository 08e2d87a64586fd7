/*
 * Adds library assays to the current case, creates cases with their tree nodes, and builds fluid
 * packages from component data. Adding an assay copies it into the current case, chooses or builds
 * its fluid package, and records its source text. It then wraps the assay in a view model picked
 * by assay type, attaches that model under the first child of the current case model, publishes an
 * add-node event, and returns navigation arguments with the assay's uuid. Creating a case sets the
 * engine run mode before asking for a new case, applies a unit set, adds the case to CaseList and
 * its view model to ModelList, and publishes tree refresh and navigation events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Unity;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.ShellComponent
{
    public partial class VALVARIADocument : IValvariaDocument, INotifyPropertyChanged, IDisposable
    {
        #region Add New Assay
        /// <summary>
        /// Copies an assay from the given library object into the current case and adds its node to
        /// the tree. Returns Guid.Empty, with navigatorToArgs left null, when there are no models
        /// or the copy gives null. Otherwise it returns the new assay's uuid and sets
        /// navigatorToArgs to a one-entry path for the new node. In RefSYS mode a raw-CSV assay
        /// gets its own fluid package, and fluidPackageName is then ignored.
        /// </summary>
        public Guid AddLibAssay(string assaylibraryName, string caseName, string libname, IValvariaAssayLibrary library, out VALVARIANavigatorToEventArgs navigatorToArgs, bool isHiddenInNavPane = false, string fluidPackageName = "")
        {
            // The out value must be assigned on every path, so the early returns hand back null.
            navigatorToArgs = null;
            if (_modelList.Count <= 0)
            {
                return Guid.Empty;
            }
            var casemodel = GetCurrentCaseModel();
            var newAssay = CopyAssayToCase(assaylibraryName, caseName, libname, library);
            if (newAssay == null)
            {
                return Guid.Empty;
            }
            // Only a raw-CSV assay in RefSYS run mode has a fluid package built from its own data;
            // every other assay picks an existing package of the case.
            if ((UnityContainer.Resolve<IValvariaOptions>() as VALVARIAOptions).RunMode == VALVARIARunMode.RefSYS &&
                newAssay.IsFromRawCSV())
            {
                // remove setting fluid package when add assay in RefSYS
                newAssay.RefsysFluidPkg = null;
                // formatList gathers the pure components first and then one hypothetical component
                // per micro cut, and becomes the component list of the package created below.
                List<VALVARIAComponentFormat> formatList = new List<VALVARIAComponentFormat>();
                var componentList = UnityContainer.Resolve<IValvariaComponentList>();
                IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                // Skipped when the assay has no pure components, so the list may then hold only
                // hypothetical cuts.
                if (newAssay.PureRefsysCompProps != null && newAssay.PureRefsysCompProps.Count() > 0)
                {
                    foreach (string componentName in newAssay.PureRefsysCompProps.Keys)
                    {
                        //append pure components to formatList
                        IValvariaComponent c = componentList.FindComponent(componentName);
                        // Each pure component is looked up in the global component list by its key
                        // in PureRefsysCompProps; its boiling point is shifted by 273.15, so 100
                        // becomes 373.15.
                        double molcularWeight = c.GetPropertyByName("MolecularWeight").ValueSI;
                        double density = c.GetPropertyByName("StdLiquidDensity").ValueSI;
                        double boilingPoint = (c.BoilingPoint.ValueSI + 273.15);
                        AddPureComponentInDataFroCreatingFluidPackage(unitTable, formatList, c, molcularWeight, boilingPoint, density);
                    }
                }

                // The columns holding molecular weight and standard liquid density are found once,
                // by property name; First throws if the micro cuts carry no such property.
                var mwpro = newAssay.MicroCuts.Properties.PropertyInstancesForProperty("MolecularWeight").First();
                var mwcol = newAssay.MicroCuts.Properties.IndexOf(mwpro);
                var devpro = newAssay.MicroCuts.Properties.PropertyInstancesForProperty("StdLiquidDensity").First();
                var devcol = newAssay.MicroCuts.Properties.IndexOf(devpro);
                foreach (var cut in newAssay.MicroCuts.Cuts.Cuts)
                {
                    // Cuts whose name contains "Light ends" add no hypothetical component.
                    if (!cut.Name.Contains("Light ends"))
                    {
                        var row = newAssay.MicroCuts.Cuts.IndexOf(cut);
                        var lowTemp = (cut.LowerTemperature.ValueSI + 273.15);
                        var highTemp = (cut.UpperTemperature.ValueSI + 273.15);
                        var name = cut.Name;
                        // The cut's row and the two column indexes address the micro-cut table to
                        // read this cut's values.
                        var mw = newAssay.MicroCuts[row, mwcol].ValueSI;
                        var den = newAssay.MicroCuts[row, devcol].ValueSI;
                        // The hypothetical component's boiling point is the cut's upper bound: a
                        // cut from 150 to 200 gives lowTemp 423.15, highTemp 473.15 and tb 473.15.
                        var tb = cut.UpperTemperature.ValueSI + 273.15;
                        AddHypoComponentInDataFroCreatingFluidPackage(formatList, mw, tb, den, lowTemp, highTemp, name);
                    }
                }

                // Builds a package named after the assay from formatList and assigns it to the
                // assay's RefsysFluidPkg.
                UpdateAssayFluidPackage(UnityContainer, EventAggregator, newAssay, GetCurrentCase(), formatList);
            }
            else if (string.IsNullOrEmpty(fluidPackageName))
            {
                newAssay.RefsysFluidPkg = GetCurrentCase().FindFluidPackage(GetCurrentCase().DefaultRefsysFP);
            }
            else
            {
                newAssay.RefsysFluidPkg = GetCurrentCase().FindFluidPackage(fluidPackageName);
                // An unknown package name falls back to the case default, so RefsysFluidPkg stays
                // null only if the default is missing too.
                if (newAssay.RefsysFluidPkg == null)
                {
                    newAssay.RefsysFluidPkg = GetCurrentCase().FindFluidPackage(GetCurrentCase().DefaultRefsysFP);
                }
            }

            // Assays from the user library are tagged with the custom-library source text; all
            // others take the display text configured for their library name.
            if (String.Equals(libname, VALVARIABasicScreensResource.TextUserAssayLibrary))
            {
                newAssay.Description.FromSource = VALVARIABasicScreensResource.TextCustomLibrarySource;
            }
            else
            {
                newAssay.Description.FromSource = VALVARIALibraryConfiguration.GetUITextByLibraryName(libname);
            }

            // isHiddenInNavPane only ever sets IsRefSYSSimEnv to true; false leaves the copied
            // value as it is.
            if (isHiddenInNavPane)
            {
                newAssay.IsRefSYSSimEnv = true;
            }

            IValvariaViewModel assayModel = null;
            // The view model is resolved by registration name: back-blended assays and plain
            // assays use different models, and blends use a third.
            if (newAssay.AssayType == ValvariaAssayType.Assay)
            {
                if (newAssay.IsBackBlend)
                {
                    assayModel = UnityContainer.Resolve<IValvariaViewModel>("HysysBackBlendingAssayViewModel");
                }
                else
                {
                    assayModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");
                }
            }
            else if (newAssay.AssayType == ValvariaAssayType.Blend)
            {
                assayModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIABlendAssayViewModel");
            }

            assayModel.Name = newAssay.Name;
            assayModel.SetDataObject(newAssay);
            // Assay nodes live under the first child of the case model, the same node
            // AddCharacterizeNode searches. Parent is set and the add-node event is published so
            // the tree shows the new node.
            casemodel.Children[0].Children.Add(assayModel);
            assayModel.Parent = casemodel.Children[0];
            EventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
            {
                Updatenode = casemodel.Children[0],
                SubModels = new List<IValvariaViewModel>() { assayModel }
            });

            // The navigation path is derived from the assay and its view model, not from the plain
            // DataId that AddLibraryAssay uses.
            string path = VALVARIAUtility.GetAutoNavigatorToArgsPathOfAssayVM(newAssay, assayModel);

            navigatorToArgs = new VALVARIANavigatorToEventArgs { Path = new List<string> { path } };

            return newAssay.uuid;
        }

        /// <summary>
        /// Copies an assay by library name, resolving the library through the library manager, and
        /// adds its node as AddLibAssay does. Unlike AddLibAssay, it builds no RefSYS package and
        /// has no fallback: a named package is looked up as given, and with no name the copy's
        /// RefsysFluidPkg is left as it is. The assay is also marked IsEditInput, and
        /// navigatorToArgs points at the view model's DataId.
        /// </summary>
        public Guid AddLibraryAssay(string assaylibraryName, string caseName, string libname, out VALVARIANavigatorToEventArgs navigatorToArgs, bool isHiddenInNavPane = false, string fluidPackageName = "")
        {
            navigatorToArgs = null;
            if (_modelList.Count <= 0)
            {
                return Guid.Empty;
            }
            var casemodel = GetCurrentCaseModel();
            var newAssay = CopyLibraryAssayToCase(assaylibraryName, caseName, libname);

            if (newAssay == null)
            {
                return Guid.Empty;
            }
            if (!(string.IsNullOrEmpty(fluidPackageName)))
            {
                newAssay.RefsysFluidPkg = GetCurrentCase().FindFluidPackage(fluidPackageName);
            }
            if (String.Equals(libname, VALVARIABasicScreensResource.TextUserAssayLibrary))
            {
                newAssay.Description.FromSource = VALVARIABasicScreensResource.TextCustomLibrarySource;
            }
            else
            {
                newAssay.Description.FromSource = VALVARIALibraryConfiguration.GetUITextByLibraryName(libname);
            }
            newAssay.IsEditInput = true;

            if (isHiddenInNavPane)
            {
                newAssay.IsRefSYSSimEnv = true;
            }
            IValvariaViewModel assayModel = null;
            if (newAssay.AssayType == ValvariaAssayType.Assay)
            {
                if (newAssay.IsBackBlend)
                {
                    assayModel = UnityContainer.Resolve<IValvariaViewModel>("HysysBackBlendingAssayViewModel");
                }
                else
                {
                    assayModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");
                }
            }
            else if (newAssay.AssayType == ValvariaAssayType.Blend)
            {
                assayModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIABlendAssayViewModel");
            }

            assayModel.Name = newAssay.Name;
            assayModel.SetDataObject(newAssay);
            casemodel.Children[0].Children.Add(assayModel);
            assayModel.Parent = casemodel.Children[0];
            EventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
            {
                Updatenode = casemodel.Children[0],
                SubModels = new List<IValvariaViewModel>() { assayModel }
            });
            navigatorToArgs = new VALVARIANavigatorToEventArgs { Path = new List<string> { assayModel.DataId.ToString() } };

            return newAssay.uuid;
        }

        /// <summary>
        /// Resolves the library manager and maps libname to its engine library object; returns null
        /// when the manager resolves to null.
        /// </summary>
        private IValvariaAssayLibrary GetLibrary(string libname)
        {
            var library = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            if (library == null)
            {
                return null;
            }
            return VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(library, libname);
        }

        private IValvariaAssay CopyAssayToCase(string assaylibraryName, string caseName, string libname, IValvariaAssayLibrary selectLib)
        {
            // Delegates to the create-assay service, copying from selectLib into the current case
            // under caseName.
            return VALVARIACreateAssayService.CopyAssayToCase(selectLib, assaylibraryName, GetCurrentCase(), caseName);
        }

        /// <summary>
        /// Returns null when the library manager or the named library can't be found, which makes
        /// AddLibraryAssay return Guid.Empty.
        /// </summary>
        private IValvariaAssay CopyLibraryAssayToCase(string assaylibraryName, string caseName, string libname)
        {
            var library = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            if (library == null)
            {
                return null;
            }
            var selectLib = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(library, libname);
            if (selectLib == null)
            {
                return null;
            }
            return selectLib.CopyToCase(assaylibraryName, GetCurrentCase(), caseName);
        }

        /// <summary>
        /// Reports whether any assay in the list is non-null with a description whose status is
        /// neither OutOfMemory nor NotCharacterized; the assays are only read. An empty list, or
        /// one holding only such assays, gives false; a list with one Characterized assay gives
        /// true.
        /// </summary>
        public bool UpdateCharacterizedAssays(List<IValvariaAssay> assays)
        {
            bool characterized = false;
            foreach (var assay in assays)
            {
                if (assay != null && assay.Description != null
                    && assay.Description.Status != ValvariaAssayStatus.OutOfMemory
                    && assay.Description.Status != ValvariaAssayStatus.NotCharacterized)
                {
                    characterized = true;
                }
            }
            return characterized;
        }

        /// <summary>
        /// Adds a Characterization node under the current case model's assay node of that name.
        /// Returns without change when there are no models, when the case model or its first child
        /// has no children, or when no node matches.
        /// </summary>
        private void AddCharacterizeNode(string assayName)
        {
            if (_modelList.Count <= 0)
            {
                return;
            }
            if (GetCurrentCaseModel().Children.Count == 0 || GetCurrentCaseModel().Children.First().Children.Count == 0)
            {
                return;
            }
            IValvariaViewModel assayModel = null;
            foreach (IValvariaViewModel model in GetCurrentCaseModel().Children.First().Children)
            {
                // The name match is exact and case-sensitive, and the first match wins if names
                // repeat.
                if (model.Name.Equals(assayName))
                {
                    assayModel = model;
                    break;
                }
            }
            if (assayModel == null)
            {
                return;
            }

            // The new node is added to the assay node's children and announced with an add-node
            // event so the tree updates.
            var charModel = UnityContainer.Resolve<IValvariaViewModel>("ValvariaCharacterizationViewModel");
            charModel.Parent = assayModel;
            charModel.Name = VALVARIABasicScreensResource.TextCharacterization;
            assayModel.Children.Add(charModel);
            EventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
            {
                Updatenode = assayModel,
                SubModels = new List<IValvariaViewModel>() { charModel }
            });

        }

        /// <summary>
        /// Creates a "Blend" assay in the current case from all its Characterized assays, with
        /// equal volume portions and an empty basis name. The first loop counts those assays so
        /// each portion is 1/count: three assays give about 0.333 each. With none, nothing is
        /// created.
        /// </summary>
        public void BlendAssays()
        {
            var assays = new List<IValvariaAssay>();
            var portions = new List<double>();
            bool portionsAreVolume = true;
            string basisname = string.Empty;
            int assayCount = 0;
            foreach (var valvariaAssay in GetCurrentCase().Assays)
            {
                if (valvariaAssay.Description.Status == ValvariaAssayStatus.Characterized)
                {
                    assayCount++;
                }
            }

            if (assayCount == 0)
            {
                return;
            }
            double d = 1.0 / assayCount;
            foreach (var valvariaAssay in GetCurrentCase().Assays)
            {
                if (valvariaAssay.Description.Status == ValvariaAssayStatus.Characterized)
                {
                    assays.Add(valvariaAssay);
                    portions.Add(d);
                }
            }
            var calculateAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();

            // The blend calculation runs only when the service returns an assay to fill.
            var assay = VALVARIACreateAssayService.CreateAssay(GetCurrentCase(), "Blend");
            if (assay != null)
            {
                calculateAssay.Blend_Calculation(assays, portions, portionsAreVolume, basisname, assay);
            }
        }

        #endregion

        #region Add new case
        /// <summary>
        /// Adds a case beside those already open, without clearing CaseList or ModelList and
        /// without making it current. Returns its view model, or null when the engine makes no
        /// case.
        /// </summary>
        public IValvariaViewModel AddNewCase(string casename)
        {
            var afamcasemanager = UnityContainer.Resolve<IValvariaCaseManager>();
            // The run mode is passed to the case manager before NewCase is called.
            SetRunModeToEngine(afamcasemanager);
            var valvariaCase = afamcasemanager.NewCase();
            if (valvariaCase == null)
            {
                return null;
            }
            // A unit set name stored in the registry is used when present; otherwise the case
            // starts in SI units. The chosen set's name is then applied to the open case.
            string unitSetName = this.GetGlobalUnitSetFromRegistry();
            if (string.IsNullOrEmpty(unitSetName))
            {
                valvariaCase.CurrentUnits = (UnityContainer.Resolve<IValvariaUnitTable>()).SISet;
            }
            else
            {
                valvariaCase.CurrentUnits = this.GetGlobalUnitSet(unitSetName);
            }

            UpdateUnitSetInOpenCase(valvariaCase.CurrentUnits.Name);
            this.CaseList.Add(valvariaCase);

            IValvariaViewModel casemodel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
            casemodel.SetDataObject(valvariaCase);
            // An empty casename gives the default new-case name and file name; otherwise the file
            // name is the case name plus ".valvaria", so "Crude" gives "Crude.valvaria".
            if (string.IsNullOrEmpty(casename))
            {
                casemodel.Name = VALVARIABasicScreensResource.TextNewCase;
                FileName = VALVARIAShellResource.TextNewCaseFileName + ".valvaria";
            }
            else
            {
                casemodel.Name = casename;
                FileName = casename + ".valvaria";
            }
            ModelList.Add(casemodel);

            // After the tree refresh and UpdateChildren, the case's assays node, if present, is
            // selected by publishing a navigation event with its DataId.
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs { Type = "update" });
            casemodel.UpdateChildren();

            var assayNode = casemodel.Children.FirstOrDefault((a) => a.Type.Equals("VALVARIAAssaysViewModel"));
            if (null != assayNode)
            {
                VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
                args.Path.Add(assayNode.DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
            }

            return casemodel;
        }

        /// <summary>
        /// The three modes checked map to 1, 2 and 3 in the order tested, Stand_Alone first and
        /// RefSYS last; any other mode sends 0.
        /// </summary>
        private void SetRunModeToEngine(IValvariaCaseManager acm)
        {
            int runmode = 0;
            var option = UnityContainer.Resolve<IValvariaOptions>();
            if (option.RunMode == VALVARIARunMode.Stand_Alone)
            {
                runmode = 1;
            }
            else if (option.RunMode == VALVARIARunMode.Aspen_Plus)
            {
                runmode = 2;
            }
            else if (option.RunMode == VALVARIARunMode.RefSYS)
            {
                runmode = 3;
            }
            acm.SetVALVARIARunMode(runmode);
        }

        /// <summary>
        /// Replaces whatever was open: clears CaseList and ModelList, makes a new engine case the
        /// current one, and builds its tree with the library node and, when the add-in is present,
        /// the PIMS table node. Returns false, with both lists left empty, when the engine makes no
        /// case. Each step is bracketed by log entries.
        /// </summary>
        public bool CreateNewCase(string casename)
        {
            VALVARIALogHelper.AddLog("Start to new case by engine");
            this.CaseList.Clear();
            this.ModelList.Clear();
            var afamcasemanager = UnityContainer.Resolve<IValvariaCaseManager>();
            SetRunModeToEngine(afamcasemanager);
            var valvariaCase = afamcasemanager.NewCase();
            if (valvariaCase == null)
            {
                return false;
            }
            string unitSetName = this.GetGlobalUnitSetFromRegistry();
            if (string.IsNullOrEmpty(unitSetName))
            {
                valvariaCase.CurrentUnits = (UnityContainer.Resolve<IValvariaUnitTable>()).SISet;
            }
            else
            {
                valvariaCase.CurrentUnits = this.GetGlobalUnitSet(unitSetName);
            }

            UpdateUnitSetInOpenCase(valvariaCase.CurrentUnits.Name);
            this.CaseList.Add(valvariaCase);
            // The case is made current before its view model and the PIMS steps are set up, unlike
            // in AddNewCase.
            this.SetCurrentCase(valvariaCase);
            VALVARIALogHelper.AddLog("End to new case by engine");
            VALVARIALogHelper.AddLog("Start to Resolve Case View Model");
            IValvariaViewModel casemodel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
            casemodel.SetDataObject(valvariaCase);
            if (string.IsNullOrEmpty(casename))
            {
                casemodel.Name = VALVARIABasicScreensResource.TextNewCase;
                FileName = VALVARIAShellResource.TextNewCaseFileName + ".valvaria";
            }
            else
            {
                casemodel.Name = casename;
                FileName = casename + ".valvaria";
            }
            ModelList.Add(casemodel);
            VALVARIALogHelper.AddLog("End to Resolve Case View Model");

            VALVARIALogHelper.AddLog("Start to AddLibraryModel");
            // The library and PIMS nodes are added after the case model, and each is added only if
            // the tree lacks one.
            AddLibraryModel();
            VALVARIALogHelper.AddLog("End to AddLibraryModel");

            VALVARIALogHelper.AddLog("Start to InitializePimsData");
            // PIMS data is initialized before its table node is added.
            InitializePimsData();
            VALVARIALogHelper.AddLog("End to InitializePimsData");

            VALVARIALogHelper.AddLog("Start to AddPimsTableModel");
            AddPimsTableModel();

            VALVARIALogHelper.AddLog("End to AddPimsTableModel");
            // This refresh carries no Type, unlike the "update" sent by AddNewCase.
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs());
            casemodel.UpdateChildren();

            //select VALVARIA Assays Node  when create new case
            IValvariaViewModel curCaseChild = casemodel.Children.FirstOrDefault((a) => a.Type.Equals("VALVARIAAssaysViewModel"));
            if (null != curCaseChild)
            {
                VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
                args.Path.Add(curCaseChild.DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
            }

            VALVARIALogHelper.AddLog("End to CreateNewCase");

            return true;
        }

        /// <summary>
        /// PIMS is initialized only in Stand_Alone and the one other run mode listed; RefSYS and
        /// any other mode skip it, as does a PIMS entrance that resolves to null.
        /// </summary>
        private void InitializePimsData()
        {
            var option = UnityContainer.Resolve<IValvariaOptions>();
            if (option.RunMode == VALVARIARunMode.Stand_Alone ||
                   option.RunMode == VALVARIARunMode.Aspen_Plus)
            {
                IValvariaPimsEntrance pims = UnityContainer.Resolve<IValvariaPimsEntrance>("VALVARIAPimsEntrance");
                if (pims != null)
                {
                    pims.Intialize();
                }
            }
        }

        /// <summary>
        /// Adds the assay library node to the tree, once.
        /// </summary>
        private void AddLibraryModel()
        {
            // The check goes by the model's Type string, so a second call adds nothing.
            if (ModelList.Any(m => string.Equals(m.Type, "VALVARIALibraryViewModel")))
            {
                return;
            }
            ModelList.Add(UnityContainer.Resolve<IValvariaViewModel>("VALVARIALibraryViewModel"));
        }

        /// <summary>
        /// Adds the PIMS table node when the PIMS integrator add-in is present and the tree has
        /// none yet.
        /// </summary>
        private void AddPimsTableModel()
        {
            if (AAMPlugInManager.GetPlugInByName("VALVARIAPimsIntegrator") == null || GetPimsTableModel() != null)
            {
                return;
            }
            ModelList.Add(UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPimsTableViewModel"));
        }

        #endregion

        #region Fluid package
        /// <summary>
        /// A current case without its default fluid package gets one made of all pure components.
        /// Returns false when there is no case or the package could not be made.
        /// </summary>
        private bool CreateFluidPackageWhenNoDefaultFP()
        {
            IValvariaCase valvariaCase = GetCurrentCase();
            if (valvariaCase == null)
            {
                return false;
            }
            // An existing default package ends the method with true and nothing created.
            if (valvariaCase.FindFluidPackage(valvariaCase.DefaultRefsysFP) != null)
            {
                return true;
            }
            var componentList = UnityContainer.Resolve<IValvariaComponentList>();
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            List<VALVARIAComponentFormat> formatList = new List<VALVARIAComponentFormat>();
            foreach (string componentName in componentList.ComponentNames)
            {
                // Same values as for an assay's pure components: the boiling point in Kelvin.
                IValvariaComponent c = componentList.FindComponent(componentName);
                // Every name in the global component list becomes one pure-component entry of the
                // new package.
                AddPureComponentInDataFroCreatingFluidPackage(unitTable, formatList, c, c.GetPropertyByName("MolecularWeight").ValueSI,
                    c.BoilingPoint.ValueSI + 273.15, c.GetPropertyByName("StdLiquidDensity").ValueSI);
            }
            // An empty DefaultRefsysFP name makes the package "Default"; the method returns
            // whether CreateFluidPackage gave back a package.
            string name = string.IsNullOrEmpty(valvariaCase.DefaultRefsysFP) ? "Default" : valvariaCase.DefaultRefsysFP;
            return valvariaCase.CreateFluidPackage(name, formatList) != null;
        }

        /// <summary>
        /// Assays are added against the current case's default fluid package, which must exist and
        /// be valid.
        /// </summary>
        private bool CheckFluidPackageWhenAddAssays()
        {
            IValvariaCase valvariaCase = GetCurrentCase();
            if (valvariaCase == null)
            {
                return false;
            }
            IValvariaFluidPackage fluidPackage = valvariaCase.FindFluidPackage(valvariaCase.DefaultRefsysFP);
            // A package that exists but is not valid also fails the check.
            return fluidPackage != null && fluidPackage.IsValid;
        }

        /// <summary>
        /// Appends one pure, non-hypothetical entry; the caller supplies values already converted,
        /// with the boiling point in Kelvin.
        /// </summary>
        private void AddPureComponentInDataFroCreatingFluidPackage(IValvariaUnitTable unitTable, List<VALVARIAComponentFormat> formatList, IValvariaComponent component, double molecularWeight, double boilingPoint, double density)
        {
            formatList.Add(new VALVARIAComponentFormat
            {
                Name = component.Name,
                MolecularWeight = molecularWeight,
                BoilingPoint = boilingPoint,
                Density = density
            });
        }

        /// <summary>
        /// Appends one hypothetical entry for a cut, with its boiling point and its lower and upper
        /// temperature bounds in Kelvin, as AddLibAssay computes them.
        /// </summary>
        private void AddHypoComponentInDataFroCreatingFluidPackage(List<VALVARIAComponentFormat> formatList, double mw, double tb, double density, double lowTemp, double highTemp, string name)
        {
            formatList.Add(new VALVARIAComponentFormat
            {
                Name = name,
                IsHypo = true,
                MolecularWeight = mw,
                BoilingPoint = tb,
                Density = density,
                LowTemperature = lowTemp,
                HighTemperature = highTemp
            });
        }

        /// <summary>
        /// Gives the assay its own fluid package, named after the assay, made of the components
        /// of formatList.
        /// </summary>
        private void UpdateAssayFluidPackage(IUnityContainer container, IEventAggregator eventAggregator, IValvariaAssay assay, IValvariaCase valvariaCase, List<VALVARIAComponentFormat> formatList)
        {
            // Replaces whatever package the assay held; AddLibAssay has already set it to null
            // before building formatList.
            assay.RefsysFluidPkg = valvariaCase.CreateFluidPackage(assay.Name, formatList);
        }
        #endregion

        private bool IsKey
        {
            get { return _IsKey; }
            set
            {
                _IsKey = value;
            }
        }
    }
}

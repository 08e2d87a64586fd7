/*
 * Manages the document's tree of view models for cases and assays. It creates new assays or copies
 * existing ones, binds each to a view model and attaches it under the current case's first child
 * node. It then publishes tree-update, navigation and assay-change events through the event
 * aggregator so the tree, the selection and the calculations follow. New standard assays are first
 * filled from a serialized template file, which adds input cuts and properties, component cuts
 * with composition cells, and distillation cuts. Lookups walk the model list depth-first, matching
 * either a data id or a type string.
 */
using Microsoft.Practices.Composite.Events;
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.ExcelInterface;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure.DataType;


namespace BelneLia.TorroRex.ShellComponent
{
    public partial class VALVARIADocument : IValvariaDocument, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Rebinds the document to a case built for a PIMS model. If a view model already exists,
        /// the case replaces CaseList[0] and the first view model is renamed and rebound; otherwise
        /// a case view model is resolved and added. The title becomes the model name plus
        /// ".valvaria" (e.g. "Base" gives "Base.valvaria"), and a tree refresh event is published.
        /// </summary>
        public void RefreshCurrentCaseCreatedForPims(IValvariaCase afamcase, string pimsModelName)
        {
            if (ModelList.Count > 0)
            {
                // CaseList is only written in this branch; when no view model exists yet, the case
                // is bound only through the new view model.
                CaseList[0] = afamcase;
                ModelList.First<IValvariaViewModel>().Name = pimsModelName;
                ModelList.First<IValvariaViewModel>().SetDataObject(afamcase);
            }
            else
            {
                var model = UnityContainer.Resolve<IValvariaViewModel>("VALVARIACaseViewModel");
                model.Name = pimsModelName;
                model.SetDataObject(afamcase);
                ModelList.Add(model);
            }

            ApplicationTitle = pimsModelName + ".valvaria";
            EventAggregator.GetEvent<VALVARIARefreshTreeEvent>()
                .Publish(new VALVARIARefreshTreeEventArgs());
        }

        #region IValvariaDocument Members

        public ObservableCollection<IValvariaViewModel> ModelList
        {
            get { return _modelList; }
            // The setter is private, so outside code can change the collection's contents but not
            // swap it; swapping raises PropertyChanged.
            private set { _modelList = value; OnPropertyChanged("ModelList"); }
        }

        public IEnumerable<IValvariaViewModel> Models
        {
            // Returns the same collection as ModelList, typed so callers only enumerate it.
            get { return _modelList; }
        }

        /// <summary>
        /// Does nothing when there is no view model. An empty name falls back to the localized "new
        /// assay" text.
        /// </summary>
        public void AddEmptyAssay(string assayname, string assayType, VALVARIANewAssaysOptions option = null)
        {
            if (_modelList.Count <= 0) return;
            if (string.IsNullOrEmpty(assayname)) assayname = VALVARIABasicScreensResource.TextNewAssay;
            //Get case viewmodel
            var caseViewModel = GetCurrentCaseModel();
            IValvariaViewModel assayViewModel = null;
            var valvariaModel = GetCurrentCase();
            IValvariaAssay assay = null;
            // The type string is matched exactly. Any value other than the two names below goes to
            // the blend branch, which does not create an assay but looks one up by name.
            if (assayType.Equals("VALVARIAAssayViewModel"))
            {
                assayViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");
                // Tries the plain name first, then "name - 1", "name - 2", and so on. For example,
                // if "Crude" is refused, the next attempt is "Crude - 1". The loop ends only when
                // CreateAssay returns an assay.
                for (var i = 1; ; i++)
                {
                    if (i == 1)
                        assay = VALVARIACreateAssayService.CreateAssay(valvariaModel, assayname);
                    else if (i > 1)
                        assay = VALVARIACreateAssayService.CreateAssay(valvariaModel, assayname + " - " + (i - 1).ToString());

                    // The template import runs before the null check.
                    // InitializeAssayWithDefaultSetting returns without importing when the assay
                    // is null, so a refused attempt imports nothing.
                    InitializeAssayWithDefaultSetting(assay);

                    if (assay != null)
                    {
                        assayViewModel.Name = assay.Name;
                        break;
                    }
                }
            }
            else if (assayType.Equals("BackBlendingViewModel"))
            {
                // Back-blend assays use the same renaming loop, but they get no template import.
                assayViewModel = UnityContainer.Resolve<IValvariaViewModel>("HysysBackBlendingAssayViewModel");
                for (var i = 1; ; i++)
                {
                    if (i == 1)
                        assay = VALVARIACreateAssayService.CreateAssay(valvariaModel, assayname);
                    else if (i > 1)
                        assay = VALVARIACreateAssayService.CreateAssay(valvariaModel, assayname + " - " + (i - 1).ToString());

                    if (assay != null)
                    {
                        assayViewModel.Name = assay.Name;
                        break;
                    }
                }
                if (assay != null)
                {
                    // This flag later selects the back-blending source label.
                    assay.IsBackBlend = true;
                    assayViewModel.SetDataObject(assay);
                }
            }
            else
            {
                assayViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIABlendAssayViewModel");
                // In this branch the assay must already exist in the case. If FindAssay returns
                // null, the method returns below without adding anything to the tree.
                assay = valvariaModel.FindAssay(assayname);
                if (assay != null)
                {
                    assayViewModel.Name = assay.Name;
                }
            }
            if (assay == null) return;

            // Records where the assay came from; only back-blend assays get the back-blending
            // label.
            if (assay.IsBackBlend)
            {
                assay.Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_BackBlending;
            }
            else
            {
                assay.Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_UserSpecified;
            }

            if (option != null)
            {
                // The simulation-environment flag is set only when options are supplied; otherwise
                // it keeps whatever value it has.
                assay.IsRefSYSSimEnv = option.IsSimEnv;
            }

            assayViewModel.SetDataObject(assay);
            // Children[0] of the case view model is the assay summary node (see
            // GetAssaySummaryViewModel); every new assay goes under it.
            caseViewModel.Children[0].Children.Add(assayViewModel);
            assayViewModel.Parent = caseViewModel.Children[0];

            //view the new crude in tree.
            EventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
            {
                Updatenode = caseViewModel.Children[0],
                SubModels = new List<IValvariaViewModel> { assayViewModel }
            });

            //Navigate to the new assay in TreeView
            VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
            // The navigation path has a single element, the new view model's DataId as a string.
            args.Path.Add(assayViewModel.DataId.ToString());
            EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);

            var lisDataId = new List<Guid>();
            // By this point the assay is non-null, so the list holds exactly one id, which is
            // published as a Create change.
            var type = VALVARIAAssayChangedType.Create;
            if (assay != null)
            {
                lisDataId.Add(assay.uuid);
            }

            // Publish for calculation.
            if (lisDataId.Count > 0)
            {
                var afamcase = GetCurrentCase();
                // Guid.Empty stands in for the case id when no current case is found.
                VALVARIAAssayChangeEventArgs eventargs = new VALVARIAAssayChangeEventArgs(type, lisDataId, afamcase == null ? Guid.Empty : afamcase.uuid);
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(eventargs);
            }
        }

        /// <summary>
        /// Reads the assay template from SystemEnvironment.AssayTemplateFilePath and applies it to
        /// the assay. A missing file skips the import silently. A read or deserialization error is
        /// shown in a message box and the import is skipped. The sections are applied in order:
        /// input, pure component, distillation.
        /// </summary>
        private void InitializeAssayWithDefaultSetting(IValvariaAssay assay)
        {
            // Check if the template file exists.
            var fi = new FileInfo(SystemEnvironment.AssayTemplateFilePath);
            if (!fi.Exists) return;

            // Load Assay template from file.
            VALVARIASerializableTable st = null;
            try
            {
                var dcs = new DataContractSerializer(typeof(VALVARIASerializableTable));
                using (var fs = new FileStream(SystemEnvironment.AssayTemplateFilePath, FileMode.Open, FileAccess.Read))
                {
                    st = dcs.ReadObject(fs) as VALVARIASerializableTable;
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName);
            }

            // Set template to new assay.
            if (assay == null) return;
            // st stays null when deserialization failed or the file did not hold a
            // VALVARIASerializableTable, so nothing is applied.
            if (st != null)
            {
                ImportInputTemplate(assay, st);
                ImportPureComponentTemplate(UnityContainer, assay, st);
                ImportDistillationTemplate(assay, st);
            }
        }

        private static void ImportDistillationTemplate(IValvariaAssay assay, VALVARIASerializableTable st)
        {
            // Appends one distillation cut per template cut, copying the name and the lower and
            // upper temperatures in SI units. Nothing happens if the template has no distillation
            // cuts or the assay has no distillation table.
            if (st.DistillationCuts == null) return;

            var distillationTable = assay.DistillationData;
            if (distillationTable != null)
            {
                foreach (var cut in st.DistillationCuts)
                {
                    // Create cut
                    var dcut = distillationTable.Cuts.CreateCut();
                    dcut.Name = cut.Name;
                    dcut.LowerTemperature.ValueSI = cut.LT;
                    dcut.UpperTemperature.ValueSI = cut.UT;
                }
            }
        }

        /// <summary>
        /// Adds the template's component cuts to the component table. For each template component
        /// it then creates mass, volume and mole composition property instances, plus one empty
        /// cell per cut. Each cell uses the instance that matches that cut's basis.
        /// </summary>
        private static void ImportPureComponentTemplate(IUnityContainer container, IValvariaAssay assay, VALVARIASerializableTable st)
        {
            if (st.ComponentCuts == null || st.Components == null) return;

            var componentTable = assay.ComponentData;
            if (componentTable !=null)
            {
                // Get existing unit value
                IValvariaUnitValue unitValue = null;
                // Takes the unit of the first existing property instance, if there is one, so that
                // the new composition instances share it; otherwise they keep their default units.
                if (componentTable.Properties != null && 
                    componentTable.Properties.PropertyInstances != null &&
                    componentTable.Properties.PropertyInstances.Count() > 0 &&
                    componentTable.Properties.PropertyInstances.First().UnitValue != null)
                {
                    unitValue = componentTable.Properties.PropertyInstances.First().UnitValue;
                }

                // Create cut
                foreach (var cut in st.ComponentCuts)
                {
                    // Create cut
                    var ccut = componentTable.Cuts.CreateCut();
                    ccut.Name = cut.Name;
                    ccut.LowerTemperature.ValueSI = cut.LT;
                    ccut.UpperTemperature.ValueSI = cut.UT;
                }

                // Create component list
                var componentList = container.Resolve<IValvariaComponentList>();
                var mapping = new VALVARIAComponentMap(container);
                foreach (var comp in st.Components)
                {
                    // count includes every cut now in the table, not only the template's cuts. i
                    // then indexes the table cuts and st.ComponentCuts in parallel, so the i-th
                    // table cut takes its basis from the i-th template cut.
                    int count = componentTable.Cuts.Cuts.Count<IValvariaCutDescription>(x => true);
                    var compName = comp.ComponentName;
                    // A name that is not a known component name is treated as a display name and
                    // mapped. If the mapping gives an empty result, the component is skipped.
                    if (!componentList.ComponentNames.Contains(compName))
                    {
                        compName = mapping.GetValvariaComponentNameByDisplayName(compName);
                    }

                    if (!string.IsNullOrEmpty(compName))
                    {
                        var massCompositionInstance = componentTable.Properties.CreatePropertyInstance("MassComposition");
                        massCompositionInstance.Parameter.StringValue = compName;
                        if (unitValue != null)
                        {
                            massCompositionInstance.UnitValue = unitValue;
                        }

                        var volumeCompositionInstance = componentTable.Properties.CreatePropertyInstance("VolumeComposition");
                        volumeCompositionInstance.Parameter.StringValue = compName;
                        if (unitValue != null)
                        {
                            volumeCompositionInstance.UnitValue = unitValue;
                        }

                        var moleCompositionInstance = componentTable.Properties.CreatePropertyInstance("MoleComposition");
                        moleCompositionInstance.Parameter.StringValue = compName;
                        if (unitValue != null)
                        {
                            moleCompositionInstance.UnitValue = unitValue;
                        }

                        for (int i = 0; i < count; i++)
                        {
                            var cellDescription = componentTable.Cuts[i];
                            IValvariaPropertyInstance propInst = null;
                            // The basis is compared with localized text. The volume-basis text
                            // selects the volume instance and the mass-basis text the mass
                            // instance; any other value, including a mole basis, selects the mole
                            // instance.
                            if (st.ComponentCuts[i].Method.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                            {
                                propInst = volumeCompositionInstance;
                            }
                            else if (st.ComponentCuts[i].Method.Equals(VALVARIABasicScreensResource.TextMassBasis))
                            {
                                propInst = massCompositionInstance;
                            }
                            else
                            {
                                propInst = moleCompositionInstance;
                            }
                            // Each cell starts as an empty placeholder: FEMPTY value, Invalid
                            // value type and Initialized state, ready for user input.
                            var cellValue = componentTable.CreateAt(cellDescription, propInst);
                            // Set cell's value to empty
                            cellValue.ValueInCurrentUnits = VALVARIAPreDefineValue.FEMPTY;
                            // Set cell's value type to invalid
                            cellValue.VType = ValvariaValueType.Invalid;
                            // Set cell's state to Initialized
                            cellValue.State = ValvariaValueState.Initialized;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the raw data table named "Input", which is reused if present and created
        /// otherwise. It appends the template's cuts, then adds a property instance for each
        /// template property.
        /// </summary>
        private static void ImportInputTemplate(IValvariaAssay assay, VALVARIASerializableTable st)
        {
            if (st.Cuts == null || st.PropertyInstances == null) return;

            IValvariaPropertiesForCutsTable rawDataTable = null;
            if (!assay.namedRawDataCuts.ContainsKey("Input"))
            {
                rawDataTable = assay.CreateRawDataTable("Input");
            }
            else
            {
                rawDataTable = assay.namedRawDataCuts["Input"];
            }

            // Import Cuts
            foreach (var cut in st.Cuts)
            {
                var rawCut = rawDataTable.Cuts.CreateCut();
                rawCut.Name = cut.Name;
                rawCut.LowerTemperature.ValueSI = cut.LT;
                rawCut.UpperTemperature.ValueSI = cut.UT;
            }

            // Import properties.
            foreach (var para in st.PropertyInstances)
            {
                var pi = rawDataTable.Properties.CreatePropertyInstance(para.PropertyName);
                // A unit is looked up in the instance's dimension only when both a unit name and a
                // dimension name are present; otherwise the default unit stays.
                if (!string.IsNullOrEmpty(para.UnitValue) && !string.IsNullOrEmpty(para.DimensionName))
                {
                    pi.UnitValue = pi.UnitDimension.FindValue(para.UnitValue);
                }

                if (para.ParameterValue != null)
                {
                    // A numeric parameter with a unit name is converted from that unit. Without a
                    // unit it is taken as already in SI. A non-numeric parameter is stored as its
                    // string form.
                    if (!string.IsNullOrEmpty(para.ParameterUnitValue))
                    {
                        var unit = pi.Property.ParameterUnits.FindValue(para.ParameterUnitValue);
                        pi.ParameterUnitValue = unit;
                        pi.Parameter.SetValueInUnits((double)para.ParameterValue, unit);
                    }
                    else
                    {
                        pi.Parameter.ValueSI = (double)para.ParameterValue;
                    }
                }
                else if (para.ParameterObjectValue != null)
                {
                    pi.Parameter.StringValue = para.ParameterObjectValue.ToString();
                }
            }
        }

        /// <summary>
        /// Returns a name not yet used by any assay in the current case, or the name unchanged when
        /// there is no case.
        /// </summary>
        private string GetCorrectAssayName(string origName)
        {
            string name = origName;
            var valvariaModel = GetCurrentCase();
            if (valvariaModel == null) return name;

            int count = 1;
            string baseName = origName;
            // Strips a trailing " - n" suffix where n is an integer. For "Crude - 3", Substring
            // from the index of " - " plus 2 gives " 3", which trims to "3" and parses, so the
            // base name becomes "Crude". For "A - B" the suffix does not parse, and the base name
            // stays "A - B".
            if (origName.Contains(" - "))
            {
                var r = origName.Substring(origName.IndexOf(" - ") + 2).Trim();
                int i = 0;
                if (int.TryParse(r, out i))
                {
                    baseName = origName.Substring(0, origName.IndexOf(" - ")).Trim();
                }
            }
            // The original name is returned unchanged if it is free. Otherwise numbering restarts
            // at 1: if "Crude - 3" is taken and "Crude - 1" is free, the result is "Crude - 1".
            while (valvariaModel.FindAssay(name) != null)
            {
                name = baseName + " - " + count.ToString();
                count++;
            }
            return name;
        }

        /// <summary>
        /// Copies an assay into the current case and returns the new view model's DataId, or
        /// Guid.Empty when there is no view model or the copy fails. An empty name becomes the
        /// localized "copy of" prefix plus the source name, unless the source name already starts
        /// with that prefix. The name is then made unique.
        /// </summary>
        public System.Guid CopyAssay(IValvariaAssay sourceAssay, string newAssayName, VALVARIANewAssaysOptions option = null)
        {
            if (_modelList.Count <= 0) return System.Guid.Empty;
            if (string.IsNullOrEmpty(newAssayName))
            {
                newAssayName = sourceAssay.Name;
                if (!newAssayName.StartsWith(VALVARIABasicScreensResource.TextCopyOf))
                {
                    newAssayName = VALVARIABasicScreensResource.TextCopyOf + " " + newAssayName;
                }
            }
            newAssayName = GetCorrectAssayName(newAssayName);

            //Copy Assay and attach to Case.
            //Get case viewmodel
            var caseViewModel = GetCurrentCaseModel();
            IValvariaViewModel assayViewModel = null;
            // The view model kind is chosen by the back-blend flag first, then by the assay type.
            if (sourceAssay.IsBackBlend)
            {
                assayViewModel = UnityContainer.Resolve<IValvariaViewModel>("HysysBackBlendingAssayViewModel");
            }
            else if (sourceAssay.AssayType == ValvariaAssayType.CPAssay)
            {
                assayViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayViewModel");
            }
            else if (sourceAssay.AssayType == ValvariaAssayType.Blend)
            {
                assayViewModel = UnityContainer.Resolve<IValvariaViewModel>("VALVARIABlendAssayViewModel");
            }
            var valvariaModel = GetCurrentCase();
            var assay = valvariaModel.CopyAssay(sourceAssay, newAssayName, -1) as IValvariaAssay;
            if (assay == null) return System.Guid.Empty;

            // A copy of a PIMS-table assay is relabelled as user-specified. The comparison ignores
            // case using the current culture.
            if (string.Equals(assay.Description.FromSource, VALVARIABasicScreensResource.Text_AssaySource_PIMSTable, StringComparison.CurrentCultureIgnoreCase))
            {
                assay.Description.FromSource = VALVARIABasicScreensResource.Text_AssaySource_UserSpecified;
            }
            assay.Description.ProfileName = sourceAssay.Description.ProfileName;
            if (sourceAssay.RefsysFluidPkg != null)
            {
                assay.RefsysFluidPkg = sourceAssay.RefsysFluidPkg;
            }

            // Without options, or outside the simulation environment, the copy is attached to the
            // tree and selected, just as in AddEmptyAssay.
            if (option == null || !option.IsSimEnv)
            {
                //add into valvaria case
                assayViewModel.Name = assay.Name;
                assayViewModel.SetDataObject(assay);
                caseViewModel.Children[0].Children.Add(assayViewModel);
                assayViewModel.Parent = caseViewModel.Children[0];

                //view the new assay in tree.
                EventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs
                {
                    Updatenode = caseViewModel.Children[0],
                    SubModels = new List<IValvariaViewModel> { assayViewModel }
                });

                //Navigate to the new assay in TreeView
                VALVARIANavigatorToEventArgs args = new VALVARIANavigatorToEventArgs();
                args.Path.Add(assayViewModel.DataId.ToString());
                EventAggregator.GetEvent<VALVARIANavigatorToEvent>().Publish(args);
            }
            else
            {
                assayViewModel.SetDataObject(assay);
                // Writes the final unique name back into the options so the caller can read it.
                option.AssayName = newAssayName;
                assay.IsRefSYSSimEnv = option.IsSimEnv;

                if (!string.IsNullOrEmpty(option.AssociatedFluidPackageName))
                {
                    // When a fluid package name is given, the package found by that name replaces
                    // the one copied from the source.
                    assay.RefsysFluidPkg = valvariaModel.FindFluidPackage(option.AssociatedFluidPackageName);
                }
            }

            // The source view model is searched for only among the summary node's direct children.
            // When found, its view state is copied onto the new view model through the
            // "CopyViewModel" command.
            IValvariaViewModel srcasysviewmodel = GetAssayViewModelByUUID(sourceAssay.uuid);
            if (srcasysviewmodel != null)
            {
                assayViewModel.RunCommand("CopyViewModel", srcasysviewmodel);
            }

            var type = VALVARIAAssayChangedType.Create;
            var lisDataId = new List<Guid>();

            lisDataId.Add(assay.uuid);

            // Publish for calculation.
            var afamcase = GetCurrentCase();

            // The options also pass the simulation-environment flag and the owner stream handler
            // to listeners of the change event.
            VALVARIAAssayChangeEventArgs eventargs = new VALVARIAAssayChangeEventArgs(type, lisDataId, afamcase == null ? Guid.Empty : afamcase.uuid);
            if (option != null)
            {
                eventargs.IsSimEnv = option.IsSimEnv;
                eventargs.AssayOwnerStreamHandler = option.AssayOwnerStreamHandler;
            }
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(eventargs);

            return assayViewModel.DataId;
        }


        /// <summary>
        /// Depth-first, pre-order search over the models and their children; the first node whose
        /// DataId matches wins. Returns null when there are no models or no current case view
        /// model.
        /// </summary>
        public IValvariaViewModel GetViewModelByUUID(Guid uuid)
        {
            if (_modelList.Count <= 0) return null;
            var caseViewModel = GetCurrentCaseModel();
            if (caseViewModel == null) return null;

            foreach (var vm in _modelList)
            {
                if (vm.DataId.Equals(uuid))
                {
                    return vm;
                }
                else
                {
                    var m = FindSubVmByUUID(vm, uuid);
                    if (m != null) return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Recursively searches the descendants of model, checking each child before its own
        /// subtree; it does not check model itself.
        /// </summary>
        public IValvariaViewModel FindSubVmByUUID(IValvariaViewModel model, Guid uuid)
        {
            foreach (var vm in model.Children)
            {
                if (vm.DataId.Equals(uuid))
                {
                    return vm;
                }
                else
                {
                    var m = FindSubVmByUUID(vm, uuid);
                    if (m != null) return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Same depth-first search, matching the Type string exactly. Nested nodes are checked by
        /// FindSubVmByType, which skips nodes whose Type is null.
        /// </summary>
        public IValvariaViewModel GetViewModelByType(string vmtype)
        {
            if (_modelList.Count <= 0) return null;

            foreach (var vm in _modelList)
            {
                if (vm.Type.Equals(vmtype))
                {
                    return vm;
                }
                else
                {
                    var m = FindSubVmByType(vm, vmtype);
                    if (m != null) return m;
                }
            }
            return null;
        }

        private IValvariaViewModel FindSubVmByType(IValvariaViewModel model, string vmtype)
        {
            foreach (var vm in model.Children)
            {
                if (vm.Type != null && vm.Type.Equals(vmtype))
                {
                    return vm;
                }
                else
                {
                    var m = FindSubVmByType(vm, vmtype);
                    if (m != null) return m;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the direct children of the assay summary node. It matches the uuid of the
        /// bound assay data object, not the view model's DataId.
        /// </summary>
        public IValvariaViewModel GetAssayViewModelByUUID(Guid assayID)
        {
            var summaryVM = GetAssaySummaryViewModel();
            if (summaryVM == null) return null;
            foreach (var vm in summaryVM.Children)
            {
                if (vm.GetDataObject() != null)
                {
                    var a = vm.GetDataObject() as IValvariaAssay;
                    if (a != null)
                    {
                        if (a.uuid.Equals(assayID))
                        {
                            return vm;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The summary node is the first child of the current case view model; returns null when
        /// there are no models or no case view model.
        /// </summary>
        private IValvariaViewModel GetAssaySummaryViewModel()
        {
            if (_modelList.Count <= 0) return null;
            // Get Case Node.
            var caseViewModel = GetCurrentCaseModel();
            if (caseViewModel == null) return null;
            // Find Assay node and return.
            return caseViewModel.Children[0];
        }


        #endregion

    }


}

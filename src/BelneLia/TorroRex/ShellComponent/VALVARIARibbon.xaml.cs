namespace BelneLia.TorroRex.ShellComponent
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media.Imaging;
	using System.Globalization;
	using System.Windows.Data;

	using BelneLia.Visualisation.CommonShell.RibbonTools;
	using BelneLia.TorroRex.UI.Infrastructure;
	using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.Infrastructure;
    using Infragistics.Windows.Ribbon.Events;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Windows.Threading;
    using BelneLia.TorroRex.Utility;

    #region VALVARIARibbon
    /// <summary>
    /// Class VALVARIARibbon
    /// </summary>
    public partial class VALVARIARibbon : Infragistics.Windows.Ribbon.XamRibbon 
    {
        /// <summary>
        /// Ensures that ActiveScreenViewModel is static and establishes default for registering it [readtwice]
        /// </summary>
        public static readonly System.Windows.DependencyProperty ActiveScreenViewModelProperty =
            System.Windows.DependencyProperty.Register("ActiveScreenViewModel", typeof(IValvariaViewModel), typeof(VALVARIARibbon),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Ensures that Document is static and establishes default for registering it [readtwice]
        /// </summary>
        public static readonly System.Windows.DependencyProperty DocumentProperty =
            System.Windows.DependencyProperty.Register("Document", typeof(IValvariaDocument), typeof(VALVARIARibbon),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Ensures that Trigger is static and establishes default for registering it [readtwice]
        /// </summary>
        public static readonly System.Windows.DependencyProperty TriggerPlotToRefreshProperty =
            System.Windows.DependencyProperty.Register(
                "TriggerPlotToRefresh", typeof(bool), typeof(VALVARIARibbon), new UIPropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIARibbon" /> class.
        /// </summary>
        public VALVARIARibbon()
        {
            this.InitializeComponent();

            // Attaching to the implicit style for all XamRibbon
            this.SetResourceReference(FrameworkElement.StyleProperty, typeof(Infragistics.Windows.Ribbon.XamRibbon));

            // Query the active screen viewmodel for new commands (also ensure has access to the commands for the view)
            BindingOperations.SetBinding(this, VALVARIARibbon.ActiveScreenViewModelProperty, new Binding { Path = new PropertyPath("ActiveScreen.ViewModel") });

            base.RibbonTabItemSelected += this.VALVARIARibbon_RibbonTabItemSelected;

            // zoom tools
            Tabs.CollectionChanged += Tabs_CollectionChanged;

            VALVARIATabHome.IsVisibleChanged += VALVARIATabHome_IsVisibleChanged;
        }

        /// <summary>
        /// Tab Home is always selected.
        /// </summary>
        /// <param name="sender">all parameters are required by an event handler to define signature</param>
        /// <param name="e">all parameters are required by an event handler to define signature</param>
        private void VALVARIATabHome_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every visibility change, so each time the home tab becomes visible again it
            // is selected.
            if (this.VALVARIATabHome.IsVisible)
                this.VALVARIATabHome.IsSelected = true;
        }

        /// <summary>
        /// Updates all command status.
        /// </summary>
        public void UpdateAllCommandStatus()
        {
            foreach (Infragistics.Windows.Ribbon.RibbonTabItem eachTab in this.Tabs)
            {
                foreach (Infragistics.Windows.Ribbon.RibbonGroup eachGroup in eachTab.RibbonGroups)
                {
                    foreach (var eachItem in eachGroup.Items)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Selects the contextual ribbon tab.
        /// </summary>
        private void SelectContextualRibbonTab()
        {
            foreach (var eachCtg in this.ContextualTabGroups)
            {
                foreach (var eachTab in eachCtg.Tabs)
                {
                    eachTab.IsSelected = true;

                    // Returns after the first tab of the first contextual group; the other tabs
                    // are never selected.
                    return;
                }
            }
        }

        /// <summary>
        /// function tab collection changed, 
        /// 2D screen will have extra zoom function
        /// </summary>
        /// <param name="sender">all parameters are required by an event handler to define signature</param>
        /// <param name="e">all parameters are required by an event handler to define signature</param>
        private void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions get the zoom group; removals, moves and resets are ignored.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }

            foreach (var eachitem in e.NewItems)
            {
                // Only the tab whose Name matches the view tab resource name gets the zoom group.
                // Each Add of such a tab adds one more zoom group.
                if (eachitem is Infragistics.Windows.Controls.TabItemEx zoomitem
                        && zoomitem.Name.Equals(VALVARIAShellResource.Shell_TabView))
                {
                    // If the tab's Content is not a RibbonGroupCollection, rbgps is null and the
                    // Add below throws.
                    var rbgps = zoomitem.Content as Infragistics.Windows.Ribbon.RibbonGroupCollection;
                    

                    Infragistics.Windows.Ribbon.RibbonGroup rbgp = new Infragistics.Windows.Ribbon.RibbonGroup();

                    rbgp.Caption = VALVARIAShellResource.Shell_GroupZoom;

                    rbgp.Id = "VALVARIAGroupZoom";

                    rbgp.Items.Add(new ZoomInTool());
                    rbgp.Items.Add(new ZoomOutTool());
                    rbgp.Items.Add(new ZoomToFitTool());
                    rbgp.Items.Add(new Zoom100PctTool());
                    rbgp.Items.Add(new ZoomDialogTool());

                    rbgps.Add(rbgp);

                    // The added tab is read as a RibbonTabItem; if it is only a TabItemEx, IndexOf
                    // gets null and returns -1, and the queued move would then be given -1 and -2.
                    int oldindex = this.Tabs.IndexOf(eachitem as Infragistics.Windows.Ribbon.RibbonTabItem);

                    // The group is added before the move is queued, but the move and hiding wait
                    // for the dispatcher so the Tabs collection is not changed from inside its own
                    // CollectionChanged notification. The index is taken now, so if the tabs
                    // change before the callback runs, the move uses a stale position.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                // Moves the view tab one place to the left. An index of 0 gives a
                                // target of -1, so this expects the view tab to arrive after at
                                // least one other tab.
                                this.Tabs.Move(oldindex, oldindex - 1);

                                // Hidden keeps the tab's layout slot while not showing it.
                                // DisplayGroupTab later makes it visible again through
                                // SetViewTabItemVisibility.
                                zoomitem.Visibility = Visibility.Hidden;
                            }), DispatcherPriority.Normal);
                }
            }
        }

        private void VALVARIARibbon_RibbonTabItemSelected(object sender, Infragistics.Windows.Ribbon.Events.RibbonTabItemSelectedEventArgs e)
        {
        }

        /// <summary>
        /// Gets the view tab item in ribbon.
        /// </summary>
        /// <returns>Tab Item control</returns>
        private Infragistics.Windows.Ribbon.RibbonTabItem GetViewTabItem()
        {
            foreach (Infragistics.Windows.Ribbon.RibbonTabItem eachtabitem in this.Tabs)
            {
                // Matched by Name, the same key Tabs_CollectionChanged uses. Returns null when no
                // such tab exists.
                if (eachtabitem.Name.Equals(VALVARIAShellResource.Shell_TabView))
                    return eachtabitem;
            }

            return null;
        }

        /// <summary>
        /// Sets the view tab item visibility.
        /// </summary>
        /// <param name="visibility">The visibility.</param>
        private void SetViewTabItemVisibility(System.Windows.Visibility visibility)
        {
            Infragistics.Windows.Ribbon.RibbonTabItem viewtabitem = GetViewTabItem();

            if (null != viewtabitem)
            {
                viewtabitem.Visibility = visibility;
            }
        }

        /// <summary>
        /// Hide founction tab
        /// </summary>
        public void HideFounctionTab()
        {
            // Collapsed, unlike Hidden, frees the tab's layout slot.
            this.SetViewTabItemVisibility(Visibility.Collapsed);
        }

        /// <summary>
        /// Hide case tab
        /// </summary>
        public void HideCaseTab()
        {
            // Acts on the same view tab as HideFounctionTab.
            this.SetViewTabItemVisibility(Visibility.Collapsed);
        }

        #region Unit Sets Selection

        /// <summary>
        /// Handles the SelectedItemChanged event of the comboUnitSets control.
        /// </summary>
        /// <param name="sender">all parameters are required by an event handler to define signature</param>
        /// <param name="e">all parameters are required by an event handler to define signature</param>
        private void comboUnitSets_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                var comboEditor = e.Source as Infragistics.Windows.Ribbon.ComboEditorTool;

                if (null == comboEditor)
                {
                    return;
                }

                // Acts only while the drop-down is open, so a change that comes in through the
                // two-way SelectedUnitSetCase binding does not call UnitSetChanged again.
                if (true == comboEditor.IsDropDownOpen)
                {
                    var selectedUnitSets = comboEditor.SelectedItem.ToString();

                    // Both values are compared as text; a null value reads as an empty string.
                    if (Convert.ToString(e.NewValue) != Convert.ToString(e.OldValue))
                    {
                        ((VALVARIADocument)this.Document).UnitSetChanged(selectedUnitSets, comboEditor.Name, Convert.ToString(e.OldValue), Convert.ToString(e.NewValue));
                    }
                }
            }

            catch (Exception excp)
            {
                // Any failure, including a Document that is not a VALVARIADocument, is shown as
                // the stack trace instead of being thrown to the caller.
                MessageBox.Show(excp.StackTrace, VALVARIAShellResource.Shell_ProductName);
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets an IValvariaViewModel that has properties for the ribbonViewModel
        /// </summary>
        public IValvariaViewModel ActiveScreenViewModel
        {
            get
            {
                return (IValvariaViewModel)GetValue(VALVARIARibbon.ActiveScreenViewModelProperty);
            }

            set
            {
                SetValue(VALVARIARibbon.ActiveScreenViewModelProperty, value);
            }
        }

        /// <summary>
        /// Displays the group tab.
        /// </summary>
        /// <param name="runmode">The runmode.</param>
        public void DisplayGroupTab(VALVARIARunMode runmode)
        {
            // Shows the view tab again after the Hidden or Collapsed state set elsewhere.
            this.SetViewTabItemVisibility(Visibility.Visible);

            this.VALVARIATabHome.IsSelected = true;

            // Only Developer mode can add tables.
            if (runmode.Equals(VALVARIARunMode.Developer))
            {
                this.VALVARIAButtonAddTable.IsEnabled = true;
            }
            else
            {
                this.VALVARIAButtonAddTable.IsEnabled = false;
            }
        }

        public IValvariaDocument Document
        {
            get
            {
                return (IValvariaDocument)this.GetValue(DocumentProperty);
            }

            set
            {
                this.SetValue(DocumentProperty, value);
            }
        }

        /// <summary>
        /// Sets the ribbon header.
        /// </summary>
        /// <param name="itemname">The itemname.</param>
        /// <param name="itemvalue">The itemvalue.</param>
        public void SetCustomItem(string itemname, object itemvalue)
        {
            if (string.Equals("HomeRibbonTabHeader", itemname))
            {
                // A null itemvalue throws. Other item names are ignored.
                this.VALVARIATabHome.Header = itemvalue.ToString();
            }
        }



        /// <summary>
        /// Inits the unit sets binding.
        /// </summary>
        public void InitUnitSetsBinding()
        {
            // Both bindings have no source, so they resolve against the combo's DataContext. Value
            // is two-way so the chosen unit set is written back to SelectedUnitSetCase.
            BindingOperations.SetBinding(this.comboUnitSetsCase, Infragistics.Windows.Editors.XamComboEditor.ItemsSourceProperty, new Binding { Path = new PropertyPath("UnitSets") });

            BindingOperations.SetBinding(this.comboUnitSetsCase, Infragistics.Windows.Editors.XamComboEditor.ValueProperty, new Binding { Path = new PropertyPath("SelectedUnitSetCase"), Mode = BindingMode.TwoWay });
        }

        public bool TriggerPlotToRefresh
        {
            get
            {
                return (bool)GetValue(TriggerPlotToRefreshProperty);
            }

            set
            {
                SetValue(TriggerPlotToRefreshProperty, value);
            }
        }

        public void GalleryTool_ItemClicked(object sender, GalleryItemEventArgs e)
        {
            if (null == this.ActiveScreenViewModel) return;
            string activectrltype = this.ActiveScreenViewModel.Type;
            List<object> plotdataattached = new List<object>();
            // Attached data is only collected from view models that implement IValvariaPlotData;
            // otherwise an empty list is passed.
            if (this.ActiveScreenViewModel is IValvariaPlotData attacheddata) plotdataattached.AddRange(attacheddata.GetPlotAttachedData());
            // Only the assay watcher screen draws plots itself. Every other screen type sends the
            // request to the document's plot manager. The gallery item's Tag is the plot key in
            // both cases.
            if (activectrltype == "VALVARIAAssayWatcherViewModel")
            {
                // If the watcher view model does not implement IValvariaPlotCaller, the next line
                // throws.
                IValvariaPlotCaller plotcalljs = this.ActiveScreenViewModel as IValvariaPlotCaller;
                plotcalljs.GeneratePlotControl(e.Item.Tag.ToString(), plotdataattached);
            }
            else
            {
                ((VALVARIADocument)this.Document).GetPlotManager().CreateOrActivePlotScreen(e.Item.Tag.ToString(), plotdataattached);
            }
        }

        public void ResetGroup(VALVARIARunMode runmode)
        {
            // Groups are cleared and added again in a fixed order: clipboard, assay, plot,
            // molecular. VALVARIAGroupConfiguration is never added back here.
            this.VALVARIATabHome.RibbonGroups.Clear();

            // Basic users get no clipboard group, and the Blend button is hidden for them.
            if (runmode != VALVARIARunMode.BasicUser)
            {
                this.VALVARIATabHome.RibbonGroups.Add(this.ClipboardGroup);
            }

            if (runmode.Equals(VALVARIARunMode.BasicUser))
            {
                this.VALVARIABlend.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.VALVARIABlend.Visibility = System.Windows.Visibility.Visible;
            }

            this.VALVARIATabHome.RibbonGroups.Add(this.AssayGroup);
            
            this.VALVARIATabHome.RibbonGroups.Add(this.PlotGroupControl);

            this.VALVARIATabHome.RibbonGroups.Add(this.MolecularMethods);
        }
    }
    #endregion VALVARIARibbon

    #region VALVARIARibbonCommands
    /// <summary>
    /// A command that is always disabled and never raises CanExecuteChanged, so a button bound to
    /// it stays disabled.
    /// </summary>
    public class DisableCommandFallback : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return false;
        }

        public event EventHandler CanExecuteChanged
        {
            add { } // dummy
            remove { } // dummy
        }

        public void Execute(object parameter)
        {
            // Intentionally left blank!
        }
    }
    #endregion VALVARIARibbonCommands

    #region Suppress Tools Image Converter
    public class SuppressToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true picks the suppress icon; false, null and non-bool values all give
            // the Excel table icon.
            if (value is bool? && (bool)value == true)
            {
                return new BitmapImage(new Uri("pack://application:,,,/VALVARIA.Localization;component/Resources/Icons/SuppressTable-16.png", UriKind.Absolute));
            }
            else
            {
                return new BitmapImage(new Uri("pack://application:,,,/VALVARIA.Localization;component/Resources/Icons/ExcelTable-16.png", UriKind.Absolute));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display only; nothing is converted back.
            return DependencyProperty.UnsetValue;
        }
    }
    #endregion Suppress Tools Image Converter

    #region Characterize Tool Text Converter
    public class CharacterizeToTextConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var vm = value[0] as IValvariaViewModel;
            string rett = string.Empty;
            if(vm != null)
            {
                // The converter parameter is the key; a null parameter throws here. An empty
                // string is shown when no view model is bound.
                rett = vm.GetCommandString(parameter.ToString());
            }
            return rett;
        }
        private IValvariaAssay GetAssay(IValvariaViewModel vm)
        {
            if (vm != null)
            {
                if (vm.GetDataObject() is IValvariaAssay)
                {
                    return vm.GetDataObject() as IValvariaAssay;
                }
                else if (vm.Parent != null)
                {
                    return GetAssay(vm.Parent);
                }
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion Characterize Tool Text Converter

    #region Default Characterize Tools Text tips converter
    public class DefaultCharacterizeTextTip : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var actualvalue = value[1] as bool?;
            // A true or missing second value gives the default characterize tip; only an explicit
            // false uses the first value's text.
            if ((actualvalue == true) || (actualvalue == null))
            {
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
            }

            return value[0].ToString();
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion Default Characterize Tools Text tips converter

    #region CharacterizeCommandConverter
    public class CharacterizeCommandConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            var availablevalue = value[2] as bool?;
            // The third value picks the command: true gives the second command, anything else
            // gives the first.
            if (availablevalue == true)
            {
                return value[1];
            }

            return value[0];
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
    #endregion CharacterizeCommandConverter
}

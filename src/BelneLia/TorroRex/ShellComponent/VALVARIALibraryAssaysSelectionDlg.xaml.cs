using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using Unity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BelneLia.TorroRex.ShellComponent
{
    /// <summary>
    /// VALVARIALibraryAssaysSelectionDlg.xaml
    /// </summary>
    public partial class VALVARIALibraryAssaysSelectionDlg : Window
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIALibraryAssaysSelectionDlg), new UIPropertyMetadata((IValvariaViewModel)null, OnViewModelChanged));

        private bool _isInitialized;

        public VALVARIALibraryAssaysSelectionDlg(VALVARIALibraryAssaysSelectionVM vm)
        {
            this.InitializeComponent();
            this.Loaded += this.VALVARIALibraryAssaysSelectionDlg_Loaded;
            this.SearchControl.AssaySelectionChangedChanged += this.SearchControl_AssaySelectionChangedChanged;

        }
        /// <summary>
        /// Pressing OK or Cancel sets DialogResult, which closes a modal dialog with that result.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        private void SearchControl_AssaySelectionChangedChanged(object sender, SelectionChangedEventArgs e)
        { 
            GridControls.GridControl gridControl = sender as GridControls.GridControl;
            // A sender that is not a GridControl leaves OK enabled; otherwise OK needs at least
            // one selected row, cell or column.
            bool enable = gridControl == null ||
                          gridControl.SelectedRows.Count() >= 1 ||
                          gridControl.SelectedCells.Count() >= 1 ||
                          gridControl.SelectedColumns.Count() >=1;
            this.btnOK.IsEnabled = enable ? true : false;
        }  
        /// <summary>
        /// Inits the search control.
        /// </summary>
        public void InitializeSearchControl(DataGridSelectionMode mode)
        {
            // Unity fills Container through the Dependency attribute only when the dialog itself
            // is built up or resolved; without it the search control receives no injection here.
            if (this.Container != null)
            {
                this.Container.BuildUp(this.SearchControl);
            }

            // The library is initialized before the selection mode is applied, and both run on
            // every call.
            this.SearchControl.InitializeLibrary();
            this.SearchControl.SetSelectionMode(mode);
        }

        /// <summary>
        /// Handles the Loaded event of the VALVARIALibraryAssaysSelectionDlg control.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void VALVARIALibraryAssaysSelectionDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Ensure it is only initialized once
            if (!this._isInitialized && this.ViewModel is VALVARIALibraryAssaysSelectionVM)
            {
                try
                {
                    VALVARIALibraryAssaysSelectionVM vm = this.ViewModel as VALVARIALibraryAssaysSelectionVM;

                }
                catch
                {
                }

                // we are initialized, no need for future spins.
                this._isInitialized = true;

                // The command is created only on the first load and only when ViewModel is a
                // VALVARIALibraryAssaysSelectionVM; otherwise UseSelectedAssayCommand stays null.
                this.UseSelectedAssayCommand = new DelegateCommand<object>(this.ExecuteUseSelectedAssayCommand, this.CanExecuteUseSelectedAssayCommand);
            }
           
            // This subscription sits outside the once-only guard, so every Loaded event adds
            // another handler and a double-click then runs it once per subscription.
            this.SearchControl.MapGridControl.MouseDoubleClick += AssayGrid_MouseDoubleClick;
            this.Focus();
        }

        void AssayGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click whose original source is exactly a GridControlCell confirms;
            // clicks on headers, subclasses of the cell type or empty grid space are ignored.
            if (e.OriginalSource.GetType() == typeof(GridControls.GridControlCell))
            {
                // Setting DialogResult closes a window shown with ShowDialog, so the double-click
                // acts like pressing OK.
                this.DialogResult = true;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Gets or sets the use selected assay command.
        /// </summary>
        /// <value>
        /// The use selected assay command.
        /// </value>
        public ICommand UseSelectedAssayCommand { get; private set; }

        /// <summary>
        /// Called when [view model changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="args">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        public static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Executes the use selected assay command.
        /// </summary>
        public void ExecuteUseSelectedAssayCommand(object args)
        {
        }


        /// <summary>
        /// Determines whether [is use selected assay command valid].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is use selected assay command valid]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecuteUseSelectedAssayCommand(object args)
        {
            return true;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the ViewModel.
        /// </summary>
        /// <value>The ViewModel.</value>
        public IValvariaViewModel ViewModel
        {
            get
            {
                return (IValvariaViewModel)this.GetValue(ViewModelProperty);
            }
            set
            {
                this.SetValue(ViewModelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the container injection.
        /// </summary>
        /// <value>
        /// The container injection.
        /// </value>
        [Dependency]
        public IUnityContainer Container
        {
            get;
            set;
        }

        #endregion  Properties

        public void Clear()
        {
            // Clearing is skipped when the search control has no view model, and likewise for the
            // filter view model.
            if (this.SearchControl.ViewModel != null)
            {
                if (this.SearchControl.MapGridControl != null)
                {
                    // Column widths are backed up before the data is cleared so they can be
                    // restored when data is loaded again.
                    this.SearchControl.MapGridControl.BackupColumnWidth();
                }

                this.SearchControl.ViewModel.ClearData();
            }

            if (this.SearchControl.FilterViewModel != null)
            {
                this.SearchControl.FilterViewModel.ClearData();
            }
      
            // Collection is queued on the dispatcher at Normal priority, so it runs after the
            // current work, once the cleared data can be released.
            this.Dispatcher.BeginInvoke(new Action(() => { GC.Collect(); }), DispatcherPriority.Normal);
        }

        public void SetHysysLibrary(System.Collections.Generic.List<string> libnames)
        {
            // The list of library names is passed unchanged to the search control, which applies
            // the restriction.
            SearchControl.SetHysysLibrary(libnames);
        }
    }    
}

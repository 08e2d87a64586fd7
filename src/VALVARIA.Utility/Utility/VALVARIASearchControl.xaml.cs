using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.ImportExportWZ;
using BelneLia.TorroRex.Infrastructure;
using Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The assays of the assay libraries in a grid, filtered by assay name.
    /// </summary>
    public partial class VALVARIASearchControl : UserControl
    {
        private readonly VALVARIASearchViewModel _viewModel = new VALVARIASearchViewModel();
        private readonly VALVARIASearchFilterViewModel _filterViewModel = new VALVARIASearchFilterViewModel();
        private ListCollectionView _rowsView;
        private List<string> _allowedLibraries;
        private bool _isLibraryLoaded;

        public VALVARIASearchControl()
        {
            InitializeComponent();
            txtFilter.DataContext = _filterViewModel;
            _filterViewModel.PropertyChanged += FilterViewModel_PropertyChanged;
        }

        /// <summary>
        /// Raised with the grid as sender when the grid's selection changes.
        /// </summary>
        public event SelectionChangedEventHandler AssaySelectionChangedChanged;

        [Dependency]
        public IUnityContainer Container { get; set; }

        public GridControl MapGridControl
        {
            get { return AssayGrid; }
        }

        public IVALVARIASearchViewModel ViewModel
        {
            get { return _viewModel; }
        }

        public IVALVARIASearchViewModel FilterViewModel
        {
            get { return _filterViewModel; }
        }

        /// <summary>
        /// The assay names of the selected rows, in step with SelectedLibrarys.
        /// </summary>
        public IList<string> SelectedAssays
        {
            get { return SelectedRows().Select(r => r.AssayName).ToList(); }
        }

        /// <summary>
        /// The library texts of the selected rows, in step with SelectedAssays.
        /// </summary>
        public IList<string> SelectedLibrarys
        {
            get { return SelectedRows().Select(r => r.LibraryUIText).ToList(); }
        }

        /// <summary>
        /// Loads one row per assay of each configured library that loaded and is allowed.
        /// </summary>
        public void InitializeLibrary()
        {
            if (_rowsView != null)
            {
                _rowsView.DetachFromSourceCollection();
                _rowsView = null;
            }
            _viewModel.ClearData();

            if (Container != null)
            {
                IValvariaAssayLibraryManager manager = Container.Resolve<IValvariaAssayLibraryManager>();
                foreach (LibraryConfig config in VALVARIALibraryConfiguration.Libraries)
                {
                    if (config.IsFail || (_allowedLibraries != null && !_allowedLibraries.Contains(config.LibraryName)))
                    {
                        continue;
                    }
                    IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, config.LibraryName);
                    if (library == null || library.AssayNames == null)
                    {
                        continue;
                    }
                    foreach (string assayName in library.AssayNames)
                    {
                        _viewModel.Rows.Add(new VALVARIASearchRow(assayName, config.UIText));
                    }
                }
            }

            // A new items source makes the grid generate its columns again.
            _rowsView = new ListCollectionView(_viewModel.Rows);
            _rowsView.Filter = row => _filterViewModel.Accepts(row as VALVARIASearchRow);
            AssayGrid.ItemsSource = _rowsView;
            _isLibraryLoaded = true;
        }

        public void SetSelectionMode(DataGridSelectionMode mode)
        {
            AssayGrid.SelectionMode = mode;
        }

        /// <summary>
        /// Shows only the libraries of these names; null shows all. Loaded rows are loaded again.
        /// </summary>
        public void SetHysysLibrary(List<string> libraryNames)
        {
            _allowedLibraries = libraryNames == null ? null : new List<string>(libraryNames);
            if (_isLibraryLoaded)
            {
                InitializeLibrary();
            }
        }

        private List<VALVARIASearchRow> SelectedRows()
        {
            return AssayGrid.SelectedItems.OfType<VALVARIASearchRow>().ToList();
        }

        private void FilterViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_rowsView != null)
            {
                _rowsView.Refresh();
            }
        }

        private void AssayGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != AssayGrid)
            {
                return;
            }
            SelectionChangedEventHandler handler = AssaySelectionChangedChanged;
            if (handler != null)
            {
                handler(AssayGrid, e);
            }
        }
    }
}

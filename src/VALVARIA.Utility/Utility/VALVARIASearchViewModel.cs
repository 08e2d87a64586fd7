using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A view model of the search control whose data can be emptied.
    /// </summary>
    public interface IVALVARIASearchViewModel
    {
        void ClearData();
    }

    /// <summary>
    /// One assay of a library, as a row of the search control's grid.
    /// </summary>
    public class VALVARIASearchRow
    {
        public VALVARIASearchRow(string assayName, string libraryUIText)
        {
            AssayName = assayName;
            LibraryUIText = libraryUIText;
        }

        [DisplayName("Assay")]
        public string AssayName { get; private set; }

        [DisplayName("Library")]
        public string LibraryUIText { get; private set; }
    }

    /// <summary>
    /// The rows of the search control.
    /// </summary>
    public class VALVARIASearchViewModel : IVALVARIASearchViewModel
    {
        private readonly ObservableCollection<VALVARIASearchRow> _rows = new ObservableCollection<VALVARIASearchRow>();

        public ObservableCollection<VALVARIASearchRow> Rows
        {
            get { return _rows; }
        }

        public void ClearData()
        {
            _rows.Clear();
        }
    }

    /// <summary>
    /// The filter of the search control: a row is shown when its assay name contains the filter
    /// text, in any case.
    /// </summary>
    public class VALVARIASearchFilterViewModel : IVALVARIASearchViewModel, INotifyPropertyChanged
    {
        private string _filterText = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                string text = value ?? string.Empty;
                if (text != _filterText)
                {
                    _filterText = text;
                    OnPropertyChanged("FilterText");
                }
            }
        }

        public bool Accepts(VALVARIASearchRow row)
        {
            if (row == null)
            {
                return false;
            }
            return _filterText.Length == 0 ||
                   (row.AssayName != null && row.AssayName.IndexOf(_filterText, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public void ClearData()
        {
            FilterText = string.Empty;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

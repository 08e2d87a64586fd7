using System.Collections.Generic;
using System.ComponentModel;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The name and kind of the assay that the New Assay window creates.
    /// </summary>
    public class NewAssayWindowViewModel : INotifyPropertyChanged
    {
        private static readonly List<KeyValuePair<string, string>> _assayKinds = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("VALVARIAAssayViewModel", "Assay"),
            new KeyValuePair<string, string>("BackBlendingViewModel", "Back Blending Assay")
        };

        private string _assayName;
        private string _assayType;

        public event PropertyChangedEventHandler PropertyChanged;

        [Dependency]
        public IValvariaDocument Document { get; set; }

        /// <summary>
        /// The kinds of assay: the view model kind as key, its caption as value.
        /// </summary>
        public IList<KeyValuePair<string, string>> AssayKinds
        {
            get { return _assayKinds; }
        }

        public string AssayName
        {
            get
            {
                return _assayName;
            }
            set
            {
                if (_assayName != value)
                {
                    _assayName = value;
                    OnPropertyChanged("AssayName");
                    OnPropertyChanged("CanCreateAssay");
                }
            }
        }

        /// <summary>
        /// The view model kind of the new assay, a key of AssayKinds.
        /// </summary>
        public string AssayType
        {
            get
            {
                return _assayType;
            }
            set
            {
                if (_assayType != value)
                {
                    _assayType = value;
                    OnPropertyChanged("AssayType");
                    OnPropertyChanged("CanCreateAssay");
                }
            }
        }

        public bool CanCreateAssay
        {
            get { return Document != null && !string.IsNullOrWhiteSpace(AssayName) && !string.IsNullOrEmpty(AssayType); }
        }

        /// <summary>
        /// Back to the default name and the first kind.
        /// </summary>
        public void ReInitDatas()
        {
            AssayName = VALVARIABasicScreensResource.TextNewAssay;
            AssayType = _assayKinds[0].Key;
        }

        /// <summary>
        /// Has the document add the new empty assay; false when it cannot be created.
        /// </summary>
        public bool CreateAssay()
        {
            if (!CanCreateAssay)
            {
                return false;
            }
            Document.AddEmptyAssay(AssayName, AssayType);
            return true;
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

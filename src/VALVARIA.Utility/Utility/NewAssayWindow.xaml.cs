using System.Windows;
using BelneLia.TorroRex.UI.Dialogs;
using BelneLia.Visualisation.CommonShell.Infrastructure.Wpf;
using Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Asks for the name and kind of a new empty assay and creates it.
    /// </summary>
    public partial class NewAssayWindow : Window
    {
        private NewAssayWindowViewModel _viewModel;

        /// <summary>
        /// The shell's active window, when the container has the shell, owns the window.
        /// </summary>
        public NewAssayWindow(IUnityContainer container)
        {
            Resources.MergedDictionaries.Add(VALVARIADefaultStyles.CreateBasicResDictionary());
            InitializeComponent();
            if (container != null && container.IsRegistered<IShellApplication>())
            {
                Window owner = container.Resolve<IShellApplication>().ActiveWindow as Window;
                if (owner != null && owner != this && owner.IsLoaded)
                {
                    Owner = owner;
                }
            }
            txtAssayName.GotKeyboardFocus += (sender, e) => txtAssayName.SelectAll();
        }

        public NewAssayWindowViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null && _viewModel.CreateAssay())
            {
                DialogResult = true;
            }
        }
    }
}

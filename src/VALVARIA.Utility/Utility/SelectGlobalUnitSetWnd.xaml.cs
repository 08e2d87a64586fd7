using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Dialogs;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Asks for the unit set that new cases and libraries use.
    /// </summary>
    public partial class SelectGlobalUnitSetWnd : Window
    {
        public SelectGlobalUnitSetWnd()
        {
            Resources.MergedDictionaries.Add(VALVARIADefaultStyles.CreateBasicResDictionary());
            InitializeComponent();
        }

        /// <summary>
        /// The unit set selected; null when none is.
        /// </summary>
        public string SelectedUnitSet
        {
            get { return lstUnitSets.SelectedItem as string; }
        }

        /// <summary>
        /// Lists the unit sets and selects the first.
        /// </summary>
        public void SetUnitSetList(List<string> unitSets)
        {
            lstUnitSets.ItemsSource = unitSets == null ? new List<string>() : new List<string>(unitSets);
            if (lstUnitSets.Items.Count > 0)
            {
                lstUnitSets.SelectedIndex = 0;
            }
        }

        private void lstUnitSets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = lstUnitSets.SelectedItem != null;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

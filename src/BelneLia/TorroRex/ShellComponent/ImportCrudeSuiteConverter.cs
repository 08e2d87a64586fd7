/*
 * Decides whether the crude suite panel is shown from a two-value multi-binding: a backstage
 * Visibility first and the current tree node view model second. Malformed input yields null
 * instead of a visibility, which leaves the choice to the binding's fallback handling.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.ShellComponent
{
    public class ImportCrudeSuiteConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            // Exactly two values are required, and any other count stops here.
            if (value.Count() != 2) return null;

            // The `as` cast gives null when the first value is not a Visibility, so conversion is
            // abandoned.
            Visibility? backstageVisibility = value[0] as Visibility?;
            if (!backstageVisibility.HasValue)
            {
                return null;
            }

            IValvariaViewModel currentNode = value[1] as IValvariaViewModel;
            if (currentNode == null) return null;

            // when backstage is collapsed or the user clicks on assay watcher tree nodes, don't open up the crude suite.
            if (backstageVisibility == Visibility.Collapsed || string.Equals(currentNode.Type, "VALVARIAAssayWatcherViewModel"))
            {
                // The type name match is an ordinal, case-sensitive comparison against the exact
                // string.
                return Visibility.Collapsed;
            }
            else
            {
                // Hidden on the backstage is not Collapsed, so it still falls through to Visible.
                return Visibility.Visible;
            }
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

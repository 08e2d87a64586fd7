/*
 * Picks the text for the characterize-assay button from a WPF multi-binding. Only the second bound
 * value is read: an explicit false selects the tooltip resource, and anything else selects the
 * button caption.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.ShellComponent
{
    public class CharacterizeToTextTipConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-bool element, including null, becomes a null nullable here and is treated like
            // true below. The array needs at least two elements, or indexing throws.
            bool? canAddToProps = value[1] as bool?;

            // For example, true or an unset value gives the caption, and only false gives the
            // tooltip string.
            if (canAddToProps == true || !canAddToProps.HasValue)
            {
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssay;
            }
            else
            {
                return VALVARIAShellResource.Shell_ButtonCharacterizeAssay_Tooltip;
            }
        }

        /// <summary>
        /// Walks up the Parent chain recursively and returns the first data object that is an
        /// IValvariaAssay, or null at the root.
        /// </summary>
        private IValvariaAssay GetAssay(IValvariaViewModel vm)
        {
            if (vm?.GetDataObject() is IValvariaAssay)
            {
                return vm.GetDataObject() as IValvariaAssay;
            }
            else if (vm.Parent != null)
            {
                return GetAssay(vm.Parent);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The binding is one-way, so nothing is converted back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

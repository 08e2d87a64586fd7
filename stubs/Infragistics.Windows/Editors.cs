// Stand-in for Infragistics' XamComboEditor (commercial, not served): a WPF ComboBox whose Value
// follows the selected item and which raises SelectedItemChanged as a routed event.
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Windows.Editors
{
    public class XamComboEditor : ComboBox
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(XamComboEditor),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public static readonly RoutedEvent SelectedItemChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedItemChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<object>), typeof(XamComboEditor));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((XamComboEditor)d).SelectedItem = e.NewValue;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object oldValue = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            // Here Value is always the selected item itself; in Infragistics, an items provider
            // with a ValuePath makes Value that path's value of the item instead.
            Value = SelectedItem;
            RaiseEvent(new RoutedPropertyChangedEventArgs<object>(oldValue, SelectedItem, SelectedItemChangedEvent));
        }
    }
}

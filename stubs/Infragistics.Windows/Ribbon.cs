// Stand-in for Infragistics' WPF ribbon (commercial, not served): the ribbon is a WPF TabControl
// over its Tabs, each tab shows its groups, and the tools are WPF's own controls.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using Infragistics.Windows.Ribbon.Events;

[assembly: XmlnsDefinition("http://infragistics.com/Ribbon", "Infragistics.Windows.Ribbon")]

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbon : TabControl
    {
        private readonly ObservableCollection<RibbonTabItem> _tabs = new ObservableCollection<RibbonTabItem>();
        private readonly ObservableCollection<ContextualTabGroup> _contextualTabGroups = new ObservableCollection<ContextualTabGroup>();

        public XamRibbon()
        {
            // Only Tabs are shown; tabs placed in ContextualTabGroups never appear in this stub,
            // unlike the Infragistics ribbon, which shows the tabs of a visible contextual group.
            ItemsSource = _tabs;
        }

        public ObservableCollection<RibbonTabItem> Tabs
        {
            get { return _tabs; }
        }

        public ObservableCollection<ContextualTabGroup> ContextualTabGroups
        {
            get { return _contextualTabGroups; }
        }

        public event EventHandler<RibbonTabItemSelectedEventArgs> RibbonTabItemSelected;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            RibbonTabItem selected = SelectedItem as RibbonTabItem;
            if (selected != null && RibbonTabItemSelected != null)
            {
                RibbonTabItemSelected(this, new RibbonTabItemSelectedEventArgs(selected));
            }
        }
    }

    public class ContextualTabGroup
    {
        private readonly ObservableCollection<RibbonTabItem> _tabs = new ObservableCollection<RibbonTabItem>();

        public ObservableCollection<RibbonTabItem> Tabs
        {
            get { return _tabs; }
        }
    }

    public class RibbonGroupCollection : ObservableCollection<RibbonGroup>
    {
    }

    /// <summary>
    /// The tab's content is its group collection, shown side by side.
    /// </summary>
    [ContentProperty("RibbonGroups")]
    public class RibbonTabItem : TabItemEx
    {
        private readonly RibbonGroupCollection _ribbonGroups = new RibbonGroupCollection();

        public RibbonTabItem()
        {
            Content = _ribbonGroups;
            FrameworkElementFactory groups = new FrameworkElementFactory(typeof(ItemsControl));
            groups.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            groups.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
            ContentTemplate = new DataTemplate { VisualTree = groups };
        }

        public RibbonGroupCollection RibbonGroups
        {
            get { return _ribbonGroups; }
        }
    }

    public class RibbonGroup : HeaderedItemsControl
    {
        public string Caption
        {
            get { return Header as string; }
            set { Header = value; }
        }

        public string Id { get; set; }
    }

    public class ButtonTool : Button
    {
        public string Caption
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }

    public class CheckBoxTool : CheckBox
    {
    }

    public class MenuTool : ItemsControl
    {
        /// <summary>
        /// This flag has no effect in this stub, where no gallery preview is ever shown; in
        /// Infragistics it decides whether the menu shows its gallery's preview.
        /// </summary>
        public bool ShouldDisplayGalleryPreview { get; set; }
    }

    public class GalleryItem : DependencyObject
    {
        public object Tag { get; set; }
    }

    /// <summary>
    /// Choosing an item raises ItemClicked with it, then the choice is cleared so the same item
    /// can be clicked again.
    /// </summary>
    public class GalleryTool : ListBox
    {
        public event EventHandler<GalleryItemEventArgs> ItemClicked;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            GalleryItem item = SelectedItem as GalleryItem;
            if (item == null)
            {
                return;
            }
            if (ItemClicked != null)
            {
                ItemClicked(this, new GalleryItemEventArgs(item));
            }
            SelectedItem = null;
        }
    }

    public class ComboEditorTool : XamComboEditor
    {
    }
}

namespace Infragistics.Windows.Ribbon.Events
{
    public class RibbonTabItemSelectedEventArgs : EventArgs
    {
        public RibbonTabItemSelectedEventArgs(RibbonTabItem item)
        {
            Item = item;
        }

        public RibbonTabItem Item { get; private set; }
    }

    public class GalleryItemEventArgs : EventArgs
    {
        public GalleryItemEventArgs(GalleryItem item)
        {
            Item = item;
        }

        public GalleryItem Item { get; private set; }
    }
}

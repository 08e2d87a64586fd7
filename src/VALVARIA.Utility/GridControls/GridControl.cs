using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A data grid whose generated columns show each cell's text through a GridControlCell. A
    /// property's DisplayName, when it has one, is its column's header.
    /// </summary>
    public class GridControl : DataGrid
    {
        /// <summary>
        /// Keys are header texts converted with the invariant culture. Entries are overwritten by
        /// later backups but never removed.
        /// </summary>
        private readonly Dictionary<string, DataGridLength> _columnWidths = new Dictionary<string, DataGridLength>();

        public IEnumerable<object> SelectedRows
        {
            // ToList copies the selection, so the returned list does not follow later selection
            // changes.
            get { return SelectedItems.Cast<object>().ToList(); }
        }

        /// <summary>
        /// 'new' hides DataGrid.SelectedCells only when the grid is accessed through this type; the
        /// elements are boxed DataGridCellInfo values.
        /// </summary>
        public new IEnumerable<object> SelectedCells
        {
            get { return base.SelectedCells.Cast<object>().ToList(); }
        }

        /// <summary>
        /// The distinct columns of the selected cells.
        /// </summary>
        public IEnumerable<object> SelectedColumns
        {
            // Cells with no column are skipped and columns are deduplicated by reference; for
            // example, three selected cells spread over two columns give two entries.
            get { return base.SelectedCells.Where(c => c.Column != null).Select(c => c.Column).Distinct().Cast<object>().ToList(); }
        }

        /// <summary>
        /// Remembers each column's width by its header; columns generated later with the same
        /// header get that width again.
        /// </summary>
        public void BackupColumnWidth()
        {
            foreach (DataGridColumn column in Columns)
            {
                string header = HeaderText(column);
                // Columns with a null or empty header text are not stored.
                if (!string.IsNullOrEmpty(header))
                {
                    _columnWidths[header] = column.Width;
                }
            }
        }

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            object header = e.Column.Header;
            // The event argument can be something other than a PropertyDescriptor, such as a
            // PropertyInfo. In that case the as-cast gives null and the generated header is kept.
            PropertyDescriptor descriptor = e.PropertyDescriptor as PropertyDescriptor;
            if (descriptor != null && !string.IsNullOrEmpty(descriptor.DisplayName))
            {
                header = descriptor.DisplayName;
            }

            FrameworkElementFactory cell = new FrameworkElementFactory(typeof(GridControlCell));
            // The binding is one-way from the property named by the generated column to the cell's
            // text.
            cell.SetBinding(TextBlock.TextProperty, new Binding(e.PropertyName) { Mode = BindingMode.OneWay });
            e.Column = new DataGridTemplateColumn
            {
                Header = header,
                CellTemplate = new DataTemplate { VisualTree = cell },
                SortMemberPath = e.PropertyName,
                CanUserSort = e.Column.CanUserSort
            };

            // The base call raises AutoGeneratingColumn, so handlers see the template column and
            // may replace or cancel it. The width is therefore looked up afterwards, on the column
            // that actually remains.
            base.OnAutoGeneratingColumn(e);

            DataGridLength width;
            string headerText = HeaderText(e.Column);
            // A stored width applies only to a column that was not cancelled and whose header text
            // matches a backed-up one exactly.
            if (!e.Cancel && !string.IsNullOrEmpty(headerText) && _columnWidths.TryGetValue(headerText, out width))
            {
                e.Column.Width = width;
            }
        }

        private static string HeaderText(DataGridColumn column)
        {
            // Headers need not be strings, so they are converted with the invariant culture; a
            // null column gives null.
            return column == null ? null : Convert.ToString(column.Header, CultureInfo.InvariantCulture);
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The text of one cell of a GridControl; a click on a cell's text has this as its original source.
    /// </summary>
    public class GridControlCell : TextBlock
    {
        public GridControlCell()
        {
            Padding = new Thickness(2, 0, 2, 0);
            TextTrimming = TextTrimming.CharacterEllipsis;
        }
    }
}

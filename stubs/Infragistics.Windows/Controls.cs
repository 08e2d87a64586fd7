// Stand-in for Infragistics' WPF tab item (commercial, not served): a plain WPF TabItem.
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    public class TabItemEx : TabItem
    {
    }
}

using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A node of the navigator tree; the module registers it so that each resolve gives a new one.
    /// </summary>
    public class VALVARIANavigatorTreeNode : IValvariaNavigatorTreeNode
    {
    }
}

using System.Text;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public class VALVARIABasicViewModel
    {
        /// <summary>
        /// Pane names must be legal element names: every character other than a letter, digit or
        /// underscore becomes an underscore, and a leading digit gets an underscore in front, so
        /// "Component Manager" gives "Component_Manager".
        /// </summary>
        public static string MakeLegalPaneName(string name)
        {
            StringBuilder legal = new StringBuilder();
            foreach (char c in name)
            {
                legal.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
            }
            if (legal.Length == 0 || char.IsDigit(legal[0]))
            {
                legal.Insert(0, '_');
            }
            return legal.ToString();
        }
    }

    public static class VALVARIAScreenFactoryKeys
    {
        public const string ComponentManagerScreenFactory = "ComponentManagerScreenFactory";

        public const string VALVARIAPropertyManagerScreenFactory = "VALVARIAPropertyManagerScreenFactory";
    }

    public class ComponentManagerScreenSubject : ScreenSubject
    {
        public IValvariaViewModel ViewModel { get; set; }
    }

    public class VALVARIAPropertyManagerScreenSubject : ScreenSubject
    {
        public IValvariaViewModel ViewModel { get; set; }
    }

    public class VALVARIAExternalAssayDownloadScreenSubject : ScreenSubject
    {
        public IValvariaViewModel ViewModel { get; set; }
    }
}

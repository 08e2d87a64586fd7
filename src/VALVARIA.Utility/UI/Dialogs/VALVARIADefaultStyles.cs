/*
 * Builds a new resource dictionary of implicit styles keyed by control type. Wherever the
 * dictionary is used, Buttons get a margin of 4 and a minimum width of 75, and TextBoxes get
 * padding 2,1,2,1. Each call creates new style objects.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Dialogs
{
    /// <summary>
    /// The implicit styles of the module's dialogs.
    /// </summary>
    public static class VALVARIADefaultStyles
    {
        public static ResourceDictionary CreateBasicResDictionary()
        {
            Style buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(4)));
            // MinWidth is a double property, so the value must be 75.0; an int would fail the
            // setter's type check.
            buttonStyle.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 75.0));

            Style textBoxStyle = new Style(typeof(TextBox));
            textBoxStyle.Setters.Add(new Setter(TextBox.PaddingProperty, new Thickness(2, 1, 2, 1)));

            ResourceDictionary dictionary = new ResourceDictionary();
            // Using the type as the key makes the style implicit for every Button in scope.
            dictionary.Add(typeof(Button), buttonStyle);
            dictionary.Add(typeof(TextBox), textBoxStyle);
            return dictionary;
        }
    }
}

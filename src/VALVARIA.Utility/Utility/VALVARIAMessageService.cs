using System.Windows;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Shows a message to the user.
    /// </summary>
    public static class VALVARIAMessageService
    {
        public static void HandleMessage(string message)
        {
            MessageBox.Show(message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    /// <summary>
    /// Tells the user that a licensed command cannot run.
    /// </summary>
    public static class VALVARIALicenseMessageService
    {
        public static void HandleMessage(string message)
        {
            MessageBox.Show(message, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}

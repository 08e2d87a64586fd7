/*
 * A view model that stores the Unity container passed to its constructor and can raise
 * PropertyChanged for a named property; the constructor keeps the container before calling
 * InitializeLibrary.
 */
using System.ComponentModel;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Unity;

namespace BelneLia.TorroRex.ShellComponent
{
    public class VALVARIALibraryAssaysSelectionVM : INotifyPropertyChanged
    {
        private IUnityContainer _container;
        public bool NeedToAdd;
        public VALVARIALibraryAssaysSelectionVM(IUnityContainer container)
        {
            _container = container;
            InitializeLibrary();
        }
        private void InitializeLibrary()
        {
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string property)
        {
            // With no subscribers the event is null, so the check turns a notification into a
            // no-op instead of a NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}

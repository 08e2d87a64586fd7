using Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Gives code that is not built by the container the objects the container holds. The
    /// document builds the one instance up, which injects the container.
    /// </summary>
    public class VALVARIAGlobalObjectAccessor
    {
        private static readonly VALVARIAGlobalObjectAccessor _instance = new VALVARIAGlobalObjectAccessor();

        private VALVARIAGlobalObjectAccessor()
        {
        }

        public static VALVARIAGlobalObjectAccessor Instance
        {
            get { return _instance; }
        }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }
    }
}

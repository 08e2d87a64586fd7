// Stand-in for the regions part of the old Composite Application Library (Prism v2): the module
// imports its namespace and uses nothing from it.
namespace Microsoft.Practices.Composite.Regions
{
    public interface IRegionManager
    {
    }
}

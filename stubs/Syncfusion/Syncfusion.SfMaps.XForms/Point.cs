// Stand-in for Syncfusion.Drawing's Point (assembly Syncfusion.SfMaps.XForms here, not served): FenraLix names
// it as a property type only (UC_CampusMap.xaml.cs). See README.md.
namespace Syncfusion.Drawing
{
    public struct Point
    {
    }
}

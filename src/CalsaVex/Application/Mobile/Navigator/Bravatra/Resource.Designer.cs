namespace CalsaVex.Application.Mobile.Navigator.Bravatra
{
    #pragma warning disable 1591 // Disable missing XML comments (comment into the xml for a component) warning

    public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
    {
    }
}
#pragma warning restore 1591 // Restore missing XML comments (comment into the xml for a component) warning. This prevents from failing the build de to warnings on XML elements

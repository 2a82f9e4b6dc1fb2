// Stand-in for Rg.Plugins.Popup's Extensions and Animations namespaces, which the app's files
// import but whose members they do not call.
namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation
    {
    }
}

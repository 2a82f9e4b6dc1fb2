// Stands in for XLabs.Forms.Controls.CircleImage of the XLabs.Forms package: an Image that the
// phone shows clipped to a circle.
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class CircleImage : Image
    {
    }
}

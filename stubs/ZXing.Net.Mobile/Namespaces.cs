// Part of the ZXing.Net.Mobile stand-in. The app's files import ZXing.Net.Mobile.Forms and
// ZXing.Net.Mobile.Core (QueueBooking, MainPage, DeliveryConfirm.DeliveryTemplate) but use nothing from them;
// a namespace exists only through a type, so each holds this one empty, internal type.
namespace ZXing.Net.Mobile.Forms
{
    internal static class NamespaceMarker
    {
    }
}

namespace ZXing.Net.Mobile.Core
{
    internal static class NamespaceMarker
    {
    }
}

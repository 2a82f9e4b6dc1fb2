using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace NORTALIX.Views.Popups
{
    /// <summary>
    /// A spinner shown over the page while the app waits for the server.
    /// </summary>
    public class WaitingIndicator : PopupPage
    {
        public WaitingIndicator()
        {
            Content = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
        }
    }
}

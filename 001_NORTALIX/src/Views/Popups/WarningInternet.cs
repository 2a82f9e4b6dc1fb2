/*
 * Builds, in code, a popup that warns of a lost connection: a picture, the view model's
 * TextNotConnect text and an Ok button that closes it.
 */
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NORTALIX.Views.Popups
{
    /// <summary>
    /// Tells the driver that the phone has no internet connection.
    /// </summary>
    public class WarningInternet : PopupPage
    {
        public WarningInternet()
        {
            BindingContext = new BaseViewModel();

            var message = new Label { HorizontalTextAlignment = TextAlignment.Center };
            // Binding paths resolve against the BaseViewModel set above.
            message.SetBinding(Label.TextProperty, "TextNotConnect");

            var close = new Button();
            // The indexer path looks up the key Ok in the view model's Resources.
            close.SetBinding(Button.TextProperty, "Resources[Ok]");
            // PopAsync removes the topmost popup, which is this one only while nothing has been
            // pushed over it.
            close.Clicked += (sender, e) => PopupNavigation.Instance.PopAsync(true);

            Content = new Frame
            {
                Margin = 30,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Children = { new Image { Source = "BadInternet.png" }, message, close } }
            };
        }
    }
}

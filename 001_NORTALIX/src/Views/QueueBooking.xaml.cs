/*
 * Builds a state value from the stored user name tagged "|Driver", Base64-encodes it, and opens
 * the external authorization address with it as soon as the page is constructed. The back button
 * pops the page itself.
 */
using NORTALIX.Crosses;
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Core;
using ZXing.Net.Mobile.Forms;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueBooking : ContentPage
    {
        /// <summary>
        /// A format template whose single {0} slot receives the encoded state.
        /// </summary>
        private static string url = @"https://access.line.me/oauth2/v2.1/authorize?response_type=code&client_id=YOUR_LINE_CHANNEL_ID&redirect_uri=https%3A%2F%2Fliff.line.me%2FYOUR_LIFF_ID%2F&state={0}&scope=openid%20profile&bot_prompt=aggressive&prompt=consent";
        string loginState = "";
        public QueueBooking()
        {
            InitializeComponent();
            // Its bindings (DeviceHeight, the connection panel) read a view model.
            BindingContext = new ViewModels.BaseViewModel();

            // For example, "D123" becomes "D123|Driver", which encodes to "RDEyM3xEcml2ZXI=".
            loginState = encodeUri(Settings.UserName+"|Driver");
            Device.OpenUri(new Uri(string.Format(url, loginState)));
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true suppresses the default back handling, so this animated pop is the
            // only navigation.
            Navigation.PopAsync(true);
            return true;
        }

        public static string encodeUri(string plainText)
        {
            // The text is read as ISO-8859-1 bytes, so characters outside that set do not
            // round-trip.
            var plainTextBytes = System.Text.Encoding.GetEncoding("iso-8859-1").GetBytes(plainText);
            var result = Convert.ToBase64String(plainTextBytes);
            return result;
        }

    }
}

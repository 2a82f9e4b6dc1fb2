/*
 * Shows a trailer web page in a popup and reveals the close button after a fixed delay. The popup
 * closes when the close button is pressed, or when the web view navigates away from the trailer
 * page. Its content is inset by a quarter of the popup's height at the top and bottom.
 */
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoTrailerDialog : PopupPage
    {
        VideoTrailerDialogViewModel videoTrailerDialogVM;
        public VideoTrailerDialog()
        {
            InitializeComponent();
            videoTrailerDialogVM = new VideoTrailerDialogViewModel();
            webviewpage.Source = Settings.BaseURL + "VideoTrailer.html";
            this.BindingContext = videoTrailerDialogVM;
         }

        protected override async void OnAppearing()
        {
            // The delay is in milliseconds, so 15500 means the close button appears after 15.5
            // seconds.
            await WaitAndExecute(15500);
        }
        protected async Task WaitAndExecute(int milliseconds)
        {
           
            await Task.Delay(milliseconds);
            btnFrCloseVideo.IsVisible = true;
        }
        private void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            
              // IndexOf here is case-sensitive, so any navigated URL lacking that exact text
              // closes the popup.
              if(e.Url.IndexOf("VideoTrailer") == -1)
              {
                 PopupNavigation.Instance.PopAsync(true);
              }
         }
        private void btnCloseVideo(object sender, EventArgs e)
        {
             PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // For example, a height of 800 gives 200 above and 200 below, which leaves half the
            // height for the video.
            var topMargin = height / 100 * 25; //controls padding around dialog
            var bottomMargin = height / 100 * 25; //controls padding around dialog

            stackVideo.Margin = new Thickness(0, topMargin, 0, bottomMargin);

        }
    }
}

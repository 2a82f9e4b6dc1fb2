using System;

using NORTALIX.Services;
using NORTALIX.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    /// <summary>
    /// The one-time code the receiver got by text message. Confirm checks it with the server: the
    /// right code is announced with App.OTPResultVerificationNotification (sent by the waiting
    /// indicator shown while checking) and the popup closes; a wrong one is refused.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NortalixOTPPopup : PopupPage
    {
        readonly BaseViewModel viewModel = new BaseViewModel();

        public NortalixOTPPopup()
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        async void btnConfirm_Clicked(object sender, EventArgs e)
        {
            var waiting = new WaitingIndicator();
            await PopupNavigation.Instance.PushAsync(waiting);
            var result = await new OTPService().VerifyOTP(txtOTP.Text ?? "");
            await PopupNavigation.Instance.RemovePageAsync(waiting);
            if (result.Success)
            {
                MessagingCenter.Send(waiting, App.OTPResultVerificationNotification);
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
            else
            {
                lblError.Text = viewModel.Resources["OTPIncorrect"];
                lblError.IsVisible = true;
            }
        }

        async void btnCancel_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

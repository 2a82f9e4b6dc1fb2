/*
 * Builds a reusable yes/no popup whose icon, button labels and colours depend on a dialog type and
 * a title, and publishes the chosen answer as a boolean IsConfirm message. The constructor fills
 * the view model first. It then styles the controls through a chain of checks in which the first
 * matching branch returns, so a later check runs only when every earlier one failed.
 */
using System;
using NORTALIX.ViewModels;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmDialog : PopupPage
    {
        ConfirmDialogViewModel confirmdialogVM;
        string dialogTitle;
        public ConfirmDialog(string DialogTitle, string ConfirmMessage, string DialogType)
        {
            InitializeComponent();

            dialogTitle = DialogTitle;

            confirmdialogVM = new ConfirmDialogViewModel();
            confirmdialogVM.DialogTitle = DialogTitle;

            // For the update title the message argument is a resource key looked up in the view
            // model's Resources; for every other title it is shown as given.
            if (dialogTitle == "update")
            {
                confirmdialogVM.ConfirmMessage = confirmdialogVM.Resources[ConfirmMessage];
            }
            else
            {
                confirmdialogVM.ConfirmMessage = ConfirmMessage;
            }
            BindingContext = confirmdialogVM;



            // The type checks come before the ScanQRCode title check, so a ScanQRCode dialog of
            // type ALERT or DELETE gets that type's styling instead.
            if (DialogType == "ALERT")
            {

                imageWarning.Source = "AlertWarning";

                // Only the No button stays, relabelled Ok, so dismissing an alert sends false.
                btnConfirmYes.IsVisible = false;
                btnConfirmNo.IsVisible = true;
                btnConfirmNo.Text = confirmdialogVM.Resources["Ok"];
                btnConfirmNo.TextColor = Color.FromHex("#ffffff");
                btnConfirmNo.BackgroundColor = Color.FromHex("#0080f3");
                btnConfirmNo.BorderColor = Color.FromHex("#0080f3");
                return;

            }
            if (DialogType == "DELETE")
            {
                btnConfirmYes.BackgroundColor = Color.FromHex("#F53649");
                btnConfirmYes.TextColor = Color.White;
                imageWarning.Source = "AlertWarning";
                return;

            }


            if (DialogTitle == "ScanQRCode")
            {

                imageWarning.Source = "qrcode";

                btnConfirmYes.Text = "ข้าม";
                btnConfirmNo.Text = "แสกน";
                btnConfirmNo.TextColor = Color.FromHex("#0080f3");
                btnConfirmNo.BackgroundColor = Color.Transparent;
                btnConfirmNo.BorderColor = Color.FromHex("#0080f3");
                btnConfirmNo.BorderWidth = 0.8;
                return;

            }
            if (DialogType == "COMPLETE")
            {

                imageWarning.Source = "success.png";

                btnConfirmYes.IsVisible = false;
                btnConfirmNo.IsVisible = true;
                btnConfirmNo.Text = confirmdialogVM.Resources["Ok"];
                btnConfirmNo.TextColor = Color.FromHex("#ffffff");
                btnConfirmNo.BackgroundColor = Color.FromHex("#0080f3");
                btnConfirmNo.BorderColor = Color.FromHex("#0080f3");
                return;

            }
            if (DialogType == "CONFIRM_EditOrg")
            {
                imageWarning.Source = "AlertWarning";
                // The single message label is hidden and stackMsg is shown in its place.
                lblConfirmMsg.IsVisible = false;
                btnConfirmYes.Text = confirmdialogVM.Resources["Confirm"];
                btnConfirmNo.Text = confirmdialogVM.Resources["Cancel"];
                stackMsg.IsVisible = true;
                return;
            }

            // SAFETY only colours the message red, and this check is reached only if no earlier
            // branch returned.
            if (DialogTitle == "SAFETY")
            {
                lblConfirmMsg.TextColor = Color.FromHex("#ff172e");
            }


        }
        
        private void btnConfirmNo_Clicked(object sender, EventArgs e)
        {

            // The message goes out before the popup is popped, which is the reverse of
            // ConfirmDeleteQueue's order.
            MessagingCenter.Send(this, "IsConfirm", false);

            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        private void btnConfirmYes_Clicked(object sender, EventArgs e)
        {

            MessagingCenter.Send(this, "IsConfirm", true);
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }


    }
}

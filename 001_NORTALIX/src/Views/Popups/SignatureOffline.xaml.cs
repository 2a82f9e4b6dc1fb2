/*
 * A popup page that captures a drawn signature and records the current delivery as signed in an
 * offline store kept as one delimited string in Settings.DeliveryNoteOffline. On save, it writes
 * the pad as a PNG file to the pictures folder, rewrites the store with the matching delivery set
 * to COMPLETE, sends a "ConfirmSignature" message and closes. Cancel sends the same message with
 * false instead. Other handlers keep the stroke points in memory and save a raster copy through
 * App.SaveSignature. The save-image button is enabled only while the pad is not blank.
 */
using NORTALIX.Models;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureOffline : Rg.Plugins.Popup.Pages.PopupPage
    {
        NORTALIX.ViewModels.SignatureOfflineViewModel SignatureOfflineVM;
        private Point[] points;
        string shipmentNo;
        string shiptoCode;
        public SignatureOffline(string sMNo , string destCode)
        {
            InitializeComponent();
            SignatureOfflineVM = new NORTALIX.ViewModels.SignatureOfflineViewModel();
            // The pad starts blank, so this call leaves the save-image button disabled until the
            // first stroke.
            UpdateControls();
            shipmentNo = sMNo;
            shiptoCode = destCode;
            this.BindingContext = SignatureOfflineVM;
        }

        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            // The argument here is a bool, while save sends an ImageDataModel. MessagingCenter
            // matches subscribers by argument type, so each case needs its own subscription.
            MessagingCenter.Send(this, "ConfirmSignature", false);
            PopupNavigation.Instance.PopAsync(true);
        }

        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            ImageDataModel confirmation = new ImageDataModel();
            #region Open this function if you use offline mode.
            try
            {
                Image imageSign = new Image();
                var signatureStream = await (signatureView.GetImageStreamAsync(SignatureImageFormat.Png));
                System.IO.MemoryStream ms = (MemoryStream)signatureStream;
                // ToArray copies the bytes into a new stream that starts at position 0, and the
                // image source reads that copy.
                ms = new MemoryStream(ms.ToArray());
                imageSign.Source = ImageSource.FromStream(() => { return ms; });
                var mediaDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                // FileMode.Create overwrites this single fixed file on every save.
                var fileName = System.IO.Path.Combine(mediaDirectory, "OfflineSign.png");
                using (var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    signatureStream.CopyTo(fileStream);
                }
             }
            catch (Exception)
            {
                // Any failure returns before the offline store is changed. No message is sent and
                // the popup stays open.
                await DisplayAlert("Signature Pad", "There was an error saving the signature.", "OK");
                return;
            }
            

            //Save delivered
            List<DeliveryOfflineModel> offlineNotes = new List<DeliveryOfflineModel>();
            // Records are separated by '^' and fields by '|' in the order shipment, delivery,
            // status, ship-to code, name and address. For example, "S1|D1|NEW|C1|N|A^" splits into
            // the record and a trailing empty entry, which the check below skips.
            string[] storedRecords = Settings.DeliveryNoteOffline.Split('^');
            for (int i = 0; i < storedRecords.Length; i++)
            {
                if (storedRecords[i] != "")
                {
                    string[] fields = storedRecords[i].Split('|');
                    offlineNotes.Add(new DeliveryOfflineModel
                    {
                        ShipmentNo = fields[0],
                        DeliveryNo = fields[1],
                        DeliveryStatus = fields[2],
                        ShipToCode = fields[3],
                        ShipToName = fields[4],
                        ShipToAddr = fields[5]
                    });
                }
            }

            List<string> records = new List<string>();
            foreach (DeliveryOfflineModel delOff in offlineNotes)
            {
                // Every record whose delivery number equals Settings.DeliveryNo becomes COMPLETE.
                // The other records are written back unchanged and in their original order.
                if (delOff.DeliveryNo == Settings.DeliveryNo)
                    delOff.DeliveryStatus = "COMPLETE";

                records.Add(delOff.ShipmentNo + "|" + delOff.DeliveryNo + "|" + delOff.DeliveryStatus + "|" + delOff.ShipToCode + "|" + delOff.ShipToName + "|" + delOff.ShipToAddr);
            }

            // The result has the same form that is parsed above, so the next save reads it back
            // the same way.
            Settings.DeliveryNoteOffline = ConvertStringArrayToString(records.ToArray());
            #endregion
            // The confirmation object is sent with none of its properties set.
            MessagingCenter.Send(this, "ConfirmSignature", confirmation);
            await PopupNavigation.Instance.PopAsync(true);
        }
        /// <summary>
        /// Each value is followed by '^', so ["a","b"] gives "a^b^" and an empty array gives "".
        /// </summary>
        string ConvertStringArrayToString(string[] array)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string value in array)
            {
                builder.Append(value);
                builder.Append('^');
            }
            return builder.ToString();
        }

        // Update controls based on signatureView state.
        void UpdateControls()
        {
            btnSaveImage.IsEnabled = !signatureView.IsBlank;
        }

        // Called whenever a stroke is added or cleared.
        void SignatureChanged(System.Object sender, System.EventArgs e)
        {
            UpdateControls();
        }

        // Called when SaveVector is clicked.
        void SaveVectorClicked(System.Object sender, System.EventArgs e)
        {
            // points will be used when LoadVector is clicked.
            points = signatureView.Points.ToArray();
            UpdateControls();

            DisplayAlert("Signature Pad", "Vector signature saved to memory.", "OK");
        }

        // Called when LoadVector is clicked.
        void LoadVectorClicked(System.Object sender, System.EventArgs e)
        {
            // This restores the points saved by SaveVectorClicked. If that handler never ran, the
            // field still holds its default null.
            signatureView.Points = points;
        }

        async void SaveImageClicked(System.Object sender, System.EventArgs e)
        {
            // If an exception occurs while getting the stream, save operation will fail.
            // If image is saved successfully, note user and pop modal.
            bool isImageSaved;
            // The image is rendered as black strokes on a white background, and the using block
            // disposes the stream once App.SaveSignature returns.
            using (Stream bitmap = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, Color.Black, Color.White, 1f))
            {
                // The file name joins the shipment number and the ship-to code, so "S1" and "C1"
                // give "S1C1.png".
                isImageSaved = await App.SaveSignature(bitmap, shipmentNo + shiptoCode + ".png");
            }
            // The popup closes only on success, so after a failure the user can try again. This
            // path sends no "ConfirmSignature" message.
            if (isImageSaved)
            {
                await DisplayAlert("Signature Pad", "Raster signature saved to the photo library.", "OK");
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            }
            else
                await DisplayAlert("Signature Pad", "There was an error saving the signature.", "OK");
        }
    }
}

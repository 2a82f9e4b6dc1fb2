/*
 * Captures delivery photos for the confirm page with the device camera and keeps them in
 * imageStore.ImageList, keyed by file name. takePicture turns each photo into an ImageDataModel,
 * holding both its bytes and its metadata, and shows it on the tapped tile. The document-tile
 * handler either calls takePicture or deletes the stored photo for the first ticked delivery note.
 * The file also handles page navigation and the receiver name.
 */
using NORTALIX.Models;
using NORTALIX.ViewModels;
using NORTALIX.Views.Popups;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    public partial class DeliveryConfirm : TabbedPage
    {
        private async void takePicture(Image tileImage, string filename,string imageType)
        {
            // For "DNDOC" with filename "A" the stored name is "Document_A.jpg" and the type
            // "DOC"; any other imageType "X" gives "A.jpg" and type "X".
            string _fileName = imageType == "DNDOC" ? "Document_" + filename + ".jpg" : filename + ".jpg";
            string _fileType = imageType == "DNDOC" ? "DOC" : imageType;
            if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert(deliveryConfirmVM.Resources["NoCamera"], deliveryConfirmVM.Resources["MessegeNoCamera"], deliveryConfirmVM.Resources["OK"]);
                return;
            }
            try
            {
                // Camera support is checked again after Initialize, this time with fixed English
                // alert text rather than resource strings.
                await Plugin.Media.CrossMedia.Current.Initialize();

                if (!Plugin.Media.CrossMedia.Current.IsCameraAvailable || !Plugin.Media.CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera", ":( No camera available.", "OK");
                    return;
                }
                // The result goes to the shared field file; the camera saves under "epod" with the
                // bare filename, without the Document_ prefix.
                file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    Directory = "epod",
                    Name = filename,
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    CustomPhotoSize = 15,
                    PhotoSize = PhotoSize.Custom,
                    CompressionQuality = 80,
                    DefaultCamera = CameraDevice.Rear,
                });
                {
                    // A cancelled capture returns null, so nothing is stored and the tile keeps
                    // its image.
                    if (file != null)
                    {
                        using Stream stream = file.GetStream();
                        // The stream is cast to FileStream only to read its path, so ContentType
                        // gets the extension with its dot, e.g. ".jpg".
                        FileStream fileStream = stream as FileStream;
                        ImageDataModel data = new ImageDataModel
                        {
                            ContentType = Path.GetExtension(fileStream.Name),
                            ImageType = _fileType,
                            FileName = _fileName,
                            DeliveryNo = imageType == "DNDOC" ? filename : null,
                            FileSize = (float)stream.Length
                        };

                        // The stream is copied in 16 KB chunks; a 40,000-byte photo reads 16384,
                        // 16384 and 7232 bytes, then 0 ends the loop.
                        byte[] buffer = new byte[16 * 1024];
                        using (MemoryStream ms = new MemoryStream())
                        {
                            int read;

                            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                ms.Write(buffer, 0, read);
                            }
                            data.ImageBytes = ms.ToArray();
                        }
                        //Remove Duplicate File
                        imageStore.ImageList = imageStore.ImageList.Where(p => p.FileName != _fileName).ToList();
                        // After the filter, retaking a photo under the same name replaces the old
                        // entry, so at most one entry per name is kept.
                        imageStore.ImageList.Add(data);
                        tileImage.Source = ImageSource.FromStream(() =>
                        {
                            // Each load reads this photo's own bytes, not a later photo's file.
                            return new MemoryStream(data.ImageBytes);
                        });

                    }
                }
            }

            catch (Exception ex)
            {
                // Any failure during initialization, capture or copying shows a localized alert
                // with the exception message.
                await DisplayAlert(deliveryConfirmVM.Resources["SavePictureNotSuccess"], ex.Message, deliveryConfirmVM.Resources["OK"]);
            }
        }


        /// <summary>
        /// Pops this page with animation and returns true so the platform's default back handling
        /// does not run as well.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync(true);
            return true;
        }

        private async void ImgHome_Tapped(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new WaitingIndicator(), true);
            // Replacing MainPage starts a new navigation stack rooted at DriverHome, dropping the
            // pages behind this one.
            Application.Current.MainPage = new NavigationPage(new DriverHome());
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void stckInsertTakeDocumentOutline_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Only a ticked delivery note (by its own box or Select all) is used, and the first
                // one found wins.
                DeliveryNoteModel item = deliveryConfirmVM.DeliveryNotes.FirstOrDefault(dn =>
                       dn.IsChecked
                       );
                // Expects the tapped Frame to hold a StackLayout whose first child is the tile
                // Image; other layouts make the cast throw into the outer catch.
                var img = (Image)((StackLayout)((Frame)sender).Content).Children[0];
                // With no ticked note, item is null, this lookup throws and the empty catch ends
                // the tap silently.
                if (imageStore.ImageList.FirstOrDefault(ps => ps.FileName == "Document_" + item.DeliveryNo + ".jpg") is null)
                {
                    // takePicture is async void and not awaited, so the handler returns before the
                    // photo is taken.
                    takePicture(img, item.DeliveryNo, "DNDOC");
                }
                else
                {
                    try
                    {
                        string answer = await DisplayActionSheet(deliveryConfirmVM.Resources["Select"], deliveryConfirmVM.Resources["Cancel"], null, deliveryConfirmVM.Resources["AddPhoto"], deliveryConfirmVM.Resources["Delete"]);

                        // The reply is compared with fixed literals, not resource values, so only
                        // resource labels that match one of these two strings act.
                        if (answer == "AddPhoto" || answer == "\u0E40\u0E1E\u0E34\u0E48\u0E21\u0E23\u0E39\u0E1B\u0E20\u0E32\u0E1E")
                        {
                            takePicture(img, item.DeliveryNo, "DNDOC");
                        }
                        if (answer == "Delete" || answer == "\u0E25\u0E1A\u0E23\u0E39\u0E1B\u0E20\u0E32\u0E1E")
                        {
                            ImageDataModel imgRemove =
                            imageStore.ImageList.FirstOrDefault(ps => ps.FileName == "Document_" + item.DeliveryNo + ".jpg");
                            imageStore.ImageList.Remove(imgRemove);
                            // After removal the tile shows the camera.png placeholder again.
                            img.Source = "camera.png";
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #region Signature

        /// <summary>
        /// Copies the signer-name box text into the note, overwriting any earlier name.
        /// </summary>
        private void SetReceiverName(DeliveryNoteModel dn)
        {
            dn.ReceiverName = txtSignerName.Text;
        }
        #endregion
    }
}

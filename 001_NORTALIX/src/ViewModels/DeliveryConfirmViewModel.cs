using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using NORTALIX.Models;
using NORTALIX.Views.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// Delivery at one ship-to: the shipment's notes there, the ones selected for delivery and the
    /// receiver's signature.
    /// </summary>
    public class DeliveryConfirmViewModel : BaseViewModel
    {
        List<DeliveryNoteModel> _deliveryNotes;

        public DriverShipmentModel Shipment { get; }

        public List<DeliveryNoteModel> DeliveryNotes
        {
            get { return _deliveryNotes; }
            set { SetProperty(ref _deliveryNotes, value); }
        }

        /// <summary>
        /// The notes checked for delivery.
        /// </summary>
        public List<DeliveryNoteModel> SelectedDNs { get; set; }

        /// <summary>
        /// Who signs for each note when the driver types no name: its receiver on record.
        /// </summary>
        public List<ShipperModel> Shippers { get; }

        /// <summary>
        /// The items of the notes shown.
        /// </summary>
        public int ItemsCount => _deliveryNotes.Sum(dn => dn.Items.Count);

        /// <summary>
        /// The receiver's signature (PNG) from the signature popup.
        /// </summary>
        public byte[] Signature { get; private set; }

        /// <summary>
        /// Returned goods of a note: the ReturnDelivery popup records them.
        /// </summary>
        public ICommand ReturnQuantityCommand { get; } = new Command<DeliveryNoteModel>(dn => PopupNavigation.Instance.PushAsync(new ReturnDelivery(dn)));

        /// <summary>
        /// Damaged goods of a note: the app has no page that records them.
        /// </summary>
        public ICommand EditQuantityCommand { get; } = new Command<DeliveryNoteModel>(dn => { });

        public DeliveryConfirmViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
            _deliveryNotes = shipment.DeliveryNotes;
            SelectedDNs = shipment.DeliveryNotes.Where(dn => dn.IsChecked).ToList();
            Shippers = shipment.DeliveryNotes.Select(dn => new ShipperModel { DeliveryNo = dn.DeliveryNo, SignerName = dn.ReceiverName }).ToList();
            // The popup sends the signature as Base64 text; the page reads it from here.
            MessagingCenter.Subscribe<SignaturePhoto, string>(this, "Signature", (sender, png) => Signature = Convert.FromBase64String(png));
            // A saved return (1) shows among that note's returned goods, as the server keeps them;
            // a cancelled one (0) leaves the note as it was.
            MessagingCenter.Subscribe<ReturnDelivery, int>(this, "IsConfirm", (sender, confirmed) =>
            {
                var returned = ((ReturnDeliveryViewModel)sender.BindingContext).DeliveryNote;
                foreach (var note in _deliveryNotes.Where(dn => confirmed == 1 && dn.DeliveryNo == returned.DeliveryNo))
                {
                    note.Returns = returned.Items.Where(i => i.IsReturnItem).ToList();
                    note.ReturnCount = note.Returns.Count;
                    note.IsVisibleRT = true;
                }
            });
        }

        /// <summary>
        /// Shows the items of the note with that number, or hides them when shown; the list is
        /// given again so that its rows show the change.
        /// </summary>
        public void ShowDelivery(string deliveryNo)
        {
            var note = _deliveryNotes.Find(dn => dn.DeliveryNo == deliveryNo);
            note.IsExpanded = !note.IsExpanded;
            DeliveryNotes = new List<DeliveryNoteModel>(_deliveryNotes);
        }
    }
}

using System.Collections.Generic;

using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The delivery notes of one shipment, each showing or hiding its items.
    /// </summary>
    public class DeliveryNoteViewModel : BaseViewModel
    {
        List<DeliveryNoteModel> _deliveryNotes;

        public DriverShipmentModel Shipment { get; }

        public string ShipmentNo => Shipment.ShipmentNo;

        public List<DeliveryNoteModel> DeliveryNotes
        {
            get { return _deliveryNotes; }
            set { SetProperty(ref _deliveryNotes, value); }
        }

        public DeliveryNoteViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
            _deliveryNotes = shipment.DeliveryNotes;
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

using System.Collections.Generic;

using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The selected delivery notes with their items, damaged and returned goods.
    /// </summary>
    public class DeliveryNoteDetailPopupViewModel : BaseViewModel
    {
        public List<DeliveryNoteModel> DeliveryNotes { get; }

        public DeliveryNoteDetailPopupViewModel(List<DeliveryNoteModel> deliveryNotes)
        {
            DeliveryNotes = deliveryNotes;
        }
    }
}

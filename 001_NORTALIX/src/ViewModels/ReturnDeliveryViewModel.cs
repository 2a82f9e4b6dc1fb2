using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// Returned goods of one delivery note: the items ticked with their quantities and units, a
    /// remark and photos, on a copy of the note, so a cancelled return leaves the note as it was.
    /// </summary>
    public class ReturnDeliveryViewModel : BaseViewModel
    {
        public DeliveryNoteModel DeliveryNote { get; }

        /// <summary>
        /// The units of the note's items as (unit code, text shown) pairs; the page keeps the code
        /// of the one chosen.
        /// </summary>
        public List<KeyValuePair<string, string>> ReturnUnitList { get; }

        public ReturnDeliveryViewModel(DeliveryNoteModel deliveryNote)
        {
            DeliveryNote = JsonConvert.DeserializeObject<DeliveryNoteModel>(JsonConvert.SerializeObject(deliveryNote));
            ReturnUnitList = deliveryNote.Items.Select(i => i.QuantityUnit).Distinct().Select(unit => new KeyValuePair<string, string>(unit, unit)).ToList();
        }
    }
}

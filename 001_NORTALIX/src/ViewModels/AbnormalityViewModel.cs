/*
 * Offers a fixed set of abnormality reasons for picking, and keeps a display caption in step with
 * whichever reason is selected so a bound view can show both.
 */
using NORTALIX.Models;
using System.Collections.Generic;
using System.Linq;

namespace NORTALIX.ViewModels
{
    public class AbnormalityViewModel : BaseViewModel
    {
        public List<BaseModel> Reasons { get; set; }
        BaseModel _selectedReason;
        public BaseModel SelectedReason
        {
            get { return _selectedReason; }
            set
            {
                SetProperty(ref _selectedReason, value);
                // This runs after SetProperty so the caption follows the new selection, and a null
                // selection leaves just "Reason : " with no text after it.
                ReasonText = "Reason : " + _selectedReason?.ItemText;
            }
        }
        string _reasonText;
        public string ReasonText
        {
            get { return _reasonText; }
            set { SetProperty(ref _reasonText, value); }
        }

        public AbnormalityViewModel()
        {
            // The list is ordered by ItemText rather than ItemCode, so the displayed order follows
            // the text under the current culture, not the code numbering.
            Reasons = new List<BaseModel>()
            {
                new BaseModel{ItemCode = "AB001",ItemText = "อุบัติเหตุ" },
                new BaseModel{ItemCode = "AB002",ItemText = "รถเสีย" },
                new BaseModel{ItemCode = "AB003",ItemText = "ยกเลิก" }
            }.OrderBy(c => c.ItemText).ToList();

        }
    }
}

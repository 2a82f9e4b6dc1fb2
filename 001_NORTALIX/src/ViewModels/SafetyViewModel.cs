using System.Collections.Generic;
using System.Linq;

using NORTALIX.Models;
using NORTALIX.Services;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The truck safety checklist a driver goes through to accept a shipment.
    /// </summary>
    public class SafetyViewModel : BaseViewModel
    {
        public DriverShipmentModel Shipment { get; }

        public List<CheckListModel> CheckList { get; }

        public SafetyViewModel(DriverShipmentModel shipment)
        {
            Shipment = shipment;
            CheckList = new SafetyService().GetCheckList().ToList();
        }
    }
}

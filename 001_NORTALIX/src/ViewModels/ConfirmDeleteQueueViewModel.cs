namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The CDAS booking the driver is asked to cancel.
    /// </summary>
    public class ConfirmDeleteQueueViewModel : BaseViewModel
    {
        public string ShipmentNo { get; }

        public string PlantNo { get; }

        public ConfirmDeleteQueueViewModel(string shipmentNo, string plantNo)
        {
            ShipmentNo = shipmentNo;
            PlantNo = plantNo;
        }
    }
}

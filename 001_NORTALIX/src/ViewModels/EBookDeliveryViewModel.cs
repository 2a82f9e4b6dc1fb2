namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The e-book page's texts (Resources); the page keeps its fields in its entries.
    /// </summary>
    public class EBookDeliveryViewModel : BaseViewModel
    {
    }
}

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The SmartQ and CDAS booking-detail pages: their texts only.
    /// </summary>
    public class ViewSmartQDetailViewModel : BaseViewModel
    {
        public ViewSmartQDetailViewModel()
        {
        }
    }
}

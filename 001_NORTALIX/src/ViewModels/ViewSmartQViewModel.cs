namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The SmartQ booking page: its texts only.
    /// </summary>
    public class ViewSmartQViewModel : BaseViewModel
    {
        public ViewSmartQViewModel()
        {
        }
    }
}

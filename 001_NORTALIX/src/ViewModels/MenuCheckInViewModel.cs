namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The check-in tab: its texts only.
    /// </summary>
    public class MenuCheckInViewModel : BaseViewModel
    {
        public MenuCheckInViewModel()
        {
        }
    }
}

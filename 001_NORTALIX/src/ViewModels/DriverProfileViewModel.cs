using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The profile page's data: the signed-in driver as the last login returned it.
    /// </summary>
    public class DriverProfileViewModel : BaseViewModel
    {
        public UserLoginModel UserInfo { get; set; }

        public DriverProfileViewModel()
        {
            UserInfo = App.GetApplicationProperty(App.UserInfo) as UserLoginModel ?? new UserLoginModel();
        }
    }
}

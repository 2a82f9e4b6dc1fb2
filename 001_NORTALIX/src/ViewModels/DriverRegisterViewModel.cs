using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The profile shown on the register page: the signed-in user's when there is one.
    /// </summary>
    public class DriverRegisterViewModel : BaseViewModel
    {
        public UserLoginModel UserInfo { get; set; }

        public DriverRegisterViewModel()
        {
            UserInfo = App.GetApplicationProperty(App.UserInfo) as UserLoginModel ?? new UserLoginModel();
        }
    }
}

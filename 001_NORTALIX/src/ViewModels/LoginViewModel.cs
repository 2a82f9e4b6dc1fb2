namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The login and splash pages' texts and connection state; the page makes a new one when the
    /// language changes.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
    }
}

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The register page's texts.
    /// </summary>
    public class RegisterViewModel : BaseViewModel
    {
    }
}

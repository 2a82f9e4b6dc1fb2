namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The map page, which hands the point to the phone's browser.
    /// </summary>
    public class ViewMapViewModel : BaseViewModel
    {
    }
}

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// The video trailer's binding context; the trailer is a web page and needs no texts.
    /// </summary>
    public class VideoTrailerDialogViewModel : BaseViewModel
    {
    }
}

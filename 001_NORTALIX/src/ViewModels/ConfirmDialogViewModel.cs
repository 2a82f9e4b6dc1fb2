/*
 * Holds a dialog's title and message; each setter goes through SetProperty, which raises
 * PropertyChanged only when the new text differs from the old.
 */
namespace NORTALIX.ViewModels
{
    public class ConfirmDialogViewModel : BaseViewModel
    {
        string _dialogTitle;
        string _confirmMessage;

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set { SetProperty(ref _dialogTitle, value); }
        }

        public string ConfirmMessage
        {
            get { return _confirmMessage; }
            set { SetProperty(ref _confirmMessage, value); }
        }
    }
}

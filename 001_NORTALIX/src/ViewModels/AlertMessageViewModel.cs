/*
 * Carries an alert's message, identifier and description as plain properties.
 */
namespace NORTALIX.ViewModels
{
    public class AlertMessageViewModel : BaseViewModel
    {
        public string AlertMessage { get; set; }
        public string AlertId { get; set; }
        public string Description { get; set; }
    }
}

/*
 * Empty view model with only a parameterless constructor and no state or commands.
 */
using Xamarin.Forms;
using Newtonsoft.Json;
using NORTALIX.Models;

namespace NORTALIX.ViewModels
{
    public class SummaryReportViewModel : BaseViewModel
    {
        

        public SummaryReportViewModel()
        {
            
        }
    }
}

using Xamarin.Forms;

namespace NORTALIX.Views
{
    /// <summary>
    /// The driver's hub, opened after login and after each step of a shipment: a tab for each page
    /// that needs no shipment, and toolbar entries for the pages that act on the active shipment.
    /// </summary>
    public class DriverHome : TabbedPage
    {
        public DriverHome()
        {
            Title = Settings.DriverName;
            Children.Add(new Shipment(Navigation));
        }
    }
}

/*
 * Shows a driver report in a web view. The constructor binds the view model, clears cookies
 * through a platform service, and then loads the report page for the stored driver license. The
 * navigation events show a loading label while a page loads and hide it when loading ends.
 */
using NORTALIX.Crosses;
using NORTALIX.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SummaryReport : ContentPage
    {
        public SummaryReportViewModel summaryReportVM;

        public SummaryReport()
        {
            InitializeComponent();
            summaryReportVM = new SummaryReportViewModel();
            BindingContext = summaryReportVM;

            DependencyService.Get<ICookiesManager>().Clear();
            // The address is built by plain concatenation, so BaseURL must already end with a path
            // separator.
            webChart.Source = Settings.BaseURL + "driverrpt.html?id=" + Settings.DriverLicense ;
            webChart.Reload();
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            labelLoading.IsVisible = true;
        }
        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            labelLoading.IsVisible = false;
        }

        protected override bool OnBackButtonPressed()
        {
            Navigation.PopAsync(true);
            return base.OnBackButtonPressed();
        }
    }
}

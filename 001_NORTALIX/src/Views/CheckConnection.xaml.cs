/*
 * Code-behind for a StackLayout whose content is defined entirely in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NORTALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckConnection : StackLayout
    {
        public CheckConnection()
        {
            // Builds the children declared in the XAML markup.
            InitializeComponent();
        }
    }
}

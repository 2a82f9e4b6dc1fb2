// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity: it holds the Forms
// application, starts it and follows the activity's life (start, sleep, resume, back key).
using Android.OS;
using Android.StandIn;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Xamarin.Forms.Application application;
        bool started;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Sets the application the activity shows; its MainPage goes on the screen.
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            this.application = application;
            Xamarin.Forms.Application.Current = application;
            Screen.Refresh();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started)
            {
                started = true;
                application?.SendStart();
            }
            else
            {
                application?.SendResume();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        /// <summary>
        /// The page on top (the top modal page, else the main page) handles the back key first;
        /// when it does not, the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            if (main != null)
            {
                var root = main.Navigation.ModalStack.Count > 0 ? main.Navigation.ModalStack[main.Navigation.ModalStack.Count - 1] : main;
                if (root.SendBackButtonPressed())
                    return;
                if (root != main)
                {
                    root.Navigation.PopModalAsync();
                    return;
                }
            }
            base.OnBackPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }
}

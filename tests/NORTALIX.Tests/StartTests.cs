/*
 * Start-up tests that launch the app through a Phone object and check where it lands. The cases
 * cover the login page with no stored user, the update dialog when the stored app version differs,
 * the seeded driver's sign-in, a relaunch that signs in by itself, and a wrong password. Each test
 * waits for pages or popups with the Phone.WaitFor helpers and reads UI values through Phone.Ui.
 * The Phone is disposed by its using block when the test ends.
 */
using System.Linq;
using Android.StandIn;
using NORTALIX.Droid;
using NORTALIX.Models;
using NORTALIX.Views;
using NORTALIX.Views.Popups;
using Xamarin.Forms;
using Xunit;

namespace NORTALIX.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithNoStoredUserShowsLoginWithTheLocationServiceRunning()
        {
            using (new Phone().Start())
            {
                var login = Phone.WaitFor<Login>();
                // The login page can appear before the location service exists, so the test waits
                // for it rather than checking it once.
                Phone.WaitUntil(() => ServiceActivity.Current.LocationService != null, "the location service never started");
                // With no stored user, the language setting reads "EN".
                Assert.Equal("EN", Phone.Ui(() => Settings.Language));
                // The test takes the first Button found when walking the login page as the login
                // button, so it depends on that button coming first.
                Assert.Equal("Log in", Phone.Ui(() => Elements.Walk(login).OfType<Button>().First().Text));
            }
        }

        [Fact]
        public void AServerVersionUnlikeThePackagesAsksForTheUpdateAndClosesTheApp()
        {
            using (var phone = new Phone())
            {
                // The version is written under the store's lock and before Start, so the start-up
                // check sees "9.9.9" instead of the package's version.
                lock (phone.Store)
                    phone.Store.AppVersion = "9.9.9";
                phone.Start();
                var dialog = Phone.WaitForPopup<ConfirmDialog>();
                Assert.Equal("Please update your NORTALIX mobile application version to start using", Phone.Find<Label>(dialog, "lblConfirmMsg").Text);
                Phone.Click(Phone.Find<Button>(dialog, "btnConfirmYes"));
                // Confirming the dialog ends the app, and the app-store page URI has been opened
                // by then.
                Phone.WaitUntil(() => ActivityHost.Ended, "the app did not close");
                Assert.Contains("market://details?id=com.torrelix.drivel.th", Screen.OpenedUris);
            }
        }

        [Fact]
        public void TheSeededDriverSignsInToDriverHomeAndTheNextStartSignsInByItself()
        {
            using (var phone = new Phone().Start())
            {
                var login = Phone.WaitFor<Login>();
                Phone.Ui(() =>
                {
                    login.FindByName<Entry>("txtUserName").Text = "driver01";
                    login.FindByName<Entry>("txtPassword").Text = "pass1234";
                });
                // This is the same first-button lookup used to find the login button in the first
                // test.
                Phone.Click(Phone.Ui(() => Elements.Walk(login).OfType<Button>().First()));
                Phone.WaitFor<DriverHome>();
                Assert.Equal("DL10001", Phone.Ui(() => Settings.DriverLicense));
                Assert.Equal("70-1234", Phone.Ui(() => Settings.TruckLicense));
                // The application property under App.UserInfo holds the signed-in UserLoginModel.
                Assert.Equal("DRIVER", ((UserLoginModel)Phone.Ui(() => App.GetApplicationProperty(App.UserInfo))).UserType);

                // The first Application is kept so the wait below can tell that a second start
                // really replaced it.
                var first = Application.Current;
                Launcher.Launcher.Start();
                // On the second start, the stored user skips the login page, and the top page's
                // parent is a DriverHome.
                Phone.WaitUntil(() => Application.Current != first && Screen.TopPage?.Parent is DriverHome, "the second start did not sign in");
            }
        }

        [Fact]
        public void AWrongPasswordShowsTheErrorText()
        {
            using (new Phone().Start())
            {
                var login = Phone.WaitFor<Login>();
                Phone.Ui(() =>
                {
                    login.FindByName<Entry>("txtUserName").Text = "driver01";
                    login.FindByName<Entry>("txtPassword").Text = "wrong";
                });
                Phone.Click(Phone.Ui(() => Elements.Walk(login).OfType<Button>().First()));
                // The error text is set asynchronously after the click, so the test polls until it
                // appears.
                Phone.WaitUntil(() => login.FindByName<Label>("lblError").Text == "Incorrect user name or password", "no error text");
                // After a failed sign-in, Login is still the top page.
                Assert.IsType<Login>(Phone.Ui(() => Screen.TopPage));
            }
        }
    }
}

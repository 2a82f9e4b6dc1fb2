using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using DRIVEL.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NORTALIX.ViewModels
{
    /// <summary>
    /// Base of the view models: change notification, the texts of the chosen language and the
    /// connection and screen values the pages bind.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Texts in the language chosen at login: English, or the other language of this build.
        /// </summary>
        public LanguageResources Resources { get; } = new LanguageResources("NORTALIX.Resources.ConfirmOrigin" + (string.IsNullOrEmpty(Settings.Language) ? "EN" : Settings.Language));

        public BaseViewModel()
        {
            Connectivity.ConnectivityChanged += (sender, e) =>
            {
                OnPropertyChanged(nameof(IsNotConnected));
                OnPropertyChanged(nameof(IsHideWhenNotConnected));
            };
        }

        public bool IsNotConnected => Connectivity.NetworkAccess != NetworkAccess.Internet;

        public bool IsHideWhenNotConnected => !IsNotConnected;

        public string TextNotConnect => Resources["TextNotConnect"];

        public double DeviceHeight => Device.Info.ScaledScreenSize.Height;

        public double DeviceWidth => Device.Info.ScaledScreenSize.Width;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

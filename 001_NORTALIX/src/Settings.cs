/*
 * Persistent app values are kept through Plugin.Settings. Each property reads and writes under its
 * own name as the key, so renaming a property changes the key, and earlier stored values are no
 * longer found. Unset entries fall back to an empty string, 0, or false. The plain static fields
 * at the end are not stored: they start from their initial values each time the process runs, and
 * any code can reassign them.
 */
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;

namespace NORTALIX
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// This is an expression-bodied property, so every read or write fetches
        /// CrossSettings.Current again, and the class holds no instance of its own.
        /// </summary>
        private static ISettings AppSettings =>
          Plugin.Settings.CrossSettings.Current;

        public static string UserName
        {
            // nameof(UserName) yields the key "UserName". A user who has never been saved reads
            // back as string.Empty, not null, so callers check for emptiness.
            get => AppSettings.GetValueOrDefault(nameof(UserName), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(UserName), value);
        }

        public static string Password
        {
            // Kept like any other string setting; this code passes the value to AddOrUpdateValue
            // exactly as given.
            get => AppSettings.GetValueOrDefault(nameof(Password), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Password), value);
        }

        public static string Language
        {
            get => AppSettings.GetValueOrDefault(nameof(Language), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(Language), value);
        }

        public static string OVLanguage
        {
            get => AppSettings.GetValueOrDefault(nameof(OVLanguage), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(OVLanguage), value);
        }

        public static string BearerToken
        {
            get => AppSettings.GetValueOrDefault(nameof(BearerToken), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(BearerToken), value);
        }
        public static string TruckLicense
        {
            get => AppSettings.GetValueOrDefault(nameof(TruckLicense), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(TruckLicense), value);
        }
        public static string TruckType
        {
            get => AppSettings.GetValueOrDefault(nameof(TruckType), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(TruckType), value);
        }
        public static string DriverLicense
        {
            get => AppSettings.GetValueOrDefault(nameof(DriverLicense), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DriverLicense), value);
        }
        public static string DriverName
        {
            get => AppSettings.GetValueOrDefault(nameof(DriverName), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DriverName), value);
        }
        public static string DeviceID
        {
            get => AppSettings.GetValueOrDefault(nameof(DeviceID), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DeviceID), value);
        }
        public static double Latitude
        {
            get => AppSettings.GetValueOrDefault(nameof(Latitude), Convert.ToDouble(0));
            set => AppSettings.AddOrUpdateValue(nameof(Latitude), value);
        }
        public static double Longitude
        {
            get => AppSettings.GetValueOrDefault(nameof(Longitude), Convert.ToDouble(0));
            set => AppSettings.AddOrUpdateValue(nameof(Longitude), value);
        }
        public static double LastSpeed
        {
            get => AppSettings.GetValueOrDefault(nameof(LastSpeed), Convert.ToDouble(0));
            set => AppSettings.AddOrUpdateValue(nameof(LastSpeed), value);
        }
        public static double CheckInDistance
        {
            get => AppSettings.GetValueOrDefault(nameof(CheckInDistance), Convert.ToDouble(0));
            set => AppSettings.AddOrUpdateValue(nameof(CheckInDistance), value);
        }
        public static int SetLocationChange
        {
            // An int setting with default 0, stored separately from the double settings under its
            // own key.
            get => AppSettings.GetValueOrDefault(nameof(SetLocationChange), 0);
            set => AppSettings.AddOrUpdateValue(nameof(SetLocationChange), value);
        }
        public static bool IsDriverReject
        {
            // bool.Parse("False") is evaluated on every read and gives false, so an unset
            // IsDriverReject reads as false.
            get => AppSettings.GetValueOrDefault(nameof(IsDriverReject), bool.Parse("False"));
            set => AppSettings.AddOrUpdateValue(nameof(IsDriverReject), value);
        }
        /// <summary>
        /// This follows the same pattern on one line. The value is a plain string, so whatever
        /// format is written here is the format read back.
        /// </summary>
        public static string LastVideoPlay { get => AppSettings.GetValueOrDefault(nameof(LastVideoPlay), string.Empty); set => AppSettings.AddOrUpdateValue(nameof(LastVideoPlay), value); }

        /// <summary>
        /// Stored as a string rather than a date, so parsing and comparing it is left to the code
        /// that reads it.
        /// </summary>
        public static string SafetyCheckDate { get => AppSettings.GetValueOrDefault(nameof(SafetyCheckDate), string.Empty); set => AppSettings.AddOrUpdateValue(nameof(SafetyCheckDate), value); }
        public static double CheckInSwitching
        {
            get => AppSettings.GetValueOrDefault(nameof(CheckInSwitching), Convert.ToDouble(0));
            set => AppSettings.AddOrUpdateValue(nameof(CheckInSwitching), value);
        }
        public static string DeliveryNoteOffline
        {
            get => AppSettings.GetValueOrDefault(nameof(DeliveryNoteOffline), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DeliveryNoteOffline), value);
        }
        public static string DeliveryNo
        {
            get => AppSettings.GetValueOrDefault(nameof(DeliveryNo), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(DeliveryNo), value);
        }
        public static string SignatureOffline
        {
            get => AppSettings.GetValueOrDefault(nameof(SignatureOffline), string.Empty);
            set => AppSettings.AddOrUpdateValue(nameof(SignatureOffline), value);
        }

        /// <summary>
        /// Public static fields, not settings, so assignments to them last only as long as the
        /// running process.
        /// </summary>
        public static string BaseURL = "https://app-service.example/drvapi16/";
        public static string BaseWebURL = "https://app-service.example/webapi/";

        public static string SystemID = "YOUR_SYSTEM_ID";

        //safety service
        public static string SafetyURL = "https://safety-host.example/drvapi8/";

        //mapAPI
        public static string HereMapAppId = "YOUR_HERE_APP_ID";
        public static string HereMapAppCode = "YOUR_HERE_APP_CODE";
        public static string HereMapApiKey = "YOUR_HERE_API_KEY";
        /// <summary>
        /// Base address for the HERE reverse-geocoding service, used alongside the three HERE
        /// values above.
        /// </summary>
        public static string HereUrl = "https://reverse.geocoder.ls.hereapi.com/";
    }
}

/*
 * Exposes each stored value as a static string property whose getter and setter pass the
 * property's own name, through CallerMemberName, as the storage key. Every read and write goes
 * straight to CrossSettings.Current with nothing cached. Renaming a property therefore leaves the
 * values stored under its old name out of reach.
 */
using System.Runtime.CompilerServices;
using CALVIRIX.Models;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace CALVIRIX.Helpers
{
    /// <summary>
    /// The app's stored values. Each is a string kept by Plugin.Settings under its own name, empty
    /// until first set.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Looked up on each use rather than held in a field.
        /// </summary>
        private static ISettings AppSettings => CrossSettings.Current;

        /// <summary>
        /// Email below derives from this value again on every read.
        /// </summary>
        public static string UserName { get => Get(); set => Set(value); }
        public static string Code { get => Get(); set => Set(value); }
        public static string Role { get => Get(); set => Set(value); }
        public static string Name { get => Get(); set => Set(value); }
        public static string Profile { get => Get(); set => Set(value); }
        public static string EmpRoleModel { get => Get(); set => Set(value); }
        public static string DevMode { get => Get(); set => Set(value); }
        public static string FirebaseTopics { get => Get(); set => Set(value); }
        public static string FCM { get => Get(); set => Set(value); }
        public static string Lang { get => Get(); set => Set(value); }
        public static string SerectKey { get => Get(); set => Set(value); }
        public static string LogLevel { get => Get(); set => Set(value); }
        public static string ShowAllIcon { get => Get(); set => Set(value); }
        public static string ShowDynamicNotify { get => Get(); set => Set(value); }
        public static string ObjectParameter { get => Get(); set => Set(value); }
        public static string StdTimeTable { get => Get(); set => Set(value); }
        public static string TermCalendar { get => Get(); set => Set(value); }
        public static string AcadCareer { get => Get(); set => Set(value); }
        public static string REQ_NBR { get => Get(); set => Set(value); }
        public static string REFLECTION_TITLE { get => Get(); set => Set(value); }
        public static string REFLECTION_DATE { get => Get(); set => Set(value); }
        public static string TRANSFER_DISCUSSION { get => Get(); set => Set(value); }
        public static string CURRENT_PROCESSING_SWITCH { get => Get(); set => Set(value); }

        /// <summary>
        /// The user's e-mail, derived from the user name as UserHash derives it.
        /// </summary>
        public static string Email => new UserHash(UserName).Email;

        /// <summary>
        /// A key that has never been written reads as the empty string.
        /// </summary>
        private static string Get([CallerMemberName] string key = null)
        {
            return AppSettings.GetValueOrDefault(key, string.Empty);
        }

        /// <summary>
        /// Overwrites any earlier value under the same key. This class has no removal, so clearing
        /// a value means storing an empty string.
        /// </summary>
        private static void Set(string value, [CallerMemberName] string key = null)
        {
            AppSettings.AddOrUpdateValue(key, value);
        }
    }
}

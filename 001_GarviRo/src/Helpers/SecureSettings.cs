using System.Threading.Tasks;
using Xamarin.Essentials;

namespace GarviRo.Helpers
{
    /// <summary>
    /// Values kept in the phone's secure storage (the saved sign-in e-mail and password).
    /// </summary>
    public static class SecureSettings
    {
        /// <summary>
        /// The value saved under key, or null when there is none.
        /// </summary>
        public static Task<string> GetValue(string key)
        {
            return SecureStorage.GetAsync(key);
        }

        public static Task SaveValue(string key, string value)
        {
            return SecureStorage.SetAsync(key, value);
        }

        public static void RemoveAllData()
        {
            SecureStorage.RemoveAll();
        }
    }
}

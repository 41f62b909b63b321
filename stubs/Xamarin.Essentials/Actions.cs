// Stand-in for Xamarin.Essentials' actions that leave the app (browser, dialer, mail, map) and for the
// phone's location: on the stand-in phone they show on its screen.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.StandIn;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1,
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// Unlike Xamarin.Essentials, launchMode is ignored and no browser opens; the absolute URI
        /// only goes to Phone.Show.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Phone.Show("browser", uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
                throw new ArgumentNullException(nameof(number));
            Phone.Show("dialer", number);
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        /// <summary>
        /// Unlike Xamarin.Essentials, Body is ignored; no composer opens.
        /// </summary>
        public static Task ComposeAsync(EmailMessage message)
        {
            Phone.Show("mail", $"to {string.Join(", ", message.To ?? new List<string>())}" +
                (string.IsNullOrEmpty(message.Subject) ? string.Empty : $": {message.Subject}"));
            return Task.CompletedTask;
        }
    }

    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude)
        {
            Phone.Show("map", FormattableString.Invariant($"{latitude}, {longitude}"));
            return Task.CompletedTask;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5,
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;

        public GeolocationAccuracy DesiredAccuracy { get; }
    }

    public class Placemark
    {
        public string Locality { get; set; }

        public string CountryName { get; set; }
    }

    /// <summary>The stand-in phone stands in one place, in the event's city.</summary>
    public static class Geolocation
    {
        internal const double Latitude = 23.0225;
        internal const double Longitude = 72.5714;

        /// <summary>
        /// Unlike Xamarin.Essentials, which reads the device, both methods return this fixed point
        /// at once and ignore the request.
        /// </summary>
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(new Location(Latitude, Longitude));

        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(new Location(Latitude, Longitude));
    }

    public static class Geocoding
    {
        /// <summary>
        /// Unlike the platform geocoder, this gives one fixed placemark within half a degree of the
        /// fixed point, else none.
        /// </summary>
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(Location location)
        {
            IEnumerable<Placemark> places = Math.Abs(location.Latitude - Geolocation.Latitude) < 0.5 && Math.Abs(location.Longitude - Geolocation.Longitude) < 0.5
                ? new[] { new Placemark { Locality = "Ahmedabad", CountryName = "India" } }
                : new Placemark[0];
            return Task.FromResult(places);
        }
    }
}

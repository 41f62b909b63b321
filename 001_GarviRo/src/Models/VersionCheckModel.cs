/*
 * Describes an app update notice with a default title and message, a mandatory flag, a version
 * string and a download link. The class is internal.
 */
using System;
using Newtonsoft.Json;

namespace GarviRo.Models
{
    class VersionCheckModel
    {
        public string Title { get; set; } = "New Update Available";
        public string Message { get; set; } = "New version of the app is available.Please download to get the best experience.";
        public bool IsMandatory { get; set; }
        public string Version { get; set; }

        [JsonIgnore]
        public System.Version RealVersion
        {
            get
            {
                // Parses Version on every read. A null Version gives 100.0.0, and a malformed
                // string throws. JsonIgnore keeps this property out of JSON.
                return System.Version.Parse(Version ?? "100.0.0");
            }
        }

        public string DownloadLink { get; set; }
    }
}

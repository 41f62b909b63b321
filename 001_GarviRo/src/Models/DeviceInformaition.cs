/*
 * Carries a snapshot of the device and app install: user id, device name, type, idiom, model,
 * platform, OS version, build, version history, network state and host name. Every field except
 * UserId is a string, so values are kept exactly as given, with no parsing or checking.
 */
using System;

namespace GarviRo.Models
{
   public class DeviceInformaition
    {
        public int UserId { get; set; }
        public string Id { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string Idiom { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public string AppBuild { get; set; }
        public string Manufacture { get; set; }
        public string ConnectvitiyType { get; set; }
        public string NetworkAccess { get; set; }
        public string CurrentAppVersion { get; set; }
        public string PreviousVersion { get; set; }
        public string FirstInstalledVersion { get; set; }

        public string HostName { get; set; }
    }
}

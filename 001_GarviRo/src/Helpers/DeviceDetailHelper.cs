/*
 * Collects a snapshot of the device, its operating system, the app's version history, network
 * access and host name into one DeviceInformaition object, which GeneralAPIs.InsertDeviceDetail
 * passes on to the device-details API call.
 */
using GarviRo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Net;
using System;

namespace GarviRo.Helpers
{
    public class DeviceDetailHelper
    {
        /// <summary>
        /// Returns null instead of throwing when any lookup fails, so callers must accept a null
        /// result. An unregistered IDeviceId service only leaves Id null through the
        /// null-conditional, but an exception from any other lookup, such as Dns.GetHostName,
        /// discards the whole object.
        /// </summary>
        public DeviceInformaition DeviceDetail()
        {
            try
            {
                return new DeviceInformaition
                {
                    Id = DependencyService.Get<Interfaces.IDeviceId>()?.GetDeviceId(),
                    DeviceName = DeviceInfo.Name.ToString(),
                    Model = DeviceInfo.Model.ToString(),
                    DeviceType = DeviceInfo.DeviceType.ToString(),
                    Manufacture = DeviceInfo.Manufacturer,

                    Platform = DeviceInfo.Platform.ToString(),
                    Version = DeviceInfo.VersionString,

                    CurrentAppVersion = VersionTracking.CurrentVersion,
                    PreviousVersion = VersionTracking.PreviousVersion,
                    FirstInstalledVersion = VersionTracking.FirstInstalledVersion,

                    ConnectvitiyType = Connectivity.NetworkAccess.ToString(),
                    NetworkAccess = Connectivity.NetworkAccess.ToString(),

                    HostName = Dns.GetHostName(),
                    AppBuild = VersionTracking.CurrentBuild,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

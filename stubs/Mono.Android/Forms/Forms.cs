// Stand-in for Xamarin.Forms.Platform.Android's Forms and FormsMaterial (namespace Xamarin.Forms): Init makes
// the phone's UI thread and gives Xamarin.Forms the Android platform services, system styles, property store
// and renderers, so Forms runs as it does on a phone.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static string[] flags = new string[0];
        private static bool flagsSet;

        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags)
        {
            // An activity created again in the same process (after Back closed it) sets them again: kept as they are.
            if (flagsSet)
                return;
            flagsSet = true;
            if (IsInitialized)
                throw new InvalidOperationException("SetFlags must be called before Init");
            Forms.flags = flags ?? new string[0];
        }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            UiThread.Start();
            InFlight.Listen();
            if (!IsInitialized)
            {
                Device.SetFlags(new List<string>(flags));
                Device.PlatformServices = new AndroidPlatformServices();
                Device.Info = new PhoneDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                DependencyService.Register<IDeserializer, PropertiesDeserializer>();
                IsInitialized = true;
            }
            RendererRegistry.ScanLoadedAssemblies();
            PhoneScreen.Create(activity);
        }
    }

    public static class FormsMaterial
    {
        /// <summary>The Material visual draws with the same (stand-in) renderers as the default one.</summary>
        public static void Init(global::Android.Content.Context context, global::Android.OS.Bundle bundle)
        {
        }
    }
}

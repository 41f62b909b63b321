/*
 * Keeps a view above the on-screen keyboard on the given page. On iOS it listens for keyboard
 * notifications while the page is visible and moves the view up by the reported keyboard height.
 * On Android it switches the app's soft input mode to Resize while the page is shown and back to
 * Pan when the page goes.
 */
using GarviRo.Interfaces;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace GarviRo.Helpers
{
    class KeyBoardHelper
    {
        /// <summary>
        /// The new instance is not stored; the page's Appearing and Disappearing subscriptions hold
        /// it for as long as the page lives.
        /// </summary>
        public static void SetKeyBoardHelper(Page page, View view)
        {
            new KeyBoardHelper(page, view);
        }
        readonly IKeyboardNotifications keyboardNotifications;
        readonly Page _Page;
        readonly View _View;
        private KeyBoardHelper(Page page, View view)
        {
            _Page = page;
            _View = view;
            _Page.Appearing += Page_Appearing;
            _Page.Disappearing += Page_Disappearing;
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Fetched only on iOS; the other handlers use it only behind the same platform
                // check.
                keyboardNotifications = DependencyService.Get<IKeyboardNotifications>();
            }
        }

        private void Page_Disappearing(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {

                keyboardNotifications.KeyboardShowing -= KeyboardNotifications_KeyboardShowing;
                keyboardNotifications.StopListening();
                // The keyboard goes with the page, so the view is moved back down.
                _View.TranslationY = 0;
            }

            // This platform-specific setting affects only Android.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
        }

        private void Page_Appearing(object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                keyboardNotifications.StartListening();
                keyboardNotifications.KeyboardShowing += KeyboardNotifications_KeyboardShowing;
            }
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }

        private void KeyboardNotifications_KeyboardShowing(object sender, System.EventArgs e)
        {

            var arg = e as KeyboardHeightEventArgs;
            Device.BeginInvokeOnMainThread(() =>
            {
                // A negative TranslationY moves the view up, e.g. a keyboard 300 units high lifts
                // it 300 units.
                _View.TranslationY = -arg.Height;
            });
        }
    }
}

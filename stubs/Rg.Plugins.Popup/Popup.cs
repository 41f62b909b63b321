// Stand-in for the Rg.Plugins.Popup package: PopupPage, the popup stack (kept in the phone's Phone.Popups,
// which the phone's screen shows over the page), the INavigation extensions and the Android back-key hook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        /// <summary>A tap outside the popup's content: closes it unless the page says otherwise.</summary>
        public async Task SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                await PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected virtual bool OnBackgroundClicked() => CloseWhenBackgroundIsClicked;

        /// <summary>The back key: false lets it close the popup (Popup.SendBackPressed); a page returns true to keep it open.</summary>
        protected override bool OnBackButtonPressed() => false;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (Phone.Popups)
                    return Phone.Popups.OfType<PopupPage>().ToList();
            }
        }

        /// <summary>
        /// The animate flag is ignored by every method of this class. Pages are added and removed
        /// at once, whereas the package animates them by default.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true) =>
            Device.InvokeOnMainThreadAsync(() =>
            {
                lock (Phone.Popups)
                {
                    if (Phone.Popups.Contains(page))
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                    page.Parent = Application.Current;
                    Phone.Popups.Add(page);
                }
            });

        public Task PopAsync(bool animate = true) =>
            Device.InvokeOnMainThreadAsync(() =>
            {
                lock (Phone.Popups)
                {
                    var top = Phone.Popups.OfType<PopupPage>().LastOrDefault()
                        ?? throw new IndexOutOfRangeException("No Page in PopupStack");
                    Remove(top);
                }
            });

        public Task PopAllAsync(bool animate = true) =>
            Device.InvokeOnMainThreadAsync(() =>
            {
                lock (Phone.Popups)
                {
                    var all = Phone.Popups.OfType<PopupPage>().ToList();
                    if (all.Count == 0)
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    all.ForEach(Remove);
                }
            });

        public Task RemovePageAsync(PopupPage page, bool animate = true) =>
            Device.InvokeOnMainThreadAsync(() =>
            {
                lock (Phone.Popups)
                {
                    if (!Phone.Popups.Contains(page))
                        throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                    Remove(page);
                }
            });

        private static void Remove(PopupPage page)
        {
            Phone.Popups.Remove(page);
            page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation sender, bool animate = true) =>
            PopupNavigation.Instance.PopAsync(animate);

        public static Task PopAllPopupAsync(this INavigation sender, bool animate = true) =>
            PopupNavigation.Instance.PopAllAsync(animate);

        public static Task RemovePopupPageAsync(this INavigation sender, PopupPage page, bool animate = true) =>
            PopupNavigation.Instance.RemovePageAsync(page, animate);
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>The package's Android part.</summary>
    public static class Popup
    {
        /// <summary>
        /// This does nothing here, while the package's Init sets up its Android popup handling.
        /// Popups here exist only as entries in Phone.Popups.
        /// </summary>
        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle)
        {
        }

        /// <summary>
        /// The back key: an open popup gets it first (and closes unless it handles it); otherwise the
        /// activity's own handler runs. True when a popup took it.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var top = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (top == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!top.SendBackButtonPressed())
                _ = PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}

/*
 * Base page that runs LoadDataAsync on appearing until one load completes. Each visit gets a fresh
 * CancellationTokenSource, which is cancelled when the page disappears. Every page except
 * LandingPage gets a home toolbar button. The hardware back button on a root page returns to the
 * landing page.
 */
using GarviRo.Views;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GarviRo.Helpers
{
    public abstract class BaseContentPage : ContentPage
    {
        internal bool IsFirstTime = true;
        /// <summary>
        /// Replaced in SetAppearing and cancelled in OnDisappearing, so OnDisappearing relies on an
        /// appearing having run first to find a source.
        /// </summary>
        protected CancellationTokenSource TokenSource;

        public BaseContentPage()
        {
            if (!GetType().Equals(typeof(LandingPage)))
                ToolbarItems.Add(new ToolbarItem
                {
                    Icon = new FileImageSource { File = "Home1.png" },
                    Order = ToolbarItemOrder.Primary,
                    Command = new Command(async () =>
                    {
                        try
                        {
                            IsBusy = true;
                            await DrawerPage.SetMainPageAsLandingPage();
                        }
                        catch (Exception ee)
                        {
                            ee.TrackError();
                        }
                        finally { IsBusy = false; }
                    }),
                }
                );
        }

        public static event EventHandler<bool> OnResumeChanged;

        internal void SetAppearing()
        {

            TokenSource = new CancellationTokenSource();
            // IsFirstTime turns false only after a load runs to completion, so a faulted or
            // cancelled load, or a null task, is tried again on the next appearing.
            if (IsFirstTime)
            {
                // The root page of the navigation stack is passed as the sender.
                OnResumeChanged?.Invoke(Navigation?.NavigationStack?.FirstOrDefault(), true);
                LoadDataAsync()?.
                                ContinueWith((_) =>
                                {
                                    Device.BeginInvokeOnMainThread(() => IsFirstTime = false);

                                }, TaskContinuationOptions.OnlyOnRanToCompletion);
            }

        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            SetAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            OnResumeChanged?.Invoke(Navigation?.NavigationStack?.FirstOrDefault(), false);
            TokenSource.Cancel();
        }

        protected abstract Task LoadDataAsync();


        protected override bool OnBackButtonPressed()
        {
            // With fewer than two pages there is nothing to pop. The press goes to the landing
            // page, and returning true stops the default back handling.
            if (Navigation.NavigationStack.Count < 2)
            {
                DrawerPage.SetMainPageAsLandingPage();
                return true;
            }
            else

                return base.OnBackButtonPressed();
        }


    }
}

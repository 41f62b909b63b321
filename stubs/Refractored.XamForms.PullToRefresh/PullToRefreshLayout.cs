// Stand-in for the Refractored.XamForms.PullToRefresh package: a ContentView whose pull runs RefreshCommand
// while IsRefreshing shows the spinner; the phone's screen pulls it with `refresh N`.
using System.Windows.Input;
using Xamarin.Forms;

namespace Refractored.XamForms.PullToRefresh
{
    public class PullToRefreshLayout : ContentView
    {
        public static readonly BindableProperty IsPullToRefreshEnabledProperty =
            BindableProperty.Create(nameof(IsPullToRefreshEnabled), typeof(bool), typeof(PullToRefreshLayout), true);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(PullToRefreshLayout), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(PullToRefreshLayout));

        public static readonly BindableProperty RefreshColorProperty =
            BindableProperty.Create(nameof(RefreshColor), typeof(Color), typeof(PullToRefreshLayout), Color.Default);

        public bool IsPullToRefreshEnabled
        {
            get => (bool)GetValue(IsPullToRefreshEnabledProperty);
            set => SetValue(IsPullToRefreshEnabledProperty, value);
        }

        public bool IsRefreshing
        {
            get => (bool)GetValue(IsRefreshingProperty);
            set => SetValue(IsRefreshingProperty, value);
        }

        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        public Color RefreshColor
        {
            get => (Color)GetValue(RefreshColorProperty);
            set => SetValue(RefreshColorProperty, value);
        }

        /// <summary>The user's pull: starts refreshing and runs the command, as the native layout does.</summary>
        public bool Pull()
        {
            if (!IsPullToRefreshEnabled || IsRefreshing || RefreshCommand?.CanExecute(null) != true)
                return false;
            // IsRefreshing stays true until the bound code sets it back to false, as with the
            // native layout. RefreshColor is stored but no spinner is drawn with it here.
            IsRefreshing = true;
            RefreshCommand.Execute(null);
            return true;
        }
    }
}

namespace Refractored.XamForms.PullToRefresh.Droid
{
    /// <summary>The package's Android part.</summary>
    public static class PullToRefreshLayoutRenderer
    {
        public static void Init()
        {
        }
    }
}

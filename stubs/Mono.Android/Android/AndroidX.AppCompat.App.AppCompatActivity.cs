// Stand-in for AndroidX.AppCompat.App.AppCompatActivity and the native views renderers work on
// (part of the Mono.Android stand-in).
using System;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public event EventHandler Click;

        public event EventHandler<LongClickEventArgs> LongClick;

        /// <summary>The phone's touch: a tap raises Click; true when something listened.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>The phone's long press: raises LongClick; true when something listened.</summary>
        public bool PerformLongClick()
        {
            LongClick?.Invoke(this, new LongClickEventArgs(true));
            return LongClick != null;
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) => Handled = handled;

            public bool Handled { get; set; }
        }
    }
}

namespace Android.Widget
{
    public class ListView : Android.Views.View
    {
        public ListView(Android.Content.Context context) : base(context)
        {
        }
    }
}

/*
 * Renders every Xamarin.Forms ListView on Android with its vertical scroll bar turned off on the
 * native list.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ListView), typeof(GarviRo.Droid.CustomRenderers.ScrollBarHiddenListViewRenderer))]

namespace GarviRo.Droid.CustomRenderers
{
    class ScrollBarHiddenListViewRenderer : ListViewRenderer
    {
        public ScrollBarHiddenListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            // The native control comes from the base call, so it is checked before use.
            if (Control != null)
            {
                Control.VerticalScrollBarEnabled = false;
            }
        }
    }
}

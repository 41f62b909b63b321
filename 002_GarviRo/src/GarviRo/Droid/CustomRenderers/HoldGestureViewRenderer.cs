/*
 * Android renderer for HoldGestureView: while an element is attached, it listens to the native
 * view's LongClick and forwards each long press to that element's RaiseLongClick.
 */
using Android.Content;
using GarviRo.CustomRenderers;
using GarviRo.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(HoldGestureView), typeof(HoldGestureViewRenderer))]
namespace GarviRo.Droid.CustomRenderers
{
    /// <summary>
    /// A long press on the native view raises the HoldGestureView's long click.
    /// </summary>
    public class HoldGestureViewRenderer : VisualElementRenderer<HoldGestureView>
    {
        public HoldGestureViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HoldGestureView> e)
        {
            base.OnElementChanged(e);
            // Unsubscribing on the old element first keeps a renderer reused for a new element
            // from handling, and raising, each long press twice.
            if (e.OldElement != null)
            {
                LongClick -= OnLongClick;
            }
            if (e.NewElement != null)
            {
                LongClick += OnLongClick;
            }
        }

        void OnLongClick(object sender, LongClickEventArgs e)
        {
            // Element can be null once the renderer has been detached.
            Element?.RaiseLongClick();
        }
    }
}

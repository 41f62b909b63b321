using System.ComponentModel;
using Xamarin.Forms;

namespace GarviRo.Helpers.ExtraHelpers
{
    /// <summary>
    /// Attached property that hides a Label while its text is empty. True follows every change of
    /// the text; OneTime follows only the first change (the value its binding brings) and then lets
    /// the label be. False attaches nothing.
    /// </summary>
    public static class LabelIsVisibleBehavior
    {
        public enum Mode
        {
            False,
            OneTime,
            True
        }

        public static readonly BindableProperty AttachBehaviorProperty =
            BindableProperty.CreateAttached("AttachBehavior", typeof(Mode), typeof(LabelIsVisibleBehavior), Mode.False, propertyChanged: OnAttachBehaviorChanged);

        public static Mode GetAttachBehavior(BindableObject view)
        {
            return (Mode)view.GetValue(AttachBehaviorProperty);
        }

        public static void SetAttachBehavior(BindableObject view, Mode value)
        {
            view.SetValue(AttachBehaviorProperty, value);
        }

        private static void OnAttachBehaviorChanged(BindableObject view, object oldValue, object newValue)
        {
            if (!(view is Label label))
            {
                return;
            }
            label.PropertyChanged -= Label_PropertyChanged;
            if ((Mode)newValue == Mode.False)
            {
                return;
            }
            SetVisibility(label);
            label.PropertyChanged += Label_PropertyChanged;
        }

        private static void Label_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != Label.TextProperty.PropertyName || !(sender is Label label))
            {
                return;
            }
            SetVisibility(label);
            if (GetAttachBehavior(label) == Mode.OneTime)
            {
                label.PropertyChanged -= Label_PropertyChanged;
            }
        }

        private static void SetVisibility(Label label)
        {
            label.IsVisible = !string.IsNullOrWhiteSpace(label.Text);
        }
    }
}

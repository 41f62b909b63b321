/*
 * Adds an empty-list footer to a ListView through an attached property. Setting AttachBehavior
 * installs a DataTrigger bound to the list's own ItemsSource. When ItemsSource is null, the
 * trigger makes the list visible and runs AddFooterTrigger, which builds a footer through
 * GeneralMethods.CreateHeaderOrFooterStack with the property's value as text. When ItemsSource
 * stops being null, RemoveFooterTrigger clears the footer.
 */
using GarviRo.Helpers;
using Xamarin.Forms;

namespace GarviRo.Helpers
{
public static class ListViewNoRecordBehaviour
    {
        /// <summary>
        /// The default is an empty string, so the changed callback, and with it the trigger, only
        /// runs once a different string is set.
        /// </summary>
        public static readonly BindableProperty AttachBehaviorProperty =
            BindableProperty.CreateAttached("AttachBehavior", typeof(string), typeof(ListViewNoRecordBehaviour), "", propertyChanged: OnAttachBehaviorChanged);

        public static string GetAttachBehavior(BindableObject view)
        {
            return (string)view.GetValue(AttachBehaviorProperty);
        }

        public static void SetAttachBehavior(BindableObject view, string value)
        {
            view.SetValue(AttachBehaviorProperty, value);
        }

        static void OnAttachBehaviorChanged(BindableObject view, object oldValue, object newValue)
        {
            ListView listView = view as ListView;
            // Any element that is not a ListView ignores the property.
            if (listView == null)
            {
                return;
            }

            AttachTrigger(listView, "NoRecord", newValue as string);
        }

        static void AttachTrigger(this ListView listView, string source = "NoRecord", string message = "No Records Found")
        {
            var dataTrigger = new DataTrigger(typeof(ListView))
            {
                Binding = new Binding { Source = listView, Path = "ItemsSource" },
                Value = null,
            };
            // Forcing IsVisible keeps the list, and so its footer, on screen while ItemsSource is
            // null.
            dataTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            dataTrigger.EnterActions.Add(new AddFooterTrigger(source,message));
            dataTrigger.ExitActions.Add(new RemoveFooterTrigger());

            listView.Triggers.Add(dataTrigger);
        }
    }

    public class AddFooterTrigger : TriggerAction<ListView>
    {
        readonly string Source;
        readonly string Text;
        public AddFooterTrigger(string Source = "", string Text = "")
        {
            this.Source = Source;
            this.Text = Text;
        }
        protected override void Invoke(ListView sender)
        {
            GeneralMethods.CreateHeaderOrFooterStack(sender, Source, Text, true);
        }
    }

    public class RemoveFooterTrigger : TriggerAction<ListView>
    {
        protected override void Invoke(ListView sender)
        {
            if (sender == null) return;

            sender.Footer = null;
        }
    }
}

using System;
using System.Linq;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A horizontal list with a selected item: a tap on an item, or setting SelectedItem, selects it
    /// and raises ItemSelected (the day strips of the programme and of my schedule).
    /// </summary>
    public class HorizontalListViewNew : HorizontalListView
    {
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HorizontalListViewNew), null, BindingMode.TwoWay, propertyChanged: SelectedItemChanged);

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        protected override void OnItemViewCreated(object item, View view)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => SelectedItem = item;
            view.GestureRecognizers.Add(tap);
        }

        private static void SelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (HorizontalListViewNew)bindable;
            var index = list.ItemsSource?.Cast<object>().ToList().IndexOf(newValue) ?? -1;
            list.ItemSelected?.Invoke(list, new SelectedItemChangedEventArgs(newValue, index));
        }
    }
}

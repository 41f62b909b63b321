/*
 * Shows ItemsSource as a horizontal row inside a scroll view, and rebuilds every item view
 * whenever the source, the template or the source collection's contents change. ItemsSourceChanged
 * moves the CollectionChanged subscription from the old collection to the new one and then calls
 * BuildItems. BuildItems clears the stack and the item-to-view map before refilling both.
 * Subclasses get each new view through OnItemViewCreated, and GetView reads views back from the
 * same map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace GarviRo.CustomRenderers
{
    /// <summary>
    /// A row of items that scrolls sideways: one view per item of ItemsSource, built from
    /// ItemTemplate with the item as its BindingContext. A collection that reports changes is
    /// followed.
    /// </summary>
    public class HorizontalListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalListView), null, propertyChanged: ItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalListView), null, propertyChanged: (b, o, n) => ((HorizontalListView)b).BuildItems());

        protected readonly StackLayout ItemsStack;
        /// <summary>
        /// Maps each non-null item to its view for GetView. An item listed twice keeps the view of
        /// its first occurrence, because later copies are not added.
        /// </summary>
        private readonly Dictionary<object, View> ItemViews = new Dictionary<object, View>();

        public HorizontalListView()
        {
            ItemsStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            Content = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = ItemsStack
            };
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// The view shown for an item, or null when the item is not in the list.
        /// </summary>
        public object GetView(object item)
        {
            return item != null && ItemViews.TryGetValue(item, out View view) ? view : null;
        }

        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (HorizontalListView)bindable;
            // Unsubscribing from the old collection first stops a replaced collection from still
            // rebuilding this row.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= list.CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += list.CollectionChanged;
            }
            list.BuildItems();
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildItems();
        }

        protected virtual void BuildItems()
        {
            // Every rebuild starts from empty, so a single added item recreates all views.
            // Clearing the map too keeps GetView from returning views that are no longer shown.
            ItemsStack.Children.Clear();
            ItemViews.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                // A DataTemplateSelector picks a template for each item; a plain template is used
                // as it is.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                // A ViewCell is unwrapped to its View. Content that is neither gives that item no
                // view.
                var view = content is ViewCell cell ? cell.View : content as View;
                if (view == null)
                {
                    continue;
                }
                view.BindingContext = item;
                // Runs before the view joins the stack, with its BindingContext already set.
                OnItemViewCreated(item, view);
                if (item != null && !ItemViews.ContainsKey(item))
                {
                    ItemViews.Add(item, view);
                }
                ItemsStack.Children.Add(view);
            }
        }

        protected virtual void OnItemViewCreated(object item, View view)
        {
        }
    }
}

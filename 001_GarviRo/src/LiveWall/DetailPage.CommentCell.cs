/*
 * Builds, in code, the list cell that shows one comment on the detail page. The cell is a grid
 * holding a round avatar, the name, the time and the comment text, all bound to the row's item,
 * plus a dots icon that opens an edit/delete popup frame. Two data triggers tie the visibility of
 * the dots icon and the popup frame to each other. The frame's visibility is also bound two-way to
 * the item's VisibilityOfMenu. The Edit and Delete labels run the page's EditCommentCommand and
 * DeleteCommand, and styles and colours come from LookupResource.
 */
using GarviRo.CustomRenderers;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using CachedImage = FFImageLoading.Forms.CachedImage;

namespace GarviRo.LiveWall
{
    public partial class DetailPage : ContentPage
    {
        /// <summary>
        /// Returns a new cell on each call, so each row gets its own controls, triggers and name
        /// scope; all data comes through bindings against the row's BindingContext.
        /// </summary>
        private ViewCell CreateCommentCell()
        {
            var cell = new ViewCell();

            var grid = new Grid
            {
                RowSpacing = 0,
                Margin = new Thickness(0, 10, 0, 10)
            };
            // Columns are a fixed 50-unit avatar column, a star column for the text and an
            // auto-sized column for the dots icon.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // Rows are name, time, comment text (which takes the remaining height) and a fixed
            // 1-unit bottom row.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var avatar = new CachedImage
            {
                HeightRequest = 40,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                LoadingPlaceholder = ImageSource.FromFile("Group9.png"),
                ErrorPlaceholder = ImageSource.FromFile("Group9.png"),
                Aspect = Aspect.AspectFit
            };
            Grid.SetRow(avatar, 0);
            // Spanning two rows centres the 40×40 avatar beside both the name and the time lines.
            Grid.SetRowSpan(avatar, 2);
            Grid.SetColumn(avatar, 0);
            avatar.SetBinding(CachedImage.SourceProperty, new Binding("ImageSource"));
            // The image is cropped to a circle after loading; the same file serves as both the
            // loading and the error placeholder.
            avatar.Transformations.Add(new CircleTransformation());
            grid.Children.Add(avatar);

            var nameLabel = new Label();
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 1);
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
            // If the key is missing, LookupResource returns null and the cast yields null, so the
            // label keeps its default style.
            nameLabel.Style = (Style)LookupResource("PersonName");
            grid.Children.Add(nameLabel);

            var timeLabel = new Label();
            Grid.SetRow(timeLabel, 1);
            Grid.SetColumn(timeLabel, 1);
            timeLabel.SetBinding(Label.TextProperty, new Binding("Time"));
            timeLabel.Style = (Style)LookupResource("PostedOnStyle");
            grid.Children.Add(timeLabel);

            var commentLabel = new Label();
            Grid.SetRow(commentLabel, 2);
            Grid.SetColumn(commentLabel, 1);
            // The comment text spans the dots column as well, so it can run the full width under
            // the icon.
            Grid.SetColumnSpan(commentLabel, 2);
            commentLabel.SetBinding(Label.TextProperty, new Binding("CommentText"));
            commentLabel.Style = (Style)LookupResource("Comment");
            grid.Children.Add(commentLabel);

            // Created before the dots icon because the icon's trigger binds to this frame's
            // IsVisible.
            var frameMenu = new Frame();

            var dotsContainer = new ContentView
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White
            };
            Grid.SetRow(dotsContainer, 0);
            Grid.SetColumn(dotsContainer, 2);
            Grid.SetRowSpan(dotsContainer, 2);
            // The whole dots area appears only when the item's EditAllowed is true.
            dotsContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("EditAllowed"));

            var editDots = new StorageImage();
            editDots.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("dotsForMenu.png"));
            editDots.HeightRequest = 20;
            editDots.WidthRequest = 20;
            editDots.SetValue(Image.AspectProperty, Aspect.AspectFit);

            // Sets the dots icon visible while the menu frame's IsVisible matches False.
            var dotsTrigger = new DataTrigger(typeof(StorageImage))
            {
                Binding = new Binding("IsVisible", source: frameMenu),
                Value = "False"
            };
            dotsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            editDots.Triggers.Add(dotsTrigger);

            var openMenuTap = new TapGestureRecognizer();
            // Tapping the dots calls OpenMenu, a handler on this page.
            openMenuTap.Tapped += OpenMenu;
            editDots.GestureRecognizers.Add(openMenuTap);

            dotsContainer.Content = editDots;
            grid.Children.Add(dotsContainer);

            Grid.SetRow(frameMenu, 0);
            Grid.SetColumn(frameMenu, 0);
            // Spans all three columns and the first three rows, pinned top-right, so the popup
            // lies over the row's content.
            Grid.SetColumnSpan(frameMenu, 3);
            Grid.SetRowSpan(frameMenu, 3);
            frameMenu.HorizontalOptions = LayoutOptions.End;
            frameMenu.VerticalOptions = LayoutOptions.Start;
            // TwoWay makes visibility changes made on the frame, including those set by its
            // trigger, flow back to the item's VisibilityOfMenu.
            frameMenu.SetBinding(VisualElement.IsVisibleProperty, new Binding("VisibilityOfMenu", BindingMode.TwoWay));
            frameMenu.Padding = new Thickness(5);
            // This key must resolve, because unboxing a null result to Color throws.
            frameMenu.BorderColor = (Color)LookupResource("lightgray");
            frameMenu.CornerRadius = 5f;
            frameMenu.HasShadow = false;

            // Mirrors the dots trigger: the frame is made visible while the dots icon's IsVisible
            // matches False.
            var frameTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("IsVisible", source: editDots),
                Value = "False"
            };
            frameTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            frameMenu.Triggers.Add(frameTrigger);

            var menuGrid = new Grid
            {
                RowSpacing = 5,
                ColumnSpacing = 5
            };
            menuGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            menuGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Widths are in a 1:3 star ratio, so with 100 units free the icons get 25 and the
            // labels 75, less column spacing.
            menuGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

            var editIcon = new StorageImage();
            editIcon.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("editMenuGray.png"));
            Grid.SetRow(editIcon, 0);
            Grid.SetColumn(editIcon, 0);
            menuGrid.Children.Add(editIcon);

            var deleteIcon = new StorageImage();
            deleteIcon.SetValue(StorageImage.SourceProperty, new CustomImageConverter().ConvertFromInvariantString("deleteMenu.png"));
            Grid.SetRow(deleteIcon, 1);
            Grid.SetColumn(deleteIcon, 0);
            menuGrid.Children.Add(deleteIcon);

            var editLabel = new Label
            {
                Text = "Edit",
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(editLabel, 0);
            Grid.SetColumn(editLabel, 1);
            var editTap = new TapGestureRecognizer();
            // The command binding uses the page itself as its source, not the row item.
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("EditCommentCommand", source: this));
            // Binding "." with the grid as source passes the row grid itself as the parameter.
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: grid));
            editLabel.GestureRecognizers.Add(editTap);
            menuGrid.Children.Add(editLabel);

            var deleteLabel = new Label
            {
                Text = "Delete",
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(deleteLabel, 1);
            Grid.SetColumn(deleteLabel, 1);
            var deleteTap = new TapGestureRecognizer();
            deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeleteCommand", source: this));
            // Unlike Edit, Delete passes the menu frame rather than the row grid.
            deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(".", source: frameMenu));
            deleteLabel.GestureRecognizers.Add(deleteTap);
            menuGrid.Children.Add(deleteLabel);

            frameMenu.Content = menuGrid;
            grid.Children.Add(frameMenu);

            // The row gets its own name scope holding frameMenu, so EditCommentCommand finds this
            // row's menu with FindByName.
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);
            ((INameScope)nameScope).RegisterName("frameMenu", frameMenu);

            cell.View = grid;
            return cell;
        }

        /// <summary>
        /// Checks the page's own resources first, then the application's, so a page entry wins over
        /// an application entry with the same key; it returns null when neither has the key.
        /// </summary>
        private object LookupResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The null-conditional covers the case where no current Application exists.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}

/*
 * Builds in code the list cell for one project on ProjectsPage: a ViewCell that holds a framed
 * grid of 7 rows and 3 columns, with bold header labels on gray in column 0 and bound values on
 * white across columns 1–2. The nested template keeps a back-reference to its owning page, so the
 * checkbox and tap recognizers can attach the page's handlers. That reference must be set before
 * LoadDataTemplate runs. Colors and the converter come from FindResource, which tries the page's
 * resources first and the application's second. Each call builds a new tree of views, and item
 * data reaches it only through bindings on the cell's BindingContext.
 */
namespace GarviRo.ProjectsOpportunities.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using GarviRo.CustomRenderers;


    public partial class ProjectsPage : GarviRo.Helpers.BaseContentPage {
        private sealed partial class ProjectItemTemplate {
            /// <summary>
            /// Owning page, dereferenced both when wiring event handlers and in FindResource, so it
            /// must be assigned before LoadDataTemplate is called or a NullReferenceException
            /// follows.
            /// </summary>
            internal ProjectsPage page;

            /// <summary>
            /// Builds the tree from the inside out: labels go into small StackLayouts, the layouts
            /// go into the grid, the grid into the frame, and the frame into the outer StackLayout,
            /// which becomes cell.View. Nothing here sets a BindingContext; every Binding resolves
            /// against whatever item the cell is later given.
            /// </summary>
            internal object LoadDataTemplate() {
                // Read once and shared by every label except requestLabel, which uses a fixed size
                // of 14.
                double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                ViewCell cell = new ViewCell();
                StackLayout cellLayout = new StackLayout();
                Frame frame = new Frame();
                Grid grid = new Grid();
                StorageImage bookmarkImage = new StorageImage();
                StorageImage requestImage = new StorageImage();

                // The scope is attached to the cell itself, so each built cell gets its own scope
                // and the same two names can be registered again in every cell without clashing.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("Bookmark", bookmarkImage);
                // An existing StyleId is kept; only when none is set does the image take its
                // registered name.
                if (bookmarkImage.StyleId == null) {
                    bookmarkImage.StyleId = "Bookmark";
                }
                ((INameScope)nameScope).RegisterName("BookmarkStorageImage", requestImage);
                if (requestImage.StyleId == null) {
                    requestImage.StyleId = "BookmarkStorageImage";
                }

                cellLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                cellLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                // A bottom margin of 20 leaves a gap between consecutive cells in the list.
                cellLayout.Margin = new Thickness(0, 0, 0, 20);

                frame.HasShadow = false;
                frame.BorderColor = Color.LightGray;
                // Gray frame background, zero padding and 1-unit grid spacing work together: the
                // 1-unit gaps between grid children show the frame's gray, which draws the table
                // lines around each white value cell.
                frame.BackgroundColor = Color.LightGray;
                frame.Padding = new Thickness(0);

                grid.ColumnSpacing = 1;
                grid.RowSpacing = 1;
                // Seven Auto rows, one per field (rows 0–6 below), each sized to its content, so a
                // three-line description makes row 2 taller than the others.
                for (int i = 0; i < 7; i++) {
                    grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }
                // Three equal star columns: a header sits in column 0 (one third of the width) and
                // its value spans columns 1–2 (two thirds).
                for (int i = 0; i < 3; i++) {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }

                // Row 0: serial number and selection
                StackLayout indexHeaderLayout = new StackLayout();
                // Every row repeats this pattern: a padded gray header layout in column 0 and a
                // white value layout in column 1 with a column span of 2.
                Grid.SetRow(indexHeaderLayout, 0);
                Grid.SetColumn(indexHeaderLayout, 0);
                indexHeaderLayout.BackgroundColor = Color.LightGray;
                indexHeaderLayout.Padding = new Thickness(10);
                Label indexHeaderLabel = new Label();
                indexHeaderLabel.Text = "Sr.No.";
                indexHeaderLabel.TextColor = Color.Black;
                indexHeaderLabel.FontSize = smallFontSize;
                indexHeaderLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                indexHeaderLabel.VerticalOptions = LayoutOptions.End;
                indexHeaderLabel.FontAttributes = FontAttributes.Bold;
                indexHeaderLayout.Children.Add(indexHeaderLabel);
                grid.Children.Add(indexHeaderLayout);

                StackLayout indexLayout = new StackLayout();
                Grid.SetRow(indexLayout, 0);
                Grid.SetColumn(indexLayout, 1);
                // A span of 2 stretches the value across the remaining two star columns, so it
                // takes two thirds of the width.
                Grid.SetColumnSpan(indexLayout, 2);
                indexLayout.Orientation = StackOrientation.Horizontal;
                indexLayout.BackgroundColor = Color.White;
                Label indexLabel = new Label();
                indexLabel.Margin = new Thickness(10, 0, 0, 0);
                indexLabel.TextColor = Color.Black;
                // Displays the item's RealIndex as the serial number; the binding converts it to
                // its string form for Label.Text.
                indexLabel.SetBinding(Label.TextProperty, new Binding("RealIndex"));
                indexLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                indexLabel.VerticalOptions = LayoutOptions.Center;
                indexLabel.FontAttributes = FontAttributes.Bold;
                indexLabel.FontSize = smallFontSize;
                indexLayout.Children.Add(indexLabel);
                CheckBox selectCheckBox = new CheckBox();
                // End alignment in the horizontal stack pins the checkbox to the right while
                // indexLabel's FillAndExpand takes the remaining width.
                selectCheckBox.HorizontalOptions = LayoutOptions.End;
                selectCheckBox.VerticalOptions = LayoutOptions.Center;
                // The handler fires on every CheckedChanged, including changes pushed in by the
                // IsSelected binding when a cell is bound or recycled. It cannot assume
                // each call comes from a user tap.
                selectCheckBox.CheckedChanged += page.SingleCheckChanged;
                // Two-way, so a tap writes IsSelected back to the item before SingleCheckChanged
                // runs, and GetSelectedIds sees the tick.
                selectCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected", BindingMode.TwoWay));
                indexLayout.Children.Add(selectCheckBox);
                grid.Children.Add(indexLayout);

                // Row 1: country
                StackLayout countryHeaderLayout = new StackLayout();
                Grid.SetRow(countryHeaderLayout, 1);
                Grid.SetColumn(countryHeaderLayout, 0);
                countryHeaderLayout.BackgroundColor = Color.LightGray;
                countryHeaderLayout.Padding = new Thickness(10);
                Label countryHeaderLabel = new Label();
                countryHeaderLabel.Text = "Country";
                countryHeaderLabel.BackgroundColor = Color.LightGray;
                countryHeaderLabel.TextColor = Color.Black;
                countryHeaderLabel.FontSize = smallFontSize;
                countryHeaderLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                countryHeaderLabel.VerticalOptions = LayoutOptions.Center;
                countryHeaderLabel.FontAttributes = FontAttributes.Bold;
                countryHeaderLayout.Children.Add(countryHeaderLabel);
                grid.Children.Add(countryHeaderLayout);

                StackLayout countryLayout = new StackLayout();
                Grid.SetRow(countryLayout, 1);
                Grid.SetColumn(countryLayout, 1);
                Grid.SetColumnSpan(countryLayout, 2);
                countryLayout.Orientation = StackOrientation.Horizontal;
                countryLayout.BackgroundColor = Color.White;
                Label countryLabel = new Label();
                countryLabel.Margin = new Thickness(10, 0, 0, 0);
                // The text color is bound as well as the text, so CountryColors must yield a value
                // that Label.TextColor accepts.
                countryLabel.SetBinding(Label.TextColorProperty, new Binding("CountryColors"));
                countryLabel.SetBinding(Label.TextProperty, new Binding("Country"));
                countryLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                countryLabel.VerticalOptions = LayoutOptions.Center;
                countryLabel.FontAttributes = FontAttributes.Bold;
                countryLabel.FontSize = smallFontSize;
                countryLayout.Children.Add(countryLabel);
                grid.Children.Add(countryLayout);

                // Row 2: project description
                StackLayout descriptionHeaderLayout = new StackLayout();
                Grid.SetRow(descriptionHeaderLayout, 2);
                Grid.SetColumn(descriptionHeaderLayout, 0);
                descriptionHeaderLayout.BackgroundColor = Color.LightGray;
                descriptionHeaderLayout.Padding = new Thickness(10);
                Label descriptionHeaderLabel = new Label();
                descriptionHeaderLabel.Text = "Project Description";
                descriptionHeaderLabel.BackgroundColor = Color.LightGray;
                descriptionHeaderLabel.TextColor = Color.Black;
                descriptionHeaderLabel.FontSize = smallFontSize;
                descriptionHeaderLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                descriptionHeaderLabel.VerticalOptions = LayoutOptions.Center;
                descriptionHeaderLabel.FontAttributes = FontAttributes.Bold;
                descriptionHeaderLayout.Children.Add(descriptionHeaderLabel);
                grid.Children.Add(descriptionHeaderLayout);

                StackLayout descriptionLayout = new StackLayout();
                Grid.SetRow(descriptionLayout, 2);
                Grid.SetColumn(descriptionLayout, 1);
                Grid.SetColumnSpan(descriptionLayout, 2);
                descriptionLayout.Orientation = StackOrientation.Horizontal;
                descriptionLayout.BackgroundColor = Color.White;
                Label descriptionLabel = new Label();
                descriptionLabel.Margin = new Thickness(10, 0, 0, 0);
                // Three lines with tail truncation: longer descriptions are cut at the end of the
                // third line instead of growing the row.
                descriptionLabel.MaxLines = 3;
                descriptionLabel.VerticalOptions = LayoutOptions.Center;
                // The cast throws InvalidCastException if the "gray" resource is not a Color; a
                // key missing from both dictionaries fails inside FindResource.
                descriptionLabel.TextColor = (Color)FindResource("gray");
                descriptionLabel.FontSize = smallFontSize;
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("ProjectDescription"));
                descriptionLabel.LineBreakMode = LineBreakMode.TailTruncation;
                descriptionLayout.Children.Add(descriptionLabel);
                grid.Children.Add(descriptionLayout);

                // Row 3: sectors
                StackLayout sectorsHeaderLayout = new StackLayout();
                Grid.SetRow(sectorsHeaderLayout, 3);
                Grid.SetColumn(sectorsHeaderLayout, 0);
                sectorsHeaderLayout.BackgroundColor = Color.LightGray;
                sectorsHeaderLayout.Padding = new Thickness(10);
                Label sectorsHeaderLabel = new Label();
                sectorsHeaderLabel.Text = "Sectors";
                sectorsHeaderLabel.BackgroundColor = Color.LightGray;
                sectorsHeaderLabel.TextColor = Color.Black;
                sectorsHeaderLabel.FontSize = smallFontSize;
                sectorsHeaderLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                sectorsHeaderLabel.VerticalOptions = LayoutOptions.Center;
                sectorsHeaderLabel.FontAttributes = FontAttributes.Bold;
                sectorsHeaderLayout.Children.Add(sectorsHeaderLabel);
                grid.Children.Add(sectorsHeaderLayout);

                StackLayout sectorsLayout = new StackLayout();
                Grid.SetRow(sectorsLayout, 3);
                Grid.SetColumn(sectorsLayout, 1);
                Grid.SetColumnSpan(sectorsLayout, 2);
                sectorsLayout.Orientation = StackOrientation.Horizontal;
                sectorsLayout.BackgroundColor = Color.White;
                Label sectorsLabel = new Label();
                sectorsLabel.Margin = new Thickness(10, 0, 0, 0);
                sectorsLabel.TextColor = (Color)FindResource("gray");
                // A single line with tail truncation keeps the sectors row one line high however
                // many sectors the text lists.
                sectorsLabel.MaxLines = 1;
                sectorsLabel.LineBreakMode = LineBreakMode.TailTruncation;
                sectorsLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                sectorsLabel.FontSize = smallFontSize;
                // The binding path is matched exactly as written, with its lowercase first letter.
                sectorsLabel.SetBinding(Label.TextProperty, new Binding("projectSectors"));
                sectorsLabel.VerticalOptions = LayoutOptions.Center;
                sectorsLayout.Children.Add(sectorsLabel);
                grid.Children.Add(sectorsLayout);

                // Row 4: total value
                StackLayout valueHeaderLayout = new StackLayout();
                Grid.SetRow(valueHeaderLayout, 4);
                Grid.SetColumn(valueHeaderLayout, 0);
                valueHeaderLayout.BackgroundColor = Color.LightGray;
                valueHeaderLayout.Padding = new Thickness(10);
                Label valueHeaderLabel = new Label();
                valueHeaderLabel.Text = "Total Value (US$ Million)";
                valueHeaderLabel.BackgroundColor = Color.LightGray;
                valueHeaderLabel.TextColor = Color.Black;
                valueHeaderLabel.FontSize = smallFontSize;
                valueHeaderLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                valueHeaderLabel.VerticalOptions = LayoutOptions.Center;
                valueHeaderLabel.FontAttributes = FontAttributes.Bold;
                valueHeaderLayout.Children.Add(valueHeaderLabel);
                grid.Children.Add(valueHeaderLayout);

                StackLayout valueLayout = new StackLayout();
                Grid.SetRow(valueLayout, 4);
                Grid.SetColumn(valueLayout, 1);
                Grid.SetColumnSpan(valueLayout, 2);
                valueLayout.Orientation = StackOrientation.Horizontal;
                valueLayout.BackgroundColor = Color.White;
                Label valueLabel = new Label();
                valueLabel.Margin = new Thickness(10, 0, 0, 0);
                // Unlike description and sectors, the value label sets neither MaxLines nor
                // truncation, so a long value wraps and makes row 4 taller.
                valueLabel.TextColor = (Color)FindResource("gray");
                valueLabel.FontSize = smallFontSize;
                valueLabel.SetBinding(Label.TextProperty, new Binding("ProjectValue"));
                valueLabel.VerticalOptions = LayoutOptions.Center;
                valueLayout.Children.Add(valueLabel);
                grid.Children.Add(valueLayout);

                // Row 5: read more
                StackLayout readMoreLayout = new StackLayout();
                // Only columns 1–2 are filled in this row; column 0 has no child, so the frame's
                // gray shows through there.
                Grid.SetRow(readMoreLayout, 5);
                Grid.SetColumn(readMoreLayout, 1);
                Grid.SetColumnSpan(readMoreLayout, 2);
                readMoreLayout.BackgroundColor = Color.White;
                readMoreLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                readMoreLayout.Padding = new Thickness(5);
                Label readMoreLabel = new Label();
                readMoreLabel.FontSize = smallFontSize;
                readMoreLabel.Text = "Read More";
                readMoreLabel.TextColor = (Color)FindResource("TitleColor");
                readMoreLabel.FontAttributes = FontAttributes.Bold;
                readMoreLabel.HorizontalOptions = LayoutOptions.End;
                TapGestureRecognizer readMoreTap = new TapGestureRecognizer();
                readMoreTap.Tapped += page.TapGestureRecognizer_Tapped_8;
                // Binding "." gives the recognizer the item itself as its BindingContext, so the
                // sender passed to the page's handler carries the tapped project.
                readMoreTap.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
                readMoreLabel.GestureRecognizers.Add(readMoreTap);
                readMoreLayout.Children.Add(readMoreLabel);
                grid.Children.Add(readMoreLayout);

                // Row 6: bookmark and meeting request
                StackLayout actionsLayout = new StackLayout();
                // The bookmark and request icons share column 0 of the last row; this layout sets
                // no background, so they sit on the frame's gray.
                Grid.SetRow(actionsLayout, 6);
                Grid.SetColumn(actionsLayout, 0);
                actionsLayout.Orientation = StackOrientation.Horizontal;
                actionsLayout.VerticalOptions = LayoutOptions.Center;
                actionsLayout.HorizontalOptions = LayoutOptions.Center;
                actionsLayout.Padding = new Thickness(0, 0, 0, 10);
                // bookmarkImage was created earlier so it could be registered in the name scope;
                // its layout and bindings are only set here.
                bookmarkImage.VerticalOptions = LayoutOptions.Center;
                // The icon's source is bound per item, so the bookmarked and unbookmarked look
                // comes from the item's BookmarkedImage value.
                bookmarkImage.SetBinding(StorageImage.SourceProperty, new Binding("BookmarkedImage"));
                TapGestureRecognizer bookmarkTap = new TapGestureRecognizer();
                // Same item-as-context pattern as Read More: the tap handler receives the
                // recognizer whose BindingContext is the project.
                bookmarkTap.Tapped += page.TapGestureRecognizer_Tapped_11;
                bookmarkTap.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
                bookmarkImage.GestureRecognizers.Add(bookmarkTap);
                actionsLayout.Children.Add(bookmarkImage);
                // The converter is looked up once per cell by the key exactly as spelled; the cast
                // fails if that resource is not an IValueConverter.
                IValueConverter invertBooleanConverter = (IValueConverter)FindResource("invertBoolenConverter");
                // The request icon's visibility follows IsNotAvailableForMeeting after passing
                // through that converter, rather than the raw value.
                requestImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotAvailableForMeeting", converter: invertBooleanConverter));
                requestImage.VerticalOptions = LayoutOptions.Center;
                requestImage.SetBinding(StorageImage.SourceProperty, new Binding("SendImage"));
                TapGestureRecognizer requestTap = new TapGestureRecognizer();
                requestTap.Tapped += page.TapGestureRecognizer_Tapped_12;
                // Gives the request tap the same item context, so all three recognizers in a cell
                // report the same project.
                requestTap.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
                requestImage.GestureRecognizers.Add(requestTap);
                actionsLayout.Children.Add(requestImage);
                grid.Children.Add(actionsLayout);

                StackLayout requestLayout = new StackLayout();
                Grid.SetRow(requestLayout, 6);
                Grid.SetColumn(requestLayout, 1);
                Grid.SetColumnSpan(requestLayout, 2);
                requestLayout.Orientation = StackOrientation.Horizontal;
                requestLayout.BackgroundColor = Color.White;
                // This bottom padding matches the one on actionsLayout, so both halves of the last
                // row end the same distance above the frame edge.
                requestLayout.Padding = new Thickness(0, 0, 0, 10);
                Label requestLabel = new Label();
                requestLabel.Margin = new Thickness(0, 0, 5, 0);
                requestLabel.SetBinding(Label.TextProperty, new Binding("RequestText"));
                // A fixed size of 14 instead of smallFontSize, so this label does not follow the
                // platform's named Small size.
                requestLabel.FontSize = 14;
                requestLabel.TextColor = (Color)FindResource("MainColor");
                requestLabel.VerticalOptions = LayoutOptions.Center;
                // EndAndExpand inside the horizontal stack pushes the request text to the right
                // edge, and the right margin of 5 keeps it off the border.
                requestLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                requestLayout.Children.Add(requestLabel);
                grid.Children.Add(requestLayout);

                frame.Content = grid;
                cellLayout.Children.Add(frame);
                // The cell's view is the outer StackLayout, not the frame, so the 20-unit bottom
                // margin stays inside the cell.
                cell.View = cellLayout;
                return cell;
            }

            /// <summary>
            /// Looks up key in the page's ResourceDictionary first (skipped when Resources is
            /// null). Otherwise it reads Application.Current.Resources by indexer, which throws
            /// KeyNotFoundException when the key is in neither. For example, "gray" defined on the
            /// page returns the page's value even if the application defines it too.
            /// </summary>
            private object FindResource(string key) {
                object value;
                if (page.Resources != null && page.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}

using GarviRo.Helpers;
using Xamarin.Forms;

namespace GarviRo.ProjectsOpportunities.Views
{
    public partial class ProjectsPage : BaseContentPage
    {
        /// <summary>
        /// Item template that shows a country name
        /// </summary>
        private sealed class CountryItemTemplate
        {
            internal ProjectsPage page;

            /// <summary>
            /// Returns a fresh ViewCell on every call; the row's BindingContext must expose
            /// CountryName.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var countryLayout = new StackLayout
                {
                    Padding = new Thickness(5)
                };
                var countryLabel = new Label();
                countryLabel.SetBinding(Label.TextProperty, "CountryName");
                countryLabel.Margin = new Thickness(10, 0, 0, 0);
                countryLabel.VerticalOptions = LayoutOptions.Center;
                countryLayout.Children.Add(countryLabel);
                return new ViewCell { View = countryLayout };
            }
        }

        /// <summary>
        /// Item template that shows a selectable sector
        /// </summary>
        private sealed class SectorItemTemplate
        {
            internal ProjectsPage page;

            /// <summary>
            /// Each call builds a new Grid and subscribes page's handler again, so page must be set
            /// before the template is first used.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var sectorGrid = new Grid
                {
                    Padding = new Thickness(5, 0, 0, 5)
                };
                sectorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                sectorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var sectorCheckBox = new CheckBox
                {
                    StyleId = "SelectAllCheckBox_Sector"
                };
                sectorCheckBox.VerticalOptions = LayoutOptions.CenterAndExpand;
                // The handler is attached before the IsSelected binding, so it may also fire when
                // a bound row first loads checked, not only on a user tap.
                sectorCheckBox.CheckedChanged += page.CheckBox_CheckedChanged;
                sectorCheckBox.HorizontalOptions = LayoutOptions.CenterAndExpand;
                sectorCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected");
                // Binding the context to "." keeps the checkbox's context equal to the row's
                // Sector, so page.CheckBox_CheckedChanged can read the ticked item from the
                // sender.
                sectorCheckBox.SetBinding(BindableObject.BindingContextProperty, ".");
                sectorCheckBox.HeightRequest = 24;
                sectorCheckBox.WidthRequest = 24;
                Grid.SetColumn(sectorCheckBox, 0);
                sectorGrid.Children.Add(sectorCheckBox);

                var sectorLabel = new Label();
                sectorLabel.SetBinding(Label.TextProperty, "SectorName");
                sectorLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                Grid.SetColumn(sectorLabel, 1);
                sectorGrid.Children.Add(sectorLabel);

                return new ViewCell { View = sectorGrid };
            }
        }
    }
}

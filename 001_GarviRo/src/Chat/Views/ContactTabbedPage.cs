using System.Linq;
using GarviRo.Chat.Models;
using GarviRo.Helpers;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace GarviRo.Chat.Views
{
    /// <summary>
    /// Contacts in tabs: all contacts, favourites, contacts near by, and contacts by sector or by
    /// organisation. To create a group (createGroup true) the tabs pick members into
    /// SelectedContacts, which every list shows in a strip above its rows; a tap on a contact
    /// otherwise opens the conversation with it.
    /// </summary>
    public class ContactTabbedPage : TabbedPage
    {
        /// <summary>
        /// The members picked so far, kept once per contact id across all tabs.
        /// </summary>
        internal ObservableCollectionWithHash<ContactDetailModel> SelectedContacts { get; }

        public ContactTabbedPage(bool createGroup)
        {
            Title = createGroup ? "New Group" : "Contacts";
            SelectedContacts = new ObservableCollectionWithHash<ContactDetailModel>(x => x.ContactId);
            var tab = createGroup ? this : null;
            Children.Add(new ContactListPage("Contacts", "", "", "", tab));
            Children.Add(new ContactListPage("Favourites", "", "", "", tab));
            Children.Add(new ContactListPage("Near By", "", "", "", tab));
            Children.Add(new SectorListPage("Sectors", tab));
            Children.Add(new SectorListPage("Organisations", tab));
        }

        /// <summary>
        /// A new strip of the picked members (picture and name), kept up to date and hidden while
        /// none is picked. Each list page places its own strip.
        /// </summary>
        public View GetSelectedContactsView()
        {
            var members = new StackLayout { Orientation = StackOrientation.Horizontal, Padding = new Thickness(10, 5), Spacing = 10 };
            var strip = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = members, BackgroundColor = Color.FromHex("#EEEEEE") };
            void Fill()
            {
                members.Children.Clear();
                foreach (var contact in SelectedContacts)
                {
                    var picture = new CachedImage
                    {
                        Source = contact.ImageUrl,
                        HeightRequest = 40,
                        WidthRequest = 40,
                        HorizontalOptions = LayoutOptions.Center,
                        LoadingPlaceholder = "Group9.png",
                        ErrorPlaceholder = "Group9.png"
                    };
                    picture.Transformations.Add(new CircleTransformation());
                    members.Children.Add(new StackLayout
                    {
                        Spacing = 2,
                        WidthRequest = 60,
                        Children =
                        {
                            picture,
                            new Label { Text = contact.ContactName, FontSize = 12, LineBreakMode = LineBreakMode.TailTruncation, HorizontalTextAlignment = TextAlignment.Center }
                        }
                    });
                }
                strip.IsVisible = SelectedContacts.Any();
            }
            SelectedContacts.CollectionChanged += (s, e) => Fill();
            Fill();
            return strip;
        }
    }
}

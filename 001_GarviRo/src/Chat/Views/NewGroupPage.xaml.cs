/*
 * Lets the user set up a new group chat: it shows the chosen contacts as a grid of circular
 * avatars with names, lets them pick, replace or remove a group icon, and then creates the group
 * through the API. The constructor keeps the contacts and rebuilds the avatar grid each time the
 * page appears. The icon picker stores the picked image as Base64 text plus a file name. The
 * create handler sends those fields with the subject and member ids. On success it opens the new
 * conversation, drops this page from the navigation stack and runs the caller's callback.
 */
using GarviRo.Chat.Models;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Views;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Chat.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewGroupPage : ContentPage
    {
        /// <summary>
        /// Base64 text of the picked group icon. An empty string means no icon, and that is what
        /// the create request sends when none was chosen or it was removed.
        /// </summary>
        private string GroupImageContant = string.Empty;
        /// <summary>
        /// File name returned by the camera or gallery picker for the current icon. It is cleared
        /// together with the Base64 content.
        /// </summary>
        private string GroupImageName = string.Empty;
        /// <summary>
        /// Stays null when the constructor receives null contacts, because only a non-null list is
        /// stored.
        /// </summary>
        private List<ContactDetailModel> Contacts;
        /// <summary>
        /// True when the last pick came from the camera and false when it came from the gallery. It
        /// decides which picker task ChangeGroupIcon awaits.
        /// </summary>
        private bool callfor;
        /// <summary>
        /// Last picked icon image. It is kept so the preview can be given the same source again.
        /// </summary>
        private ImageSource img;
        private string iconChoice;
        /// <summary>
        /// Callback from the page that opened this one. It is invoked only after a group was
        /// created and this page was removed.
        /// </summary>
        private readonly Action removePageFunc;
        public NewGroupPage(List<ContactDetailModel> contacts, Action RemovePageFunc)
        {
            InitializeComponent();
            if (contacts != null)
            {
                Contacts = contacts;

                // Subscribing to Appearing rebuilds the participant grid on every appearance. This
                // is why ImageList clears imgStack before it adds rows.
                Appearing += (s, e) => ImageList(contacts);
            }
            removePageFunc = RemovePageFunc;
        }

        /// <summary>
        /// Lays the contacts out three per row. Each cell is a 60x60 circular CachedImage above a
        /// tail-truncated name, and each row is a Grid with three equal star columns. For example,
        /// 7 contacts give two full rows, then one row with a single entry in the first column.
        /// </summary>
        private void ImageList(List<ContactDetailModel> contacts)
        {
            List<string> urllist = new List<string>();
            List<string> namelist = new List<string>();
            var totalParticipants = 0;
            foreach (var item in contacts)
            {
                urllist.Add(item.ImageUrl);
                namelist.Add(item.ContactName);
                totalParticipants++;
            }
            // The participant count equals contacts.Count, because the loop adds one for each
            // contact.
            toalparticipants.Text = $"Participants: {totalParticipants}";
            var itemcount = urllist.Count;
            // Without this Clear, each further Appearing would append a second copy of the rows.
            imgStack.Children.Clear();
            // Each pass consumes the first three urls and names, so indexes 0 to 2 always refer to
            // the next unplaced contacts. After the loop itemcount is 0, 1 or 2.
            while (itemcount >= 3)
            {
                StackLayout layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = 10,
                };
                // GetRange copies the first three urls before RemoveRange removes them from the
                // list.
                var tempImgList = urllist.GetRange(0, 3);
                // The same placeholder shows while the url loads and when it fails to load, so a
                // missing or broken ImageUrl still shows a picture.
                CachedImage cachedImage1 = new CachedImage
                {
                    Source = tempImgList[0],
                    HeightRequest = 60,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Group9.png",
                    ErrorPlaceholder = "Group9.png"
                };
                CachedImage cachedImage2 = new CachedImage
                {
                    Source = tempImgList[1],
                    HeightRequest = 60,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Group9.png",
                    ErrorPlaceholder = "Group9.png"
                };
                CachedImage cachedImage3 = new CachedImage
                {
                    Source = tempImgList[2],
                    HeightRequest = 60,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Group9.png",
                    ErrorPlaceholder = "Group9.png"
                };
                Grid grid1 = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Three equal star columns keep each cell one third of the row width. Partial rows
                // below use the same layout, so their cells line up with full rows.
                grid1.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                StackLayout stack1 = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 80
                };
                StackLayout stack2 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                        WidthRequest = 80
                    };
                StackLayout stack3 = new StackLayout()
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.Center,
                        WidthRequest = 80
                    };
                cachedImage1.Transformations.Add(new CircleTransformation());
                cachedImage2.Transformations.Add(new CircleTransformation());
                cachedImage3.Transformations.Add(new CircleTransformation());

                stack1.Children.Add(cachedImage1);
                stack1.Children.Add(new Label
                {
                    Text = namelist[0],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                stack2.Children.Add(cachedImage2);
                stack2.Children.Add(new Label
                {
                    Text = namelist[1],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                stack3.Children.Add(cachedImage3);
                stack3.Children.Add(new Label
                {
                    Text = namelist[2],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                // Children.Add(view, column, row) places the stacks at columns 0, 1 and 2 of the
                // single row.
                grid1.Children.Add(stack1, 0, 0);
                grid1.Children.Add(stack2, 1, 0);
                grid1.Children.Add(stack3, 2, 0);
                imgStack.Children.Add(grid1);
                // Both lists are trimmed together so that urllist and namelist stay aligned by
                // index for the next row.
                urllist.RemoveRange(0, 3);
                namelist.RemoveRange(0, 3);
                itemcount -= 3;
            }
            // Two leftover contacts fill columns 0 and 1 of a three-column grid. The third cell
            // stays empty, so the row aligns with the rows above.
            if (itemcount == 2)
            {
                var tempImgList = urllist.GetRange(0, 2);
                CachedImage cachedImage1 = new CachedImage
                {
                    Source = tempImgList[0],
                    HeightRequest = 60,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Group9.png",
                    ErrorPlaceholder = "Group9.png"
                };
                CachedImage cachedImage2 = new CachedImage
                {
                    Source = tempImgList[1],
                    HeightRequest = 60,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Group9.png",
                    ErrorPlaceholder = "Group9.png"
                };
                Grid grid1 = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                grid1.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                cachedImage1.Transformations.Add(new CircleTransformation());
                cachedImage2.Transformations.Add(new CircleTransformation());

                StackLayout layout1 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 80
                };
                layout1.Children.Add(cachedImage1);
                layout1.Children.Add(new Label
                {
                    Text = namelist[0],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });
                // Unlike the other cells, the width request of 80 here is set on the label, not on
                // the stack.
                StackLayout layout3 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                };
                layout3.Children.Add(cachedImage2);
                layout3.Children.Add(new Label
                {
                    Text = namelist[1],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 80
                });

                grid1.Children.Add(layout1, 0, 0);
                grid1.Children.Add(layout3, 1, 0);
                imgStack.Children.Add(grid1);
                // Nothing reads urllist after this point. The row has already been added to
                // imgStack.
                urllist.RemoveAt(0);
            }
            // One leftover contact sits in column 0 of a three-column grid, at the same width as
            // the cells in full rows.
            if (itemcount == 1)
            {
                var tempImgList = urllist.GetRange(0, 1);
                StackLayout layout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Padding = 10,
                };

                CachedImage cachedImage1 = new CachedImage
                {
                    Source = tempImgList[0],
                    HeightRequest = 60,
                    WidthRequest = 60,
                    HorizontalOptions = LayoutOptions.Center,
                    LoadingPlaceholder = "Group9.png",
                    ErrorPlaceholder = "Group9.png"
                };
                // Like the two-item case, this grid keeps three columns and fills only the first.
                Grid grid1 = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                grid1.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                grid1.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = new GridLength(1, GridUnitType.Star)
                });
                cachedImage1.Transformations.Add(new CircleTransformation());

                StackLayout layout1 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 80
                };
                layout1.Children.Add(cachedImage1);
                layout1.Children.Add(new Label
                {
                    Text = namelist[0],
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                });

                grid1.Children.Add(layout1, 0, 0);
                imgStack.Children.Add(grid1);
                urllist.RemoveAt(0);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            ChangeGroupIcon();
        }

        /// <summary>
        /// Shows an action sheet, then updates the preview and the stored icon fields from the
        /// answer. It is async void, so both tap handlers start it without awaiting it, and errors
        /// are not returned to them.
        /// </summary>
        public async void ChangeGroupIcon()
        {
            // imgcirclecamera is visible only while no icon is set, so "Remove" is offered only
            // when there is an icon to remove.
            if (!imgcirclecamera.IsVisible)
                iconChoice = await DisplayActionSheet("Group Icon", "Cancel", null, "Camera", "Gallery", "Remove");
            else
                iconChoice = await DisplayActionSheet("Group Icon", "Cancel", null, "Camera", "Gallery");
            // DisplayActionSheet returns the text of the tapped button, so the comparisons below
            // use the same literals the sheet was given.
            if (iconChoice == "Cancel")
                return;
            else if (iconChoice == "Remove")
            {
                grpimage.IsVisible = false;
                imgcirclecamera.IsVisible = true;

                // Clearing both fields means a group created afterwards is sent with no profile
                // image.
                GroupImageContant = string.Empty;
                GroupImageName = string.Empty;
            }

            // "Remove" falls through to the else branch below.
            if (iconChoice == "Gallery" || iconChoice == "Camera")
            {
                if (iconChoice == "Gallery")
                {
                    callfor = false;
                }
                else
                {
                    callfor = true;
                }
                // callfor selects the camera picker when true and the gallery picker otherwise.
                var MediaContentTask = callfor ? GeneralMethods.OpenCamera() : GeneralMethods.OpenGallery();
                var response = await MediaContentTask;
                // A null result (nothing picked) returns without touching the fields, so any icon
                // chosen earlier stays in place.
                if (MediaContentTask.Result == null)
                    return;
                GroupImageName = response.Item2;
                // The raw bytes become Base64 for the create request. The same bytes are also used
                // for the on-screen preview below.
                GroupImageContant = Convert.ToBase64String(response.Item1);
                // The factory builds a new MemoryStream over the bytes each time it is called. A
                // new stream avoids reading one that an earlier load has already consumed.
                img = ImageSource.FromStream(() => new System.IO.MemoryStream(response.Item1));
                // Swapping visibility here is what makes the next action sheet offer "Remove".
                imgcirclecamera.IsVisible = false;
                grpimage.IsVisible = true;
                grpimage.Source = img;
            }
            else
            {
                // Reached after "Remove" or any other answer. It reassigns the last picked image
                // to grpimage, which was hidden in the "Remove" case.
                grpimage.Source = img;
            }
        }

        private void GroupIcon_Tapped(object sender, EventArgs e)
        {
            ChangeGroupIcon();
        }

        /// <summary>
        /// Creates the group. A blank or whitespace-only subject stops with an alert before any
        /// request is made.
        /// </summary>
        private async void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SubjectEntry.Text))
            {
                AlertMessages.ShowAlert("Please provide group subject.");
                return;
            }
            CreateGroupChatModel model = new CreateGroupChatModel
            {
                GroupName = SubjectEntry.Text
            };
            // Select is a deferred LINQ query, so member ids are read from Contacts when the model
            // is enumerated, not at this line.
            model.GroupMembers = Contacts.Select(x => x.ContactId);
            model.GroupProfile = GroupImageContant;
            model.GroupProfileImageName = GroupImageName;
            // The indicator stays visible only for the duration of the awaited API call.
            Indicator.IsVisible = true;
            GroupInfoModel newGroup = await ApiCalls.CreateGroup(model);
            Indicator.IsVisible = false;
            // Both a null response and a missing GroupId count as failure. The user sees the
            // common error text and stays on this page.
            if (string.IsNullOrEmpty(newGroup?.GroupId))
            {
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                return;
            }

            // A group returned without a profile image gets the default icon name before the
            // conversation page uses it.
            newGroup.GroupProfile = newGroup.GroupProfile ?? "GroupIcon.png";
            // The conversation page is pushed first and only then is this page removed. Going back
            // from the conversation therefore does not return to this form.
            await Navigation.PushAsync(new ConversationPage(newGroup));
            Navigation.RemovePage(this);
            // Runs after this page is gone, letting the opener update its own page state.
            removePageFunc.Invoke();
            // The event is tracked only for a group that was created.
            GeneralMethods.TrackEvent("New Group Created", null);
        }
    }
}

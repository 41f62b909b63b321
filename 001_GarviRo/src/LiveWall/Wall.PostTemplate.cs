/*
 * Builds the row template for the wall's post list. It is a factory that, for each cell the list
 * creates, constructs a fresh tree of labels, images and stack layouts and binds each one by
 * property name to a PostDataModel. No value is set from data directly: everything arrives through
 * the cell's BindingContext, so the template holds no state and each cell follows changes on its
 * own model.
 */
using GarviRo.Helpers;
using GarviRo.LiveWall.Model;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace GarviRo.LiveWall
{
    public partial class Wall : BaseContentPage
    {
        /// <summary>
        /// Static because it reads no page state. Each binding path comes from nameof, so renaming
        /// a PostDataModel property updates these paths, and removing one stops the build.
        /// </summary>
        private static DataTemplate CreatePostTemplate()
        {
            // The lambda runs each time the list needs new cell content, so every control must be
            // created inside it; creating them outside would hand the same views to several cells.
            return new DataTemplate(() =>
            {
                var postedByImage = new CachedImage { WidthRequest = 40, HeightRequest = 40 };
                // No Source is given, so the path resolves against the BindingContext the list
                // assigns to the cell, which is the item being shown.
                postedByImage.SetBinding(CachedImage.SourceProperty, nameof(PostDataModel.PostedByImage));

                var postedByName = new Label { FontAttributes = FontAttributes.Bold };
                postedByName.SetBinding(Label.TextProperty, nameof(PostDataModel.PostedByName));

                var postedOn = new Label { FontSize = 12 };
                postedOn.SetBinding(Label.TextProperty, nameof(PostDataModel.PostedOn));

                var editMenu = new Image { WidthRequest = 24, HeightRequest = 24 };
                // Visibility follows IsEditAllow, so the icon appears only on posts whose model
                // sets that flag.
                editMenu.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.IsEditAllow));

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        postedByImage,
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children = { postedByName, postedOn }
                        },
                        editMenu
                    }
                };

                var postTitle = new Label { FontAttributes = FontAttributes.Bold };
                postTitle.SetBinding(Label.TextProperty, nameof(PostDataModel.PostTitle));
                // Visibility comes from PostVisible rather than from the text itself; a hidden
                // StackLayout child takes no space, so the rows below move up when it is false.
                postTitle.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.PostVisible));

                var postImage = new CachedImage { Aspect = Aspect.AspectFill };
                postImage.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.ImageVisible));
                // Both visibility and source are bound, so a post without a picture collapses the
                // image instead of leaving an empty, sized box.
                postImage.SetBinding(CachedImage.SourceProperty, nameof(PostDataModel.ImageSourceForBinding));

                var postText = new Label();
                postText.SetBinding(Label.TextProperty, nameof(PostDataModel.PostText));
                postText.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.PostTextVisible));

                var attachmentTap = new TapGestureRecognizer();
                // The command comes from each post's own model, so a tap runs that post's
                // AttachmentCommand with no handler on the page.
                attachmentTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(PostDataModel.AttachmentCommand));
                var attachment = new StackLayout { Orientation = StackOrientation.Horizontal };
                attachment.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.AttachmenetVisible));
                attachment.GestureRecognizers.Add(attachmentTap);

                var likeDot = new BoxView { WidthRequest = 4, HeightRequest = 4, VerticalOptions = LayoutOptions.Center };
                // Both dots bind to the same DotVisible flag, so they always show or hide
                // together, independent of which count labels are visible.
                likeDot.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.DotVisible));

                var likeCount = new Label { FontSize = 12 };
                likeCount.SetBinding(Label.TextProperty, nameof(PostDataModel.LikeCountString));
                likeCount.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.LikeCountVisible));

                var commentDot = new BoxView { WidthRequest = 4, HeightRequest = 4, VerticalOptions = LayoutOptions.Center };
                commentDot.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.DotVisible));

                var commentCount = new Label { FontSize = 12 };
                commentCount.SetBinding(Label.TextProperty, nameof(PostDataModel.CommetCoutString));
                commentCount.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.CommentCoutVisible));

                var counts = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { likeDot, likeCount, commentDot, commentCount }
                };

                // Repeats the like and comment bindings of the counts row; both copies read the
                // same properties, so they always show the same values.
                var footerLikeCount = new Label { FontSize = 12 };
                footerLikeCount.SetBinding(Label.TextProperty, nameof(PostDataModel.LikeCountString));
                footerLikeCount.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.LikeCountVisible));

                var footerCommentCount = new Label { FontSize = 12 };
                footerCommentCount.SetBinding(Label.TextProperty, nameof(PostDataModel.CommetCoutString));
                footerCommentCount.SetBinding(VisualElement.IsVisibleProperty, nameof(PostDataModel.CommentCoutVisible));

                var likeImage = new Image { WidthRequest = 20, HeightRequest = 20 };
                likeImage.SetBinding(Image.SourceProperty, nameof(PostDataModel.LikeImageSource));

                // The word is fixed; only its colour, together with the icon above, comes from the
                // model.
                var likeText = new Label { Text = "Like" };
                likeText.SetBinding(Label.TextColorProperty, nameof(PostDataModel.LiketextColor));

                var footer = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        footerLikeCount,
                        footerCommentCount,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { likeImage, likeText }
                        }
                    }
                };

                // The order of Children sets the vertical order of the sections, and Padding 10
                // applies the same inset on all four sides.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Padding = 10,
                        Children = { header, postTitle, postImage, postText, attachment, counts, footer }
                    }
                };
            });
        }
    }
}

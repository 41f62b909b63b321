/*
 * Loads one knowledge-bank resource by its id and shows its title, HTML description, optional
 * video and list of attachments. The constructor starts the fetch without awaiting it, and the
 * loading indicator is hidden in finally whether the call succeeds, is skipped for lack of
 * network, or throws. Tapping an attachment opens it in the app when its extension passes the
 * check. Otherwise, if the link contains "?id=", a popup appears, and its OK button opens the path
 * kept in fre_spc_path.
 */
using System;
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.Models;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using GarviRo.CustomRenderers;
using GarviRo.BusinessLogic;
using System.IO;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KnowlegeBankListDetails : ContentPage
    {
        /// <summary>
        /// Set by the tap handler and read later by Okbtn_Clicked, so the popup's OK button opens
        /// the most recently tapped attachment.
        /// </summary>
        string fre_spc_path;
        readonly int kmResoureId;
        readonly KnowledgeListDetailsModel knowledgebankmdl = new KnowledgeListDetailsModel();

        public KnowlegeBankListDetails(int kmResoureId)
        {
            this.kmResoureId = kmResoureId;
            InitializeComponent();
            // The call is async void and not awaited, so the constructor returns before any data
            // arrives; errors are caught and tracked inside the method.
            serviceCall();
        }

        private async void serviceCall()
        {
            try
            {
                Indicator.IsVisible = true;
                if (GeneralMethods.IsNetworkConnected)
                {
                    var results = await ApiCalls.GetKnowlegeBankListDetails(kmResoureId);
                    if (results != null)
                    {
                        lbltitle.Text = results.Title;
                        lbltitle.FontSize = 16;
                        tradeDescription.Children.Add(CreateDescriptionLabel(results.BriefDescription));
                        if (!string.IsNullOrEmpty(results.VideoURL))
                        {
                            WebViewFor_YoutubeUrl.IsVisible = true;
                            WebViewFor_YoutubeUrl.Source = results.VideoURL;
                        }
                        else
                        {
                            WebViewFor_YoutubeUrl.IsVisible = false;
                        }
                        // A null list hides the attachments label, but an empty list keeps the
                        // label visible with no rows.
                        if (results.Attachments != null)
                        {
                            list_of_achements.ItemsSource = results.Attachments.ToList();
                        }
                        else
                        {
                            Attachmenttext.IsVisible = false;
                        }
                    }
                }
                else
                {
                    await DisplayAlert("", CommonData.commonData.NetworkMessage, "Ok");
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the unsubscribe in OnDisappearing so that repeated appearances do not
            // stack duplicate handlers.
            list_of_achements.ItemTapped += List_of_achements_ItemTapped;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the selection lets the same row be tapped again after the page returns.
            list_of_achements.SelectedItem = null;
            list_of_achements.ItemTapped -= List_of_achements_ItemTapped;
            // Clearing the source stops any video that is still playing after the user leaves the
            // page.
            WebViewFor_YoutubeUrl.Source = null;
        }

        async void List_of_achements_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var items = e.Item as Attachments;
            string dispName = items?.DisplayAttachmentName;
            // The trimmed value is used for the empty check and for ViewAttachment, while the path
            // and extension below are taken from the untrimmed Attachment.
            string fileattached = items?.Attachment?.Trim();
            if (!string.IsNullOrEmpty(fileattached))
            {
                fre_spc_path = GeneralMethods.GetFreeSpacePath(items.Attachment);
                // For example, "Guide.PDF" gives ".pdf", and a name without an extension gives an
                // empty string.
                var ext = Path.GetExtension(items.Attachment).ToLower();
                if (GeneralMethods.ExtensionCheck(ext))
                {
                    Indicator.IsVisible = true;
                    bool showDialog = await GeneralMethods.ViewAttachment(fileattached, dispName, ext);
                    if (!showDialog)
                        await DisplayAlert("", "Invalid File Link.", "Ok");
                    Indicator.IsVisible = false;
                }
                else
                {
                    // Unsupported formats are offered for external opening only when the path
                    // carries an "?id=" query.
                    if (fre_spc_path.Contains("?id="))
                    {
                        dilog_popup_SelectFile.IsVisible = true;
                    }
                    else
                    {
                        await DisplayAlert("", "Invalid File Format.", "Ok");
                    }
                }
            }
            else
            {
                AlertMessages.ShowAlert("Link is not available");
            }
        }

        private void Okbtn_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(fre_spc_path));
            dilog_popup_SelectFile.IsVisible = false;
        }

        private void Cancelbtn_Clicked(object sender, EventArgs e)
        {
            dilog_popup_SelectFile.IsVisible = false;
        }
        /// <summary>
        /// Wraps the text in an Arial size-5 HTML body and strips empty paragraphs and the 14px and
        /// 12px font sizes, so the wrapper's font settings take effect.
        /// </summary>
        internal static HTMLFormatLabel CreateDescriptionLabel(string text)
        {
            return new HTMLFormatLabel
            {
                Text = @"<html><body style='line-height:1'><font face='arial' size='5'>" + text.ToString().Replace("<p>&nbsp;</p>", string.Empty).Replace("font-size:14px", string.Empty).Replace("font-size:12px", string.Empty) + @" </ font ></ body ></ html > "
            };
        }
    }
}

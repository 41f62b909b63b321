/*
 * Creates or edits a live cast record. A `callfor` of 0 means a new record; any other value is a
 * cast id whose data `OnAppearing` loads into the form. Each edit of the link text cancels the
 * pending check and starts a one-second debounced background validation. Its result sets
 * `LinkIsValid`, which drives the bound validation message and colour. `Add` checks the form with
 * `ValidateData`, builds an `InsertLiveCast` model and sends it through `ApiCalls.Masterlivecast`.
 * The title and link text handlers cut input to 140 characters and update the "characters left"
 * counters.
 */
using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.LiveCast.BusinessLogic;
using GarviRo.LiveCast.Model;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.LiveCast.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateLiveCast : ContentPage
    {
        /// <summary>
        /// Maximum lengths enforced by the title and link text handlers and used to start the
        /// remaining-character counters.
        /// </summary>
        private const int TitleLength = 140;
        private const int LinkLength = 140;
        /// <summary>
        /// 0 selects create mode; any other value is sent as `CastId` both to load the record and
        /// to save it.
        /// </summary>
        private int callfor;
        int RemainingTitleLength = TitleLength;
        int RemainingLinkLength = LinkLength;

        /// <summary>
        /// Three states: null shows no message, true shows "Link is valid", false shows "Link is
        /// not valid" in red.
        /// </summary>
        bool? _LinkIsValid;
        bool _ValidatingYoutubeLink;
        /// <summary>
        /// Holds the token source of the latest link check so the next text change can cancel it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public CreateLiveCast(int Mastercast)
        {
            InitializeComponent();
            callfor = Mastercast;

            stauscheck.IsToggled = true;
            BindingContext = this;

            if(callfor == 0)
            {
                Title = "Create Live Cast";
            }
            else
            {
                Title = "Update Live Cast";
            }

            // Copies each picked value into its label on unfocus, for example 9:05 becomes
            // "09:05". This replaces the label's initial text, which `ValidateData` checks to see
            // whether a value was chosen.
            CastStartTime.Unfocused += (s, e) =>
            {
                CastStartTimeMessage.Text = CastStartTime.Time.ToString(@"hh\:mm");
            };
            CastEndTime.Unfocused += (s, e) =>
            {
                CastEndTimeMessage.Text = CastEndTime.Time.ToString(@"hh\:mm");
            };
            CastDate.Unfocused += (s, e) =>
            {
                CastDateMessage.Text = CastDate.Date.ToString("dd-MMM-yyyy");
            };
            // Subscribed in code, so every link change, including the one made when `OnAppearing`
            // loads a record, starts a validation.
            linkMessage.TextChanged += LinkMessage_TextChanged;
        }

        /// <summary>
        /// The setter only announces `ValidationMessage`; the colour is announced when that message
        /// is read.
        /// </summary>
        public bool? LinkIsValid
        {
            get
            {
                return _LinkIsValid;
            }
            set
            {
                _LinkIsValid = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        /// <summary>
        /// Reading this raises `ValidationMessageColor` first, so a binding refreshes the colour
        /// each time it refreshes the text.
        /// </summary>
        public string ValidationMessage
        {
            get
            {
                //update field colors
                OnPropertyChanged("ValidationMessageColor");

                if (LinkIsValid == true)
                {
                    return "Link is valid";
                }
                else if (LinkIsValid == false)
                {
                    return "Link is not valid";
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The `MainColor` app resource is used only when the link is valid; both false and null
        /// give red.
        /// </summary>
        public Color ValidationMessageColor
        {
            get
            {
                if (LinkIsValid == true)
                {
                    return (Color)Application.Current.Resources["MainColor"];
                }

                return Color.Red;
            }
        }

        /// <summary>
        /// Set from the background validation task, so the UI changes are posted to the main
        /// thread. While true, the save button is dimmed, the loading panel is shown and the
        /// message is hidden.
        /// </summary>
        private bool ValidatingYoutubeLink
        {
            get
            {
                return _ValidatingYoutubeLink;
            }
            set
            {
                _ValidatingYoutubeLink = value;

                Device.BeginInvokeOnMainThread(() =>
                {
                    //update save button
                    save.Opacity = value ? 0.5 : 1;

                    //update loading panel visibility
                    LinkLoadingPanel.IsVisible = value;

                    //update validation message visibility
                    ValidationMessageLabel.IsVisible = !value;
                });
            }
        }

        private void LinkMessage_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Marks the link invalid at once, so saving is refused until a fresh check passes,
            // then cancels the previous check.
            try
            {
                //reset validation
                LinkIsValid = false;

                //stop any previous validation thread
                cancellationTokenSource?.Cancel();

                //create new cancellation token
                cancellationTokenSource = new CancellationTokenSource();
                // Each task captures its own token, so a later edit can cancel only the checks
                // started before it.
                var cancellationToken = cancellationTokenSource.Token;

                //create new thread
                var _ = Task.Run(() =>
                {
                    //wait 1 second to ensure that user change input
                    Task.Delay(1000).Wait(cancellationToken);

                    //check if operation is cancelled during the one second
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Catches a cancellation that arrives just after the delay finished.
                        return;
                    }

                    ValidatingYoutubeLink = true;

                    // Validates the text captured with this event, not the current entry text, and
                    // blocks until the API answers.
                    var IsLinkValid = ApiCalls.YouYubeLinkValidation(e.NewTextValue);
                    ValidatingYoutubeLink = false;

                    //check if operation is cancelled during the validation
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // A result for text that was edited during the call is dropped so it
                        // cannot overwrite the newer check.
                        return;
                    }

                    //update validation
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LinkIsValid = IsLinkValid;
                    });

                }, cancellationToken);
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }

        /// <summary>
        /// Runs on each appearance of the page, so in update mode the fields are refilled from the
        /// server every time. The indicator stays visible until loading ends or fails.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Indicator.IsVisible = true;

            try
            {
                if (callfor != 0)
                {
                    save.Text = "Update";
                    var masterlivedata = await ApiCalls.MasterlivecastEdit(new GarviRo.LiveCast.Model.Edit { CastId = callfor });
                    if (masterlivedata != null)
                    {
                        // Each returned item overwrites the same fields, so with several items the
                        // last one wins.
                        foreach (GarviRo.LiveCast.Model.Mastercast item in masterlivedata)
                        {
                            TitleMessage.Text = item.Title;
                            // Setting the link raises `LinkMessage_TextChanged`, so a loaded link
                            // is validated again before it can be saved.
                            linkMessage.Text = item.Link;
                            CastDate.Date = Convert.ToDateTime(item.CastDate);
                            CastDateMessage.Text = Convert.ToString(CastDate.Date.ToString("dd-MMM-yyyy"));

                            // Hours and minutes come back as strings and must convert to valid
                            // TimeSpan parts and picker times, otherwise Convert, the constructor or
                            // the picker throws, and the catch below reports it.
                            TimeSpan settime = new TimeSpan(Convert.ToInt32(item.Hours), Convert.ToInt32(item.Minuts), 0);
                            CastStartTime.Time = settime;
                            CastStartTimeMessage.Text = CastStartTime.Time.ToString(@"hh\:mm");
                            TimeSpan endtime = new TimeSpan(Convert.ToInt32(item.EndHours), Convert.ToInt32(item.EndMinuts), 0);
                            CastEndTime.Time = endtime;
                            CastEndTimeMessage.Text = CastEndTime.Time.ToString(@"hh\:mm");

                            broadcastcheck.IsToggled = item.NotificationBroadcast;
                            // Only "1" turns the status switch on; any other value, including
                            // null, turns it off.
                            if (item.Status == ("1"))
                            {
                                item.Status = "true";
                                stauscheck.IsToggled = Convert.ToBoolean(item.Status);
                            }
                            else
                            {
                                item.Status = "false";
                                stauscheck.IsToggled = Convert.ToBoolean(item.Status);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        public string TitleText { get; set; }
        public string linkMsg { get; set; }

        bool _Busy;

        /// <summary>
        /// Raises a change notification so bindings on `Busy` refresh when it is set.
        /// </summary>
        public bool Busy
        {
            get { return _Busy; }
            set
            {
                _Busy = value;
                OnPropertyChanged(nameof(Busy));
            }
        }

        /// <summary>
        /// Save handler for both modes. It does nothing while a link check is running, because
        /// `LinkLoadingPanel` is visible then.
        /// </summary>
        async void Add(object sender, EventArgs e)
        {
            try
            {
                if (LinkLoadingPanel.IsVisible)
                    return;

                Indicator.IsVisible = true;
                if (ValidateData() == true)
                {
                    GarviRo.LiveCast.Model.InsertLiveCast model = new GarviRo.LiveCast.Model.InsertLiveCast
                    {
                        Title = TitleMessage.Text,
                        Link = linkMessage.Text,
                        LiveFrom = CastDate.Date,
                    };
                    // `TimeSpan.ToString()` gives "hh:mm:ss". For 09:30 and 17:45, removing the
                    // colon gives "0930:00" and "1745:00". Cutting the last three characters gives
                    // "0930" and "1745", so `LiveFromTime` becomes "0930-1745 hrs".
                    string casttime = CastStartTime.Time.ToString().Remove(2, 1);
                    string startsedit = (casttime).Remove(casttime.Length - 3);
                    string endtime = CastEndTime.Time.ToString().Remove(2, 1);
                    string endtimes = (endtime).Remove(endtime.Length - 3);
                    model.LiveFromTime = startsedit + "-" + endtimes + " hrs";

                    // End moment is the picked date plus the end time, for example the chosen day
                    // at 17:45.
                    DateTime CastCasttime = CastDate.Date.Add(CastEndTime.Time);
                    model.CastEndTime = CastCasttime;

                    model.NotificationBroadcast = broadcastcheck.IsToggled;
                    // The status switch is sent as 1 or 0, the inverse of the "1" check used when
                    // loading.
                    model.Status = stauscheck.IsToggled ? 1 : 0;
                    model.CreatedBy = LoginHelper.LogInModel?.UserToken;
                    model.CastId = callfor;

                    // Only the exact string "true" counts as success; any other reply shows the
                    // generic error and keeps the page open.
                    if (await ApiCalls.Masterlivecast(model) == "true")
                    {
                        if (callfor == 0)
                        {
                            await DisplayAlert(string.Empty, "Record has been saved successfully.", "Ok");
                        }
                        else
                        {
                            await DisplayAlert(string.Empty, "Record has been updated successfully.", "Ok");
                        }
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        AlertMessages.ShowAlert(CommonData.commonData.CustomError);
                    }
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
                AlertMessages.ShowAlert(CommonData.commonData.CustomError);
            }
            finally
            {
                Indicator.IsVisible = false;
            }
        }

        /// <summary>
        /// Collects every failed rule into one message instead of stopping at the first. Returns
        /// true only when no rule fails.
        /// </summary>
        public bool ValidateData()
        {
            bool validated = false;
            string inputMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(TitleMessage.Text))
            {
                inputMessage += "Please enter title.\n";
            }

            if (LinkIsValid != true)
            {
                inputMessage += "Please enter a valid link.\n";
            }
            // Compares label text to the wording a label holds until a picker unfocus or a loaded
            // record replaces it.
            if (CastDateMessage.Text == "Cast Date")
            {
                inputMessage += "Please select cast date.\n";
            }
            if (CastStartTimeMessage.Text == "Cast Start Time")
            {
                inputMessage += "Please select cast start time.\n";
            }
            if (CastEndTimeMessage.Text == "Cast End Time")
            {
                inputMessage += "Please select cast end time.\n";
            }
            // Checked only once both times are chosen. Equal times fail, and because only times of
            // day on one date are compared, a cast past midnight (22:00 to 01:00) is rejected.
            if (CastStartTimeMessage.Text != "Cast Start Time" && CastEndTimeMessage.Text != "Cast End Time" && CastStartTime.Time >= CastEndTime.Time)
            {
                inputMessage += "Cast end time must be greater then cast start time.\n";
            }
            if (inputMessage.Length > 0)
            {
                // The alert is not awaited, so false is returned while the alert is still showing.
                DisplayAlert(string.Empty, inputMessage, "Ok");
            }
            else
            {
                validated = true;
            }
            return validated;
        }
        /// <summary>
        /// Rebuilt from the remaining-length fields each time the handlers raise their change
        /// notifications.
        /// </summary>
        public string CharactersLeftLink { get { return string.Format("{0} characters left.", RemainingLinkLength); } }
        public string CharactersLeftTitle { get { return string.Format("{0} characters left.", RemainingTitleLength); } }

        /// <summary>
        /// Tap handlers that move focus from a caption to its input control.
        /// </summary>
        private void TitleLable(object sender, EventArgs e)
        {
            TitleMessage.Focus();
        }
        private void LinkLable(object sender, EventArgs e)
        {
            linkMessage.Focus();
        }
        private void CastStartTimeLable(object sender, EventArgs e)
        {
            CastStartTime.Focus();
        }
        private void CastEndTimeLable(object sender, EventArgs e)
        {
            CastEndTime.Focus();
        }
        private void CastDateLable(object sender, EventArgs e)
        {
            CastDate.Focus();
        }

        /// <summary>
        /// Shows the placeholder label only when the editor is empty, then keeps the title within
        /// `TitleLength`.
        /// </summary>
        private async void txtMessage_Title(object sender, TextChangedEventArgs e)
        {
            var editor = sender as Editor;
            lblMessage.IsVisible = editor.Text.Length == 0;
            if (e?.NewTextValue == null)
                return;

            var newRemainingLength = TitleLength - e.NewTextValue.Length;
            string strSubstring;
            // A 150-character paste is cut to its first 140 characters.
            if (e.NewTextValue.Length > TitleLength)
                strSubstring = e.NewTextValue.Substring(0, TitleLength);
            else
                strSubstring = e.NewTextValue;

            // With 150 characters the remaining length is -10, so the counter is left unchanged
            // here.
            if (newRemainingLength >= 0)
            {
                RemainingTitleLength = newRemainingLength;
                OnPropertyChanged(nameof(txtMessage_Title));
                OnPropertyChanged(nameof(CharactersLeftTitle));
            }

            // Assigning the cut text raises this handler again with 140 characters, which sets the
            // counter to 0.
            editor.Text = strSubstring;

        }

        /// <summary>
        /// Same length logic as the title handler, applied to the link editor with `LinkLength` and
        /// `LinklblMessage`.
        /// </summary>
        private async void txtMessage_Link(object sender, TextChangedEventArgs e)
        {
            var editor = sender as Editor;
            LinklblMessage.IsVisible = editor.Text.Length == 0;
            if (e?.NewTextValue == null)
                return;

            var newRemainingLength = LinkLength - e.NewTextValue.Length;
            string strSubstring;
            if (e.NewTextValue.Length > LinkLength)
                strSubstring = e.NewTextValue.Substring(0, LinkLength);
            else
                strSubstring = e.NewTextValue;

            if (newRemainingLength >= 0)
            {
                RemainingLinkLength = newRemainingLength;
                OnPropertyChanged(nameof(txtMessage_Link));
                OnPropertyChanged(nameof(CharactersLeftLink));
            }

            editor.Text = strSubstring;
        }
        /// <summary>
        /// Focus hides the placeholder label; unfocus shows it again only while the field is empty.
        /// </summary>
        private void LinkMessage_Focused(object sender, FocusEventArgs e)
        {
            LinklblMessage.IsVisible = false;
        }
        private void TitleMessage_Focused(object sender, FocusEventArgs e)
        {
            lblMessage.IsVisible = false;
        }
        private void LinkMessage_Unfocused(object sender, FocusEventArgs e)
        {
            LinklblMessage.IsVisible = string.IsNullOrEmpty(linkMessage.Text);
        }
        private void txtMessage_Unfocused(object sender, FocusEventArgs e)
        {
            lblMessage.IsVisible = string.IsNullOrEmpty(TitleMessage.Text);
        }
    }
}

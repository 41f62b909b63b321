/*
 * Lets the user write a new wall post or edit an existing one, with a title, a description, an
 * optional image and an optional attachment. The constructor builds a working PostDataModel,
 * starts loading an existing post's image and attachment, and makes the form read-only for a
 * rejected post. Pickers, downloads, base64 conversion and the submit request are registered
 * through TaskAdder, which keeps the busy indicator visible until every registered task has
 * finished. The two editors trim input to their limits and update the characters-left labels. On
 * submit the edited text is copied into the model before it is sent.
 */
using GarviRo.Helpers;
using GarviRo.LiveWall.Model;
using GarviRo.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static GarviRo.Helpers.AlertMessages;

namespace GarviRo.LiveWall
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPostPage : ContentPage
    {
        /// <summary>
        /// Maximum title length; the title editor's handler trims longer input and counts down from
        /// this value.
        /// </summary>
        const int TitleLength = 140;
        const int DescriptionLength = 800;

        /// <summary>
        /// Raises change notification so the bound editor shows values set from code, such as those
        /// loaded in EditGetData.
        /// </summary>
        public string TitleText {
            get {
                return _TitleText;
            }
            set {
                _TitleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        public string DescriptionText {
            get {
                return _DescriptionText;
            }
            set {
                _DescriptionText = value;
                OnPropertyChanged(nameof(DescriptionText));
            }
        }

        public string Reason { get; set; }

        /// <summary>
        /// Bound label text, for example "140 characters left." before anything is typed; only the
        /// title editor's handler refreshes it.
        /// </summary>
        public string CharactersLeftTitle {
            get {
                return $"{RemainingTitleLength} characters left.";
            }
        }

        public string CharactersLeftDescription {
            get {
                return $"{RemainingDescriptionLength} characters left.";
            }
        }

        int RemainingTitleLength = TitleLength;
        int RemainingDescriptionLength = DescriptionLength;

        string _TitleText;
        string _DescriptionText;

        public Command CameraCommand { get; set; }

        public Command GalleryCommand { get; set; }

        public Command AttachmentCommand { get; set; }

        bool _Busy;

        /// <summary>
        /// Tasks still running that the busy indicator waits for. Continuations on pool threads
        /// touch this list as well as the UI thread, so it is only used under its own lock.
        /// </summary>
        readonly System.Collections.Generic.List<System.Threading.Tasks.Task> CurrentTask;
        readonly PostDataModel DataModel;

        public EditPostPage(PostDataModel postData = null)
        {
            InitializeComponent();

            CameraCommand = new Command(() =>
            {
                OpenCamera();
            });

            AttachmentCommand = new Command(() =>
            {
                OpenAttachment();
            });

            GalleryCommand = new Command(() =>
            {
                OpenGallery();
            });

            CurrentTask = new System.Collections.Generic.List<System.Threading.Tasks.Task>();

            DataModel = new PostDataModel(postData);

            // A PostId of zero means a new post, so there is nothing to load.
            if (DataModel.PostId != 0)
            {
                TaskAdder(EditGetData());
            }

            // A rejected post is shown read-only: both editors are disabled, and the submit
            // controls and the image and attachment remove icons are hidden.
            if (string.Equals(DataModel.Status, "Rejected", System.StringComparison.OrdinalIgnoreCase) == true)
            {
                TitleMessage.IsEnabled = DescriptionMessage.IsEnabled = ButtonFrame.IsVisible = DeleteImage.IsVisible = ButtonFrameLine.IsVisible = CrossImage.IsVisible = false;
            }

            // Set after the fields are filled, so the bindings read their current values when they
            // attach.
            BindingContext = this;

            Helpers.KeyBoardHelper.SetKeyBoardHelper(this, ButtonFrame);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (DataModel.PostId != 0)
            {
                Title = "Edit Post";
            }
            else
            {
                Title = "New Post";
            }
        }

        public bool Busy {
            get {
                return _Busy;
            }
            // Task continuations can run this setter on a pool thread, so the indicator change is
            // posted to the main thread.
            set {
                _Busy = value;

                Device.BeginInvokeOnMainThread(() =>
                {
                    Indicator.IsVisible = value;
                });
            }
        }

        /// <summary>
        /// The indicator goes on when a task is added and off only when the list is empty again.
        /// Example: with a download and a base64 conversion pending, the first to finish leaves one
        /// task and Busy stays true; the second empties the list and sets Busy to false. A null
        /// task, which EditGetData can return, is ignored.
        /// </summary>
        void TaskAdder(System.Threading.Tasks.Task task)
        {
            if (task == null)
            {
                return;
            }

            // Tasks are added and removed from pool threads too, so the list is used under a lock.
            lock (CurrentTask)
            {
                Busy = true;
                CurrentTask.Add(task);
            }
            // With default options this continuation runs however the task ends, so a failed task
            // also leaves the list.
            task.ContinueWith(t => {

                lock (CurrentTask)
                {
                    CurrentTask.Remove(task);

                    if (CurrentTask.Count > 0)
                    {
                        return;
                    }

                    Busy = false;
                }
            });
        }

        void OpenCamera()
        {
            var ImageDetailTask = GeneralMethods.OpenCamera();
            TaskAdder(ImageDetailTask);
            // The picked bytes and name go to ShowImagePreview; a null result shows nothing.
            ImageDetailTask.ContinueWith(t =>
            {
                ShowImagePreview(t.Result);
            });
        }

        void OpenGallery()
        {
            var ImageDetailTask = GeneralMethods.OpenGallery();
            TaskAdder(ImageDetailTask);
            ImageDetailTask.ContinueWith(t =>
            {
                ShowImagePreview(t.Result);
            });
        }

        void OpenAttachment()
        {
            var attachmentTask = GeneralMethods.OpenForAttachment();
            TaskAdder(attachmentTask);
            // Here the picker result holds the name in Item1 and the data in Item2. The labels are
            // changed on the main thread because this continuation runs off it.
            attachmentTask.ContinueWith(t =>
            {
                DataModel.AttachmentName = t.Result.Item1;
                DataModel.Attachment = t.Result.Item2;

                Device.BeginInvokeOnMainThread(() =>
                {
                    AttachmentStack.IsVisible = true;
                    AttachmentName.Text = "Attachment : " + DataModel.AttachmentName;
                });
            });
        }

        /// <summary>
        /// Used when loading an existing post. It resolves the stored attachment link and shows its
        /// name, or clears both attachment fields if nothing comes back. This result holds the data
        /// in Item1 and the name in Item2.
        /// </summary>
        async System.Threading.Tasks.Task OpenAttachment(PostDataModel DataModel)
        {
            //Attachment
            if (string.IsNullOrEmpty(DataModel.Attachment) == true)
            {
                return;
            }

            var attachment = await GeneralMethods.LinkToGetStringyASync(DataModel.Attachment, DataModel.AttachmentName);

            if (attachment == null)
            {
                DataModel.Attachment = null;
                DataModel.AttachmentName = null;
                return;
            }

            DataModel.AttachmentName = attachment.Item2;
            DataModel.Attachment = attachment.Item1;

            AttachmentStack.IsVisible = true;
            AttachmentName.Text = "Attachment : " + DataModel.AttachmentName;
        }

        async System.Threading.Tasks.Task OpenImage(PostDataModel DataModel)
        {
            //Image
            if (string.IsNullOrEmpty(DataModel.ImageSource) == true)
            {
                return;
            }

            var content = await GeneralMethods.LinkToGetbyteArrayASync(DataModel.ImageSource);

            // If the download fails, both image fields are cleared so the model no longer refers
            // to the image.
            if (content == null)
            {
                DataModel.ImageName = null;
                DataModel.ImageSource = null;

                return;
            }

            var result = new System.Tuple<byte[], string>(content, DataModel.ImageName);

            ShowImagePreview(result);
        }

        void ShowImagePreview(System.Tuple<byte[], string> ImageDetails)
        {
            if (ImageDetails == null)
            {
                return;
            }

            var ImageBytes = ImageDetails.Item1;
            var Name = ImageDetails.Item2;

            try
            {
                // The image is shown right away. The bytes are then converted to base64 in a
                // tracked task, so the busy indicator stays on until ImageSource holds the encoded
                // image.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ImagePreview.Source = ImageSource.FromStream(
                        () => new System.IO.MemoryStream(ImageBytes));
                    ImagePreview.IsVisible = true;
                });

                DataModel.ImageName = Name;
                TaskAdder(System.Threading.Tasks.Task.Run(() => DataModel.ImageSource = System.Convert.ToBase64String(ImageBytes)));
            }
            catch
            {
                ShowAlert("Unable to load image");
            }
        }

        async void Button_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(TitleText) == true)
                {
                    ShowAlert("Title is required");
                    return;
                }

                // Editing an approved post sends it back to pending, so the user has to confirm
                // first.
                if (string.Equals(DataModel.Status, "approved", System.StringComparison.OrdinalIgnoreCase) == true)
                {
                    if (await DisplayAlert(null, "Your post is already approved. If you make any changes then post status will change to pending.", "Update post", "Cancel") == false)
                    {
                        return;
                    }
                }

                DataModel.PostText = DescriptionText;
                DataModel.PostTitle = TitleText;

                // The same task is registered with TaskAdder for the indicator and awaited here
                // for the result.
                var postTask = BusinessLogic.ApiCalls.PostWallData(DataModel);

                TaskAdder(postTask);

                var Result = await postTask;

                //error
                if (Result == null || Result.Count == 0)
                {
                    ShowAlert("Unable to post, Please try again after some time");
                    return;
                }
                string message = "Your post has been successfully sent for approval.";

                // A post that already has a status was submitted before, so the message says
                // "resubmitted".
                if (string.IsNullOrEmpty(DataModel.Status) == false)
                {
                    message = "Your post has been successfully resubmitted for approval.";
                }
                ShowAlert(message);

                await Navigation.PopToRootAsync();
            }
            catch (System.Exception exc)
            {
                AppCenterMethods.TrackError(exc);
            }
        }

        /// <summary>
        /// Copies the loaded post's text into the bound properties. Returns one task that completes
        /// when both the image and the attachment loads have finished, or null when the model is
        /// missing or an exception is caught.
        /// </summary>
        public System.Threading.Tasks.Task EditGetData()
        {
            try
            {
                if (DataModel == null)
                {
                    return null;
                }

                TitleText = DataModel.PostTitle;
                DescriptionText = DataModel.PostText;
                Reason = DataModel.Reason;

                return System.Threading.Tasks.Task.WhenAll(OpenImage(DataModel), OpenAttachment(DataModel));
            }
            catch (System.Exception exc)
            {
                AppCenterMethods.TrackError(exc);
            }
            return null;
        }

        void TapGestureRecognizer_Tapped_2(System.Object sender, System.EventArgs e)
        {
            // Clears both the name and the data, so neither is sent on submit.
            DataModel.AttachmentName = DataModel.Attachment = null;
            AttachmentStack.IsVisible = false;
        }

        /// <summary>
        /// Input longer than TitleLength is cut and written back to the editor, which raises this
        /// handler again with the trimmed text. Example: pasting 150 characters gives remaining
        /// -10, so the count is left unchanged; the trimmed 140 characters then arrive, remaining
        /// is 0, and the label reads "0 characters left."
        /// </summary>
        void txtMessage_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            Editor editor = sender as Editor;

            if (e?.NewTextValue == null)
            {
                return;
            }

            var remaining = TitleLength - e.NewTextValue.Length;
            var newText = e?.NewTextValue.Length > TitleLength ? e.NewTextValue.Substring(0, TitleLength) : e.NewTextValue;

            if (remaining >= 0)
            {
                RemainingTitleLength = remaining;
                OnPropertyChanged(nameof(txtMessage_TextChanged));
                OnPropertyChanged(nameof(CharactersLeftTitle));
            }

            editor.Text = newText;
        }

        void TapGestureRecognizer_Tapped_6(System.Object sender, System.EventArgs e)
        {
            DescriptionMessage.Focus();
        }

        /// <summary>
        /// Works like the title handler, with DescriptionLength as the limit.
        /// </summary>
        void txtMessage_TextChanged1(System.Object sender, TextChangedEventArgs e)
        {
            Editor editor = sender as Editor;

            if (e?.NewTextValue == null)
            {
                return;
            }

            var remaining = DescriptionLength - e.NewTextValue.Length;
            var newText = e?.NewTextValue.Length > DescriptionLength ? e.NewTextValue.Substring(0, DescriptionLength) : e.NewTextValue;

            if (remaining >= 0)
            {
                RemainingDescriptionLength = remaining;
                OnPropertyChanged(nameof(txtMessage_TextChanged1));
                OnPropertyChanged(nameof(CharactersLeftDescription));
            }

            editor.Text = newText;
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            // Shrinks the preview over 250 ms and clears the image from both view and model. The
            // scale is then reset to 1 so the next preview appears at full size.
            await ImagePreview.ScaleTo(0, 250, Easing.SinOut);

            DataModel.ImageSource = null;
            ImagePreview.Source = null;
            ImagePreview.IsVisible = false;
            DataModel.ImageName = null;

            ImagePreview.Scale = 1;
        }

        void TapGestureRecognizer_Tapped_5(System.Object sender, System.EventArgs e)
        {
            TitleMessage.Focus();
        }
    }
}

/*
 * Event handlers for the projects page keep the sector and project select-all checkboxes in step
 * with item selections, toggle a project's bookmark on the server, and open a meeting request page
 * for a project's contact. The tap handlers read the tapped project from the sender's
 * BindingContext as a ProjectDetail. Each event handler reports exceptions through
 * AppCenterMethods.TrackError instead of letting them escape.
 */
using GarviRo.B2B.Views;
using GarviRo.CommonUtilities;
using GarviRo.Delegates;
using GarviRo.Delegates.Models;
using GarviRo.Helpers;
using GarviRo.ProjectsOpportunities.Models;
using PagingList;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.ProjectsOpportunities.Views
{
    public partial class ProjectsPage : BaseContentPage
    {
        /// <summary>
        /// Checking a sector sets select-all only once every sector is selected; with 4 sectors and
        /// 3 selected, nothing changes. Unchecking one clears select-all through a helper that is
        /// given the select-all handler, so that handler does not act on this change.
        /// </summary>
        void CheckBox_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            try
            {
                if (e.Value)
                {
                    if (sectors.Count == (sectors.Where(x => x.IsSelected).Count()))
                    {
                        SelectAllCheckBox_Sector.IsChecked = true;
                    }
                }
                else
                {
                    GeneralMethods.ChangeCheckbox_wihtout_RaisingEvent(SelectAllCheckBox_Sector, new EventHandler<CheckedChangedEventArgs>(SelectAllCheckBox_Sector_CheckedChanged), false);
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        /// <summary>
        /// Runs off the UI thread and stops at the first unselected project. It only ever checks
        /// chkSelectAll, never unchecks it, and an empty list leaves isSelected true, so select-all
        /// is checked then too.
        /// </summary>
        private void CheckForSelectAll()
        {
            Task.Run(() =>
            {
                bool isSelected = true;
                foreach (ProjectDetail project in MainList.IndexedItemsSource.Cast<ProjectDetail>())
                {
                    if (!project.IsSelected)
                    {
                        isSelected = false;
                        break;
                    }
                }
                if (isSelected)
                {
                    // The checkbox is a UI control, so the write goes back to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        chkSelectAll.IsChecked = true;
                    });
                }
            });
        }
        async void TapGestureRecognizer_Tapped_11(System.Object sender, System.EventArgs e)
        {
            try
            {
                var img = sender as CustomRenderers.StorageImage;
                var detail = img.BindingContext as ProjectDetail;
                if (detail != null)
                {
                    // The flag flips before the call and back when the call fails. The icon
                    // changes only after the call succeeds.
                    detail.IsBookmarked = !detail.IsBookmarked;
                    // The server gets 1 for bookmarked and 0 for removed, with the current event
                    // id as a string.
                    if (!await ApiCalls.BookMarkDelegate(detail.RegId, detail.IsBookmarked ? 1 : 0, Convert.ToString(CommonData.EventId)))
                    {
                        detail.IsBookmarked = !detail.IsBookmarked;
                        await DisplayAlert("", "Somthing went wrong", "ok");
                        return;
                    }
                    img.Source = detail.IsBookmarked ? "bookmark3.png" : "bookmark2.png";
                }
                else
                {
                    await DisplayAlert("", "Somthing went wrong", "ok");
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
        async void TapGestureRecognizer_Tapped_12(System.Object sender, System.EventArgs e)
        {
            try
            {
                var img = sender as CustomRenderers.StorageImage;
                var detail = img.BindingContext as ProjectDetail;
                if (detail != null)
                {
                    // The page opens only when IsSended is true; otherwise the tap does nothing.
                    DelegatesModel item = new DelegatesModel() { RegId = detail.RegId, FullName = detail.ContactPerson, IsSended = detail.IsSended };

                    if (item.IsSended)
                        await Navigation.PushAsync(new SendMeetingRequestPage(item) { });
                }
            }
            catch (Exception ex)
            {
                AppCenterMethods.TrackError(ex);
            }
        }
    }
}

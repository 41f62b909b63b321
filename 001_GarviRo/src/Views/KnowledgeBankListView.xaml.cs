using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using GarviRo.BusinessLogic;
using GarviRo.Models;
using GarviRo.CommonUtilities;
using GarviRo.CustomRenderers;
using GarviRo.Helpers;

namespace GarviRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KnowledgeBankListView : ContentPage
	{
        /// <summary>
        /// Collection bound to listScroll as its ItemsSource; each fetched page is appended to it,
        /// so the list grows as the user scrolls.
        /// </summary>
        public ObservableCollection<ResourceKnw> myList { get; set; }
        /// <summary>
        /// One-based page number sent to the API; listScroll_ItemAppearing increments it and Relaod
        /// resets it to 1.
        /// </summary>
        public int pageIndex = 1;

		public int pageSize;
		/// <summary>
		/// Running counter that gives each loaded item its Index across all pages; Relaod resets it
		/// to 0, so the first item gets Index 1.
		/// </summary>
		int i=0;
		/// <summary>
		/// True while a fetch is running; listScroll_ItemAppearing checks it so a second page
		/// request does not start on top of the first.
		/// </summary>
		public bool isLoading = false;
		private KnowledgeBankModel knowledgebankmdl = new KnowledgeBankModel();
		private KnowledgeBankModel _knowledgebankSearchModel = new KnowledgeBankModel();
		private KnowledgeBankModel _searchresult;
		string freeTextSearch;
		string[] selectedSectors;
		string selectedTypes;
		/// <summary>
		/// Item count after the last page that returned items; it is compared with an appearing
		/// item's Index to tell when the last loaded row has scrolled into view.
		/// </summary>
		int list_length;
		public KnowledgeBankListSearch SearchPage;
		/// <summary>
		/// Set once a load has started, so OnAppearing does not reload the list when the user
		/// navigates back to this page.
		/// </summary>
		public bool isCalled;
		public List<ResourceKnw> myListsearch { get; set; }
        /// <summary>
        /// Loads the first page right away with empty filters and sets isCalled, so the first
        /// OnAppearing does nothing.
        /// </summary>
        public KnowledgeBankListView(string title)
        {
            InitializeComponent();
            Title = title;
            myList = new ObservableCollection<ResourceKnw>();

            LoadListItems(true);
            isCalled = true;
        }

        /// <summary>
        /// "Last Search" mode: loading waits for OnAppearing, which calls FeedData because of this
        /// Title; tapping editTap opens the SearchPage that FeedData creates.
        /// </summary>
        public KnowledgeBankListView ()
		{
			InitializeComponent ();
			myList = new ObservableCollection<ResourceKnw>();

            quickLinkInactive.IsVisible = true;
            editTap.Tapped +=(e,y) => 
            {
                SearchButton();
            };
            Title = "Last Search";
		}

		protected override void OnAppearing()
		{
			try
			{
				if (isCalled == false)
				{
					if (Title == "Last Search")
					{
						FeedData();
					}
					else
					{
						LoadListItems(true);
					}
					isCalled = true;
				}
			}
			catch (Exception ex)
			{}
		}

		private void listScroll_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			var cur_item = e.Item as ResourceKnw;
			Navigation.PushAsync(new KnowlegeBankListDetails(cur_item.KmResoureId));
		}


		/// <summary>
		/// When FirsTime is true, clears and rebinds the list before fetching; fetches a page of 20
		/// with the current filters, and does nothing when there is no network.
		/// </summary>
		private async void LoadListItems(bool FirsTime)
        {
			if (FirsTime)
			{
				myList?.Clear();
				listScroll.ItemsSource = myList;
			}

			StackPgrRing.IsVisible = true;
			try
			{
				isLoading = true;
				if (GeneralMethods.IsNetworkConnected)
				{
					knowledgebankmdl = await ApiCalls.GetKnowlegeBankList(pageIndex, 20, freeTextSearch, selectedTypes, selectedSectors);
					StackPgrRing.IsVisible = false;
					if (knowledgebankmdl?.Resources != null && knowledgebankmdl.Resources.Any())
					{
						foreach (ResourceKnw cur in knowledgebankmdl.Resources)
						{
							// Pre-increment numbers items from 1: with i at 0, a page of 20 gets
							// Index 1 to 20 and the next page gets 21 to 40.
							cur.Index = ++i;
							string localIcon = string.Empty;
							// Replaces the remote type-image URL with the name of a bundled image;
							// any URL not listed becomes an empty string, so no icon is shown.
							switch (cur.KmResourceTypeImage)
							{
								case "http://media.example/Image/ResourseTypeImage/Articles.png":
									localIcon = "Articles.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/Audio.png":
									localIcon = "Audio.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/BackgroundPapers.png":
									localIcon = "backgroundpaper.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/CaseStudies.png":
									localIcon = "CaseStudies.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/ExhibitorCatalogue.png":
									localIcon = "ExhibitorCatalogue.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/Journals.png":
									localIcon = "Journals.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/MasterClasses.png":
									localIcon = "MasterClasses.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/OnlineVideos.png":
									localIcon = "OnlineVideos.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/PPT.png":
									localIcon = "PPT.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/PressClippings.png":
									localIcon = "PressClippings.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/PressReleases.png":
									localIcon = "PressReleases.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/Proceedings.png":
									localIcon = "Proceedings.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/Publications.png":
									localIcon = "Publications.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/Webinars.png":
									localIcon = "Webinars.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/AwardsRecognitions.png":
									localIcon = "award.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/WhitePapers.png":
									localIcon = "WhitePapers.png";
									break;
								case "http://media.example/Image/ResourseTypeImage/TrainingDocx.png":
									localIcon = "TrainingDocx.png";
									break;
								default:
									localIcon = "";
									break;
							}
							cur.KmResourceTypeImage = localIcon;
							myList.Add(cur);
						}
						list_length = myList.Count;
					}
					else
					{
						if (FirsTime)
						{
							// An empty first page unbinds the list, so no leftover rows from an
							// earlier search stay on screen.
							listScroll.ItemsSource = null;
						}
						StackPgrRing.IsVisible = false;
					}
				}
			}
			catch (Exception ex)
			{
				AppCenterMethods.TrackError(ex);
				await DisplayAlert("", CommonData.commonData.CustomError, "Ok");
			}
			finally
			{
				StackPgrRing.IsVisible = false;
				isLoading = false;
			}
        }

		/// <summary>
		/// Shades rows by Index: even rows are white and odd rows light gray, so Index 1 is gray
		/// and Index 2 is white.
		/// </summary>
		private void ViewCell_Appearing(object sender, EventArgs e)
		{
			int index = (((ViewCell)sender).BindingContext as ResourceKnw).Index;

			ViewCell viewCell = (ViewCell)sender;
			if (viewCell.View != null)
			{
				if (index % 2 == 0)
				{
					viewCell.View.BackgroundColor = Color.White;
				}
				else
				{
					viewCell.View.BackgroundColor = Color.FromHex("#f7f7f9");
				}
			}
		}

		/// <summary>
		/// Builds a new search page and waits for its Feeddata. The continuation then reads the
		/// stored keyword, the selected sectors and the first selected resource type, and passes
		/// them to Relaod.
		/// </summary>
		private async void FeedData()
		{
			SearchPage = new KnowledgeBankListSearch(0);

			StackPgrRing.IsVisible = true;
			await SearchPage.Feeddata().ContinueWith(t =>
			{
                try
                {
                    // Wait rethrows a failure of Feeddata, wrapped in an AggregateException, so
                    // the catch below logs it and hides the spinner.
                    t.Wait();
                    string freeText = KnowledgeBankListSearch.knowledgeBankParamaters.Keyword;
                    string[] strSectors = SearchPage.SelectedSectorList?.Select(x => x.SectorId).ToArray();
                    string selectedResType = KnowledgeBankListSearch.knowledgeBankParamaters.ResourceTypeList?.FirstOrDefault(x => x.IsSelected)?.KMResourceTypeId;
                    Relaod(freeText, strSectors, selectedResType);
                }
                catch (Exception ex)
                {
                    AppCenterMethods.TrackError(ex);
                    Device.BeginInvokeOnMainThread(() => StackPgrRing.IsVisible = false);
                }
            });
		}

		/// <summary>
		/// Stores the filters and resets paging and numbering. It then starts the load on the main
		/// thread, because FeedData calls it from a task continuation.
		/// </summary>
		public void Relaod(string FreeText, string[] SelectedSectors, string SelectedTypes)
		{
			pageIndex = 1;
			i = 0;
			freeTextSearch = FreeText;
			selectedTypes = SelectedTypes;
			selectedSectors = SelectedSectors;


			Device.BeginInvokeOnMainThread(() =>
			 {
				 LoadListItems(true);
			 });
		}

		private void SearchButton()
		{
			Navigation.PushAsync(SearchPage);
		}

		/// <summary>
		/// Infinite scroll: when the last loaded row appears and more items exist, the next page is
		/// requested. For example, with TotalCount 45 and 20 rows loaded, the row with Index 20
		/// appearing requests page 2.
		/// </summary>
		private void listScroll_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
			try
			{
				if (isLoading || (myList == null || !myList.Any()))
				{
					return;
				}
				// TotalCount comes from knowledgebankmdl, which holds the latest API response.
				if (knowledgebankmdl != null && this.list_length < knowledgebankmdl.TotalCount && (e.Item as ResourceKnw).Index == this.list_length)
				{
					pageIndex++;
					LoadListItems(false);
				}
			}
			catch (Exception ex)
			{}
        }
    }
}

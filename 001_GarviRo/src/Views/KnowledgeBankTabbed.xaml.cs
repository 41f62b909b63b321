using GarviRo.Helpers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    /// <summary>
    /// Knowledge bank: the "All" resources tab and the "Last Search" tab, which lists the
    /// resources of the last search. The toolbar search opens the search form; running a search
    /// switches to the "Last Search" tab and reloads it (KnowledgeBankListSearch).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KnowledgeBankTabbed : TabbedPage
    {
        /// <summary>
        /// The page last built, for the search form.
        /// </summary>
        public static KnowledgeBankTabbed knowledgeBankTabbed;

        public static KnowledgeBankListView LastSearchPage;

        public KnowledgeBankTabbed()
        {
            InitializeComponent();
            knowledgeBankTabbed = this;
            Children.Add(new KnowledgeBankListView("All"));
            Children.Add(LastSearchPage = new KnowledgeBankListView());
        }

        /// <summary>
        /// Shows the "Last Search" tab.
        /// </summary>
        public void ChangeCurrentPage()
        {
            CurrentPage = LastSearchPage;
        }

        private async void Search_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushAsync(new KnowledgeBankListSearch());
            }
            catch (Exception ex)
            {
                ex.TrackError();
            }
        }
    }
}

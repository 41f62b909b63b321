/*
 * Shows one project's details on a Xamarin.Forms page, and lets the caller show or hide the
 * contact section.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GarviRo.ProjectsOpportunities.Models;

namespace GarviRo.ProjectsOpportunities.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProjectsDetailsPage : ContentPage
    {
        public ProjectsDetailsPage(ProjectDetail projectDetail,bool ContactDetail_IsVisible)
        {
            // Must run first, because it creates MainStak and DetailVisiblity, which the next
            // lines use.
            InitializeComponent();

            MainStak.BindingContext = projectDetail;
            DetailVisiblity.IsVisible = ContactDetail_IsVisible;


        }



    }
}

/*
 * Fetches a list of register button settings when the page loads and turns each entry into a
 * styled button in LayOut. A click shows the entry's alert text, opens its link, or both,
 * depending on the entry's flags.
 */
using System;
using System.Threading.Tasks;
using GarviRo.BusinessLogic;
using GarviRo.Helpers;
using GarviRo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : BaseContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
            ToolbarItems.Clear();
        }
        protected override async Task LoadDataAsync()
        {
            await GetData();
        }

        public async Task GetData()
        {
            try
            {
                // The indicator stays visible for the whole fetch, and the finally block hides it
                // even if an error occurs.
                Indicator.IsVisible = true;
              
                var result = await ApiCalls.GetRegisterButton();
                // A null or empty result adds nothing.
                if (result != null && result.Count > 0)
                {

                    foreach (RegisterButton item in result)
                    {
                        Button btn = new Button 
                        {
                            Text = item.Name,
                            BackgroundColor = Color.FromHex(item.BGColor),
                            TextColor = Color.FromHex(item.TextColor), 
                            CornerRadius = item.CornerRadious,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.Center,
                            Margin = new Thickness(20,10,20,10)
                        };
                        // Each loop pass gets its own item, so every handler uses its own entry;
                        // the alert is awaited before the link opens.
                        btn.Clicked += (async (sender, args) =>
                        {
                            if (item.IsPopUp)
                            {
                                await DisplayAlert("", item.PopUpAlert, "OK");
                            }
                            if (item.IsRedirect)
                            {
                                GeneralMethods.OpenLink(item.RedirectUrl);
                            }
                        });
                        // LayOut is not cleared first, so each call appends to existing children.
                        LayOut.Children.Add(btn);
                    }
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
    }
}

using CALVIRIX.Helpers;
using CALVIRIX.Services;
using CALVIRIX.ViewModels.EmployeeContent;
using Prism.Navigation;
using Prism.Navigation.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

using Color = Xamarin.Forms.Color;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpSchedulePage : ContentPage
    {

        /// <summary>
        /// Prism's AutowireViewModel in the XAML sets the view model, so no BindingContext is
        /// assigned here.
        /// </summary>
        public EmpSchedulePage()
        {
          
            // Both calendars are built; IsAndroid and IsIOS decide which one shows.
            InitializeComponent();
           
            



        }
    }
}

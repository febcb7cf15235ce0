/*
 * Code-behind for a Xamarin.Forms page whose constructor only builds the layout declared in its
 * XAML.
 */
using CALVIRIX.Helpers;
using CALVIRIX.Services;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

using Color = Xamarin.Forms.Color;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmpSchedulePage : ContentPage
    {

        public EmpSchedulePage()
        {
          
            // Fields for named XAML elements stay null until this call has run.
            InitializeComponent();
           
            



        }
    }
}

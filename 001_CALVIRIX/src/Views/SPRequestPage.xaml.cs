/*
 * Code-behind for a Xamarin.Forms page whose content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SPRequestPage : ContentPage
  {
    public SPRequestPage ()
    {
      // Loads the XAML-declared controls; they are unusable before this call.
      InitializeComponent();
    }
  }
}

/*
 * A DataTemplate whose content comes from its XAML markup, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarHeader : DataTemplate
    {
        public CalendarHeader()
        {
            // Loads the template's content defined in its XAML markup.
            InitializeComponent();
        }
    }
}

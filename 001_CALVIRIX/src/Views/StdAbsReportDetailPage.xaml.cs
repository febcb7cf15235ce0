/*
 * Page code-behind with build-time compiled XAML; its constructor only loads that markup.
 */
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StdAbsReportDetailPage
    {
        public StdAbsReportDetailPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}

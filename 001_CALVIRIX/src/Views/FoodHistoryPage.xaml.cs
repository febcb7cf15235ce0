namespace CALVIRIX.Views {
    using Xamarin.Forms;

    public partial class FoodHistoryPage : ContentPage
    {
        public FoodHistoryPage()
        {
            this.InitializeComponent();
        }
    }
}

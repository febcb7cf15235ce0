namespace CALVIRIX.Views {
    
    
    public partial class FoodRegisterPage : global::Xamarin.Forms.ContentPage {
        
        public FoodRegisterPage() {
            // Builds the page's controls from its paired XAML markup before use.
            this.InitializeComponent();
        }
    }
}

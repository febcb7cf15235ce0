using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Controls
{
    /// <summary>
    /// One event of a calendar day (its BindingContext); a tap runs CalenderEventCommand with it.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalenderEvent : ContentView
    {
        public static readonly BindableProperty CalenderEventCommandProperty =
            BindableProperty.Create(nameof(CalenderEventCommand), typeof(ICommand), typeof(CalenderEvent));

        public CalenderEvent()
        {
            InitializeComponent();
        }

        public ICommand CalenderEventCommand
        {
            get => (ICommand)GetValue(CalenderEventCommandProperty);
            set => SetValue(CalenderEventCommandProperty, value);
        }
    }
}

/*
 * Code-behind for a Xamarin.Forms media page whose constructor builds the compiled XAML layout and
 * which declares handlers for play/pause, stop and position-slider events.
 */
using System;
using CALVIRIX.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaPage : ContentPage
    {
        public MediaPage()
        {
            InitializeComponent();
        }

        void OnPlayPauseButtonClicked(object sender, EventArgs args)
        {
        }

        void OnStopButtonClicked(object sender, EventArgs args)
        {
        }

        void OnPositionSliderValueChanged(object sender, EventArgs args)
        {
        }
    }
}

/*
 * Code-behind for a tuition page that exposes the user's name and code from settings, plus a
 * selected fee item and a fee list, each setter raising a property-changed notification so XAML
 * bindings refresh.
 */
using System.Collections.ObjectModel;
using CALVIRIX.Models;
using Prism.Mvvm;
using Xamarin.Forms;

namespace CALVIRIX.Views
{
    public partial class StdTuitionPage : ContentPage
    {
        /// <summary>
        /// Read from settings on every access, with no change notification, so bindings see only
        /// the value present when they first evaluate.
        /// </summary>
        public string UserName => Helpers.Settings.UserName;
        public string Code => Helpers.Settings.Code;

        private TuitionFeeV3 _selectedItem;
        public TuitionFeeV3 SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Assigning an equal value returns early, so bound views get no redundant
                // notification.
                if (Equals(_selectedItem, value)) return;
                _selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ObservableCollection<TuitionFeeV3> SourceList
        {
            get => _sourceList;
            set
            {
                // Reads the property getter, which returns the backing field, so this matches
                // comparing against the field directly.
                if (Equals(SourceList, value)) return;
                _sourceList = value;
                OnPropertyChanged("SourceList");
            }
        }

        private ObservableCollection<TuitionFeeV3> _sourceList;

        public StdTuitionPage()
        {
            InitializeComponent();
        }

        private void lstviewTuition_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }
    }
}

/*
 * Shows feedback details for one class. On construction it reads Settings.ObjectParameter as JSON
 * into a LopMonHoc1 and copies the subject and faculty name into bindable properties. When the
 * parameter is empty, it navigates back instead. Errors are logged, not shown to the user.
 */
using System;
using CALVIRIX.Helpers;
using Prism.Navigation;
using CALVIRIX.Models;
using Newtonsoft.Json;
using System.Reflection;

namespace CALVIRIX.ViewModels
{
    public class StdFeedbackDetailPageViewModel : BaseViewModel
    {
        public INavigationService nav;

        public StdFeedbackDetailPageViewModel(INavigationService navigationService)
                : base(navigationService)
        {
            Title = AppResources.Feedback_Title;
            // SetValue runs before nav is assigned, so nothing it does can rely on nav.
            SetValue();
            nav = navigationService;
        }

        private string calvirix_subject;
        public string CALVIRIX_SUBJECT
        {
            get { return calvirix_subject; }
            set
            {
                if (string.Equals(calvirix_subject, value, StringComparison.Ordinal)) { return; }
                calvirix_subject = value;
                OnPropertyChanged();
            }
        }
        private string calvirix_faculty_name;
        public string CALVIRIX_FACULTY_NAME
        {
            get { return calvirix_faculty_name; }
            set
            {
                if (string.Equals(calvirix_faculty_name, value, StringComparison.Ordinal)) { return; }
                calvirix_faculty_name = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A JSON body of "null" deserializes to null, so the property reads throw. That exception
        /// is caught and logged with this object's ToString() as the source.
        /// </summary>
        private void SetValue()
        {
            try
            {
                if(!string.IsNullOrEmpty(Settings.ObjectParameter))
                {
                    LopMonHoc1 lop = JsonConvert.DeserializeObject<LopMonHoc1>(Settings.ObjectParameter);
                    CALVIRIX_SUBJECT = lop.CALVIRIX_SUBJECT;
                    CALVIRIX_FACULTY_NAME = lop.CALVIRIX_FACULTY_NAME;
                }
                else
                {
                    // This runs during construction, before the page has used this ViewModel.
                    GoBack();
                }
            }
            catch (Exception ex)
            {
                LogDb.Instance.Error(ToString(), MethodBase.GetCurrentMethod().Name + "::ex:" + ex.Message);
            }
        }
    }
}

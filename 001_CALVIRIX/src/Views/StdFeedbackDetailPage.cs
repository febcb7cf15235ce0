using System;
using System.Collections.Generic;
using System.Linq;
using CALVIRIX.Helpers;
using CALVIRIX.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using static CALVIRIX.Helpers.Constant;

namespace CALVIRIX.Views
{
    /// <summary>
    /// The course feedback form of one class section, the LopMonHoc1 that StdFeedbackPage left in
    /// Settings.ObjectParameter. It is the advisor questionnaire's page with the class's subject and
    /// lecturer on top, the course's questions, and the answers sent as a TraLoiFeedback1.
    /// </summary>
    public class StdFeedbackDetailPage : StdCVHTDetailPage
    {
        private LopMonHoc1 lop;

        public StdFeedbackDetailPage()
        {
            this.SetBinding(TitleProperty, "Title");
            lblTitle.SetBinding(Label.TextProperty, "CALVIRIX_SUBJECT");
            lblName.Text = AppResources.Feedback_FacultyName;
            CALVIRIX_ADVISOR_NAME.SetBinding(Label.TextProperty, "CALVIRIX_FACULTY_NAME");
        }

        protected override async void LoadData()
        {
            lop = JsonConvert.DeserializeObject<LopMonHoc1>(Settings.ObjectParameter ?? "");
            FeedbackQuestion[] all = await LoadQuestion<FeedbackQuestion[]>(Path.WS_FEEDBACK_QUESTION + Oprid);
            if (lop == null || all == null)
            {
                return;
            }
            // A question with no answer levels ("0") is answered with a comment: the proposal.
            questions = all.Where(x => x.CALVIRIX_FB_ANS_LEVEL != "0").ToArray();
            comments = all.Where(x => x.CALVIRIX_FB_ANS_LEVEL == "0").ToArray();
            ProcessUI();
        }

        protected override void Send(List<ChiTietTraloiCVHT> answers, List<ChiTietTraloiCVHT> commentAnswers)
        {
            TraLoiFeedback1 traLoiFeedback = new TraLoiFeedback1
            {
                CALVIRIX_OPRID = UserName,
                CALVIRIX_FB_TERM = lop.CALVIRIX_FB_TERM,
                CALVIRIX_CLASS_NUMBER = lop.CALVIRIX_CLASS_NUMBER,
                CALVIRIX_STUDENT_ID = lop.CALVIRIX_STUDENT_ID,
                CALVIRIX_FACULTY_ID = lop.CALVIRIX_FACULTY_ID,
                CALVIRIX_SUBJECT_ID = lop.CALVIRIX_SUBJECT_ID,
                CALVIRIX_PROPOSE = string.Join(Environment.NewLine, commentAnswers.Select(x => x.CALVIRIX_FB_ANS_LEVEL)),
                DanhSachChiTietTraLoi1 = answers.Select(x => new ChiTietTraLoi1
                {
                    CALVIRIX_Q_ID = x.CALVIRIX_Q_ID,
                    CALVIRIX_FB_ANS_LEVEL = x.CALVIRIX_FB_ANS_LEVEL
                }).ToList()
            };
            // The user and the code of the sign-in go in the address, as Oprid holds them.
            SaveFeedback(traLoiFeedback, Path.WS_SAVEFEEDBACK + Oprid);
        }
    }
}

/*
 * Lets a teacher enter scores for each student on one exam of the class held in the page's
 * BindingContext. On first appearance, the exams for the class's department fill the picker.
 * Picking an exam loads the exam's score components, the class's registrations and any saved
 * scores, and merges them into one MyScoreModel per student. Each edited entry is parsed, checked
 * against its cap and stored, and the student's sum and average components are recomputed. Saving
 * flattens every row into Edu_Score records and posts them all as one JSON array.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Solmedex.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Solmedex.Teacher
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
 public partial class EnterScorePage : ContentPage
 {
            /// <summary>
            /// Guards the one-time exam load, so coming back to this page from another one does not
            /// refetch exams and reset the picker.
            /// </summary>
            private bool _firstAppearance = true;
            /// <summary>
            /// Holds one MyScoreModel per registered student, each holding that student's score
            /// entries. It is rebuilt on every exam change and read by the text handler and by
            /// save.
            /// </summary>
            public ObservableCollection<MyScoreModel> ModelList { get; private set; }
    public EnterScorePage()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_firstAppearance)
            {
                _firstAppearance = false;
                await GetExams();
            }
        }
        private async void Handle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the -1 index the picker reports when nothing is selected.
            if (this.pickerExams.SelectedIndex >= 0)
            {
                // The BindingContext must be a Classes instance; its Class_ID selects whose
                // registrations are loaded.
                await GetClassStudents((BindingContext as Classes).Class_ID.ToString());
            }
        }

        async Task GetExams()
        {
            try
            {
                // The loading page is initialised here and reused by GetClassStudents, which only
                // shows and hides it.
                DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                // Exams are filtered by the class's department, not by the class itself.
                var ExamDataSourse = await apiTeacher.SelectAllExamAsync(Settings.Company_ID, Settings.Branch_ID, (BindingContext as Classes).Class_Department_Ref.ToString(), Settings.AccessToken);
					this.pickerExams.ItemsSource = ExamDataSourse;

                // Hidden before the first exam is selected, because that selection raises
                // SelectedIndexChanged, which shows the loading page again for the student load.
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if(ExamDataSourse.Count>0)
                {
                    this.pickerExams.SelectedIndex = 0;
                }

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                // An authorization failure is recognised only by "401" appearing in the exception
                // message and sends the user to the login page; any other error shows a generic
                // message.
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());

                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Builds the score grid for the selected exam. Three requests fetch the exam's score
        /// components, the class's registrations and the saved scores, and then every student gets
        /// one entry per component. Example: 30 students and 3 components give 30 models of 3
        /// entries each, 90 in all, whether or not any scores were saved.
        /// </summary>
        async Task GetClassStudents(string clsID)
        {
            try
            {
                // Read before any request, so the picker must have an Edu_Exam selected.
                var examId = (this.pickerExams.SelectedItem as Edu_Exam).Exam_ID.ToString();
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();

                ApiTeacher apiTeacher = new ApiTeacher();
                var ExamScoreList = await apiTeacher.SelectAllEdu_ExamScoreAsync(examId, Settings.AccessToken);

                var StudentsList = await apiTeacher.SelectAllRegistrationAsync(clsID, Settings.AccessToken);
                var scores = await apiTeacher.SelectAllEdu_ScoreAsync(clsID, examId, Settings.AccessToken);
                ModelList = new ObservableCollection<MyScoreModel>();
               
                foreach (var item in StudentsList)
                {
					var scoreList = new List<MyEdu_Score>();
                    foreach (var examScore in ExamScoreList) // For each student we search for all exam scores
                    {
                        // Copies the component's cap, formula, order, names, type and final flag,
                        // so the entry can be validated and recomputed without looking the
                        // component up again.
                        MyEdu_Score score = new MyEdu_Score();
                        score.ExamScore_TopOfScore = examScore.ExamScore_TopOfScore;
                        score.ExamScore_CalcParam = examScore.ExamScore_CalcParam;
                        score.ExamScore_Formula = examScore.ExamScore_Formula;
                        score.ExamScore_FormulaDesc = examScore.ExamScore_FormulaDesc;
                        score.ExamScore_Order = examScore.ExamScore_Order;
                        score.ExamScore_Name = examScore.ExamScore_Name;
                        score.ExamScore_LName = examScore.ExamScore_LName;
                        score.Score_Exam_Ref= examScore.ExamScore_Exam_Ref;
                        score.Score_ExamScore_Ref = examScore.ExamScore_ID;
                        score.Score_Registration_Ref = item.Registration_ID;
                        score.ExamScore_Type = examScore.ExamScore_Type;
                        score.ExamScore_FinalScore = examScore.ExamScore_FinalScore;
                        // A saved score must match on both registration and component; the first
                        // match wins if several exist.
                        var found =scores.FirstOrDefault(x => x.Score_Registration_Ref == item.Registration_ID && x.Score_ExamScore_Ref == examScore.ExamScore_ID);
                        if(found!=null)
                        {
                            score.Score_ID = found.Score_ID;
                            score.Score_Score = found.Score_Score;
                            scoreList.Add(score);
                            }
                        else
                        {
                            // A student and component pair with no saved score gets ID 0 and score
                            // 0, and is still sent on save with that ID.
                            score.Score_ID = 0;
                            score.Score_Score = 0;
                             scoreList.Add(score);
                        }


                    }
                    var model = new MyScoreModel(scoreList);
                    model.Registration_ID = item.Registration_ID;
                    model.Student_Code = item.Student_Code;
                    model.Student_NCode = item.Student_NCode;
                    model.Student_FName = item.Student_FName;
                    model.Student_LName = item.Student_LName;
                    model.Student_Picture = item.Student_Picture;
                    ModelList.Add(model);

                }

                // The list is assigned on the main thread because the ListView is a UI element.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ScoresListView.ItemsSource = ModelList;
                });

                DependencyService.Get<ILodingPageService>().HideLoadingPage();

            }
            catch (Exception ex)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
                if (ex.Message.Contains("401"))
                {
                    await Navigation.PushAsync(new Login());

                }
                else
                {
                    DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                }
            }
        }

        /// <summary>
        /// Returns false when no score grid has been loaded or it is empty, and true otherwise.
        /// </summary>
        private bool CheckScores()
        {
            bool isDone=true;
            if (ModelList == null||ModelList.Count==0)
            {
                return false;
            }

            foreach (var item in ModelList)
            {
                foreach (var scr in item)
                {
                    Edu_Score score = new Edu_Score
                    {
                        Score_ID=scr.Score_ID,
                        Score_Registration_Ref = scr.Score_Registration_Ref,
                        Score_Exam_Ref = scr.Score_Exam_Ref,
                        Score_ExamScore_Ref = scr.Score_ExamScore_Ref,
                        Score_Score = scr.Score_Score,
                        ExamScore_Type=scr.ExamScore_Type,
                        ExamScore_FinalScore=scr.ExamScore_FinalScore
                    };
                }
            }
            return isDone;
        }

        /// <summary>
        /// Runs on every text change in a score entry. The text is parsed with the invariant
        /// culture, so "." is the decimal mark. A value above the component's ExamScore_TopOfScore
        /// is rejected and the entry is reset to "0", which raises this handler again and stores 0.
        /// A valid value is stored on the bound MyEdu_Score, and then the student's derived
        /// components are recomputed.
        /// </summary>
        private async void Handle_TextChanged(object sender, TextChangedEventArgs e)
        {
            var txt = (sender as Entry).Text;
            
            if (txt == "")
                txt = "0"; // an emptied field counts as no score
            txt=txt.Replace("/","."); // For persian keyboard!!!
            double per=0 ;
           
            // On a parse failure the stored score keeps its previous value.
            if (!double.TryParse(txt, NumberStyles.Any, CultureInfo.InvariantCulture, out per))
            {
                await DisplayAlert("خطا", "نمره را صحیح وارد نمایید" + (sender as Entry).Text, "تایید");
                return;
            }

            // Each entry's BindingContext is the MyEdu_Score it edits; if there is none, nothing
            // is stored.
            MyEdu_Score item = (MyEdu_Score)(sender as Entry).BindingContext;
            if (item == null)
                return;

            if (per > item.ExamScore_TopOfScore)
            {
                per = 0;
                await DisplayAlert("خطا", "سقف نمره رعایت نشده است", "تایید");
                (sender as Entry).Text = "0";
                return;
            }
            item.Score_Score = per;
            // The group is every model whose Registration_ID matches the edited entry's
            // registration, so only that student's totals change.
            var ScoresGroup = ModelList.Where(x => x.Registration_ID == item.Score_Registration_Ref).ToList();
            if (ScoresGroup != null)
            {
                // sum and count are declared outside the loop, so they accumulate over every model
                // in the group.
                double sum = 0;
                int count = 0;
                    foreach (var mainScore in ScoresGroup)
                {

                    foreach (var scr in mainScore)
                    {
                        // Only type 0 components feed the totals; derived components are never
                        // added to sum. Example: simple scores 12 and 18 give sum 30 and count 2.
                        if (scr.ExamScore_Type == 0)// simple Score 
                        {
                         
                            sum += scr.Score_Score;
                            count++;
                        }
                    }

                    foreach (var scr in mainScore)
                    {
                        // A type 1 component takes the sum, which is 30 in the example above.
                        if (scr.ExamScore_Type == 1) // Sum of scores 
                        {
                            scr.Score_Score = sum;
                            // The entry is also looked up through ModelList by registration and
                            // component reference and given the same value.
                            var gFound =ModelList.FirstOrDefault(X => X.Registration_ID == item.Score_Registration_Ref);
                            var fFound = gFound.FirstOrDefault(s => s.Score_ExamScore_Ref == scr.Score_ExamScore_Ref);
                            fFound.Score_Score =sum;
                        }
                        if (scr.ExamScore_Type == 2) //  Average of scores 
                        {
                            // A type 2 component takes sum/count, which is 30/2 = 15 in the
                            // example. If sum is 0, because every simple score is 0 or none exist,
                            // it is set to 0, which also avoids dividing by a zero count.
                            if (sum>0&&count>0)
                            {
                                scr.Score_Score = sum/count;
                                var gFound =ModelList.FirstOrDefault(X => X.Registration_ID == item.Score_Registration_Ref);
                                var fFound = gFound.FirstOrDefault(s => s.Score_ExamScore_Ref == scr.Score_ExamScore_Ref);
                                fFound.Score_Score = scr.Score_Score;
                            }
                            else{
                                scr.Score_Score = 0;
                                var gFound =ModelList.FirstOrDefault(X => X.Registration_ID == item.Score_Registration_Ref);
                                var fFound = gFound.FirstOrDefault(s => s.Score_ExamScore_Ref == scr.Score_ExamScore_Ref);
                                fFound.Score_Score = scr.Score_Score;
                            }                            
                        }

                    }
                }
            }

        }

     /// <summary>
     /// Requires internet access and a confirmation before anything is sent. Every entry of every
     /// student is copied into an Edu_Score, including unsaved ones with ID 0 and the derived sum
     /// and average entries, and all are posted as one JSON array string.
     /// </summary>
     private async void btnSave_clicked(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                var m = "اینترنت شما قطع است";
                DependencyService.Get<IMessage>().ShortTime(m);
                return;
            }

            bool result = await this.DisplayAlert("اخطار", "آیا مطمئن هستید؟", "بله", "خیر");
            if (result)
            {
                try
                {
                    DependencyService.Get<ILodingPageService>().InitLoadingPage(new LoadingIndicatorPage1());
                    DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                    ApiTeacher apiTeacher = new ApiTeacher();
                    List<Edu_Score> ScoreList=new List<Edu_Score>();
                    foreach (var item in ModelList)
                    {
                        foreach (var scr in item)
                        {
                            Edu_Score score = new Edu_Score
                            {
                                Score_ID=scr.Score_ID,
                                Score_Registration_Ref = scr.Score_Registration_Ref,
                                Score_Exam_Ref = scr.Score_Exam_Ref,
                                Score_ExamScore_Ref = scr.Score_ExamScore_Ref,
                                Score_Score = scr.Score_Score,
                                ExamScore_Type=scr.ExamScore_Type,
                                ExamScore_FinalScore=scr.ExamScore_FinalScore
                            };
                            ScoreList.Add(score);
                        }
                    }
                   
                    var list = JArray.FromObject(ScoreList).ToString();
                    HttpResponseMessage response = await apiTeacher.SaveScoresAsync(list, Settings.AccessToken);
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (response.IsSuccessStatusCode)
                    {
                        var msg = response.Content.ReadAsStringAsync().Result;
                        // Backslashes and the surrounding quotes are removed from the server body,
                        // so a JSON-encoded string appears as plain text; success and failure
                        // differ only in the alert title.
                        msg = msg.Replace("\\", "").Trim('"');
                        await DisplayAlert("پیام", msg, "تایید");

                    }
                    else
                    {
                        var msg = response.Content.ReadAsStringAsync().Result;
                        msg = msg.Replace("\\", "").Trim('"');
                        await DisplayAlert("خطا", msg, "تایید");
                    }

                }
                catch (Exception ex)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                    if (ex.Message.Contains("401"))
                    {
                        await Navigation.PushAsync(new Login());

                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongTime("متاسفانه خطایی رخ داده است");
                    }
                }
            }

        }
 }
}

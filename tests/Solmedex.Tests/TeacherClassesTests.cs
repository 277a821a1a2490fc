/*
 * Exercises the teacher screens: the class list filtered by term and status, a class's four tabs,
 * attendance and held confirmation of sessions, score entry with computed totals and averages, and
 * online rooms. Helpers log in as the seed teacher to reach a menu entry or class 1, and read
 * attendance and score rows from Store. Attendance yields null when no row exists, which lets
 * tests prove that a refused save stored nothing, while Score throws on a missing row. Steps
 * chain, so each assertion depends on where the earlier ones left the app, including going back
 * and Offline().
 */
using System.Linq;
using SolmedexApi;
using Xunit;

namespace Solmedex.Tests
{
    // The seed teacher (customer 2) has classes 1, 4, 5 running this term, 3 next term and 2 finished last term.
    // Class 1 has 4 students (registrations 1, 7, 6, 4 in list order) and sessions 1-6: 1-4 held and confirmed,
    // 5 today, 6 still to come.
    public class TeacherClassesTests : AppTest
    {
        /// <summary>
        /// Logs in with the seed teacher's code and password, opens the given menu entry and
        /// returns its screen.
        /// </summary>
        string Teacher(int menuItem) => LoginMenu("0023456789", "2345", menuItem);

        // Classes page → this term's running classes → class 1.
        string Class1(bool login = true)
        {
            // Passing false reuses a login already made, as when a test returns to class 1 from
            // the sessions menu.
            if (login)
            {
                Login("0023456789", "2345");
            }
            Menu(2);
            // The term picker starts on the next term, which has no running classes. Position 2 is
            // the current term, where class 1 is listed first.
            Do("pick pickerTerm 2");
            return Do("cell ClassesListView 1 frmClass");
        }

        /// <summary>
        /// SingleOrDefault gives null when the session has no row for the registration, so a
        /// refused save can be shown to have stored nothing.
        /// </summary>
        Edu_Attendance Attendance(long session, long reg) =>
            Store.L<Edu_Attendance>().SingleOrDefault(a => a.Attendance_ClassSessions_Ref == session && a.Attendance_Registration_Ref == reg);

        /// <summary>
        /// Single throws when no score row was written, so reading a score also proves it was
        /// saved.
        /// </summary>
        double Score(long reg, long item) => Store.L<Edu_Score>().Single(s => s.Score_Registration_Ref == reg && s.Score_ExamScore_Ref == item).Score_Score;

        [Fact]
        public void MyClassesOpensAClassWithItsFourTabs()
        {
            var screen = Class1();
            Assert.Contains("ClassInfoPage \"مشخصات کلاس\" > ClassDetailPage", screen);
            Assert.Contains("lblCourseName Label: Starter", screen);
            Assert.Contains("lblTermName Label: ترم جاری", screen);
            Assert.Contains("tabs: 1 مشخصات کلاس* | 2 زمان برگزاری | 3 جلسات | 4 دانشپذیران", screen);
            screen = Do("tab 2");
            Assert.Contains("1. شنبه | 17:00 | 19:00", screen);
            screen = Do("tab 3");
            Assert.Contains("SessionsListView ListView: 6 items", screen);
            screen = Do("tab 4");
            Assert.Contains("StudentsListView ListView: 4 items", screen);
            Assert.Contains("1. سارا | احمدی | 1", screen);
            Do("tab 1");
            Assert.Contains("ClassSessionPage \"جلسات\"", Do("tap btnAttend"));
        }

        // Status 0 running, 1 not started, 2 finished, within the picked term; an empty result says so.
        [Fact]
        public void TheClassListFollowsTermAndStatus()
        {
            var screen = Teacher(2);
            Assert.Contains("pickerTerm Picker: \"ترم\" ترم آینده (1 ترم آینده | 2 ترم جاری | 3 ترم گذشته)", screen);
            Assert.Contains("ClassesListView ListView: 0 items", screen);
            Assert.Contains("کلاسی یافت نشد", screen);
            // Picker positions run one ahead of the statuses. Position 2 shows not-started classes
            // (here class 3 of the next term), position 1 shows running classes and position 3
            // shows finished ones.
            screen = Do("pick pickerStatus 2");
            Assert.Contains("ClassesListView ListView: 1 items\n      1. Elementary | حضوری | ترم آینده | 3", screen);
            Do("pick pickerTerm 2");
            Assert.Contains("ClassesListView ListView: 3 items\n      1. Starter | حضوری | ترم جاری | 1\n      2. Starter | آنلاین | ترم جاری | 4\n      3. Kids 1", Do("pick pickerStatus 1"));
            Do("pick pickerTerm 3");
            Assert.Contains("ClassesListView ListView: 1 items\n      1. Elementary | حضوری | ترم گذشته | 2", Do("pick pickerStatus 3"));
            Do("cell ClassesListView 1 frmClass");
            Assert.Contains("SessionsListView ListView: 1 items", Do("tab 3"));
            // A finished class refuses attendance with an alert and leaves the teacher on its
            // session list.
            screen = Do("cell SessionsListView 1 frmSession");
            Assert.Contains("alert \"پیام\": این کلاس خاتمه یافته است و امکان حضور و غیاب مقدور نیست", screen);
            Assert.Contains("> ClassSessionPage \"جلسات\"", Do("answer تایید"));
        }

        [Fact]
        public void AttendanceOfTodaysSessionIsSavedConfirmedAndShownAgain()
        {
            var screen = Teacher(4);
            Assert.Contains("SessionsListView ListView: 2 items", screen);
            Assert.Contains("1. Starter | جلسه 5 | 17:00 | 19:00 | کلاس ۱۰۱ | تایید برگزاری: False", screen);
            screen = Do("item SessionsListView 1");
            Assert.Contains("1. سارا | احمدی | 1 | btnStatus[وضعیت 0]", screen);
            // Each tap steps a row's status by one, so one, two, one and three taps leave rows 1
            // to 4 at 1, 2, 1 and 3.
            Do("cell AttendanceListView 1 btnStatus");
            Do("cell AttendanceListView 2 btnStatus");
            Do("cell AttendanceListView 2 btnStatus");
            Do("cell AttendanceListView 3 btnStatus");
            Do("cell AttendanceListView 4 btnStatus");
            Do("cell AttendanceListView 4 btnStatus");
            screen = Do("cell AttendanceListView 4 btnStatus");
            Assert.Contains("2. ندا | جعفری | 6 | btnStatus[وضعیت 2]", screen);
            Assert.Contains("4. پریسا | نوری | 8 | btnStatus[وضعیت 3]", screen);
            Assert.Contains("alert \"اخطار\": آیا مطمئن هستید؟", Do("tap btnSave"));
            // All four rows are non-zero, so the confirmed save stores four rows.
            Assert.Contains("alert \"پیام\": حضور و غیاب 4 دانشپذیر ثبت شد", Do("answer بله"));
            Do("answer تایید");
            Assert.Equal(1, Attendance(5, 1).Attendance_Status);
            Assert.Equal(2, Attendance(5, 7).Attendance_Status);
            Assert.Equal(3, Attendance(5, 4).Attendance_Status);

            // Confirming with yes sets the held flag both in the row and in Store.
            Do("tap btnConfirm");
            Assert.Contains("تایید برگزاری: True", Do("answer بله"));
            Assert.True(Store.Get<Edu_ClassSessions>(5).ClassSessions_TeacherConfirmed);

            Do("back");
            // Reopening the session shows the saved statuses instead of zeros.
            screen = Do("item SessionsListView 1");
            Assert.Contains("1. سارا | احمدی | 1 | btnStatus[وضعیت 1]", screen);
            Assert.Contains("2. ندا | جعفری | 6 | btnStatus[وضعیت 2]", screen);
            Assert.Contains("4. پریسا | نوری | 8 | btnStatus[وضعیت 3]", screen);
        }

        // Every status must be set; a tap steps 0 → 1 → 2 → 3 → 0; a session still to come can be neither saved
        // nor confirmed; the held flag shows the answer given.
        [Fact]
        public void AttendanceChecksItsStatusesTheDateAndTheConfirmAnswer()
        {
            Teacher(4);
            Do("item SessionsListView 1");
            Assert.Contains("alert \"خطا\": لطفا وضعیت همه دانشپذیران را مشخص نمایید", Do("tap btnSave"));
            Do("answer تایید");
            // Four taps bring row 1 back to 0. With the other rows at 1 the save is still refused,
            // and registration 7 gets no row.
            foreach (var status in new[] { 1, 2, 3, 0 })
            {
                Assert.Contains("1. سارا | احمدی | 1 | btnStatus[وضعیت " + status + "]", Do("cell AttendanceListView 1 btnStatus"));
            }
            Do("cell AttendanceListView 2 btnStatus");
            Do("cell AttendanceListView 3 btnStatus");
            Do("cell AttendanceListView 4 btnStatus");
            Assert.Contains("alert \"خطا\": لطفا وضعیت همه دانشپذیران را مشخص نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Assert.Null(Attendance(5, 7));

            Do("back");
            Class1(false);
            Do("tab 3");
            // The future session still opens and can be edited after its warning toast; the
            // refusal comes on save.
            var screen = Do("cell SessionsListView 6 frmSession");
            Assert.Contains("toast: شما مجاز به ثبت در تاریخ جاری و قبل از آن می باشید", screen);
            for (int i = 1; i <= 4; i++)
            {
                Do("cell AttendanceListView " + i + " btnStatus");
            }
            Assert.Contains("alert \"خطا\": شما مجاز به ثبت حضور و غیاب در تاریخ جاری و قبل از آن می باشید", Do("tap btnSave"));
            Do("answer تایید");
            Assert.Null(Attendance(6, 1));
            // Confirming the future session fails with an error toast and leaves the flag False.
            Do("tap btnConfirm");
            screen = Do("answer بله");
            Assert.Contains("toast: عملیات مورد نظر متاسفانه به علت بروز خطا انجام نشد", screen);
            Assert.Contains("تایید برگزاری: False", screen);
            Assert.False(Store.Get<Edu_ClassSessions>(6).ClassSessions_TeacherConfirmed);

            Do("back");
            // Session 4 starts confirmed, so a yes leaves it True and only the no turns it False.
            Assert.Contains("تایید برگزاری: True", Do("cell SessionsListView 4 frmSession"));
            Do("tap btnConfirm");
            Assert.Contains("تایید برگزاری: True", Do("answer بله"));
            Assert.True(Store.Get<Edu_ClassSessions>(4).ClassSessions_TeacherConfirmed);
            Do("tap btnConfirm");
            Assert.Contains("تایید برگزاری: False", Do("answer خیر"));
            Assert.False(Store.Get<Edu_ClassSessions>(4).ClassSessions_TeacherConfirmed);

            // a list that could not be loaded is asked for again on save
            Do("back");
            Offline();
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Do("cell SessionsListView 5 frmSession"));
            // Saving after the failed load, while still offline, gives the error toast again
            // instead of a crash.
            screen = Do("tap btnSave");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        [Fact]
        public void ScoresAreSavedAndShownAgainAlsoToTheStudent()
        {
            Class1();
            // On the class page, btnPay opens score entry with the exam picker on its first exam
            // and each item row starting at 0 beside its top score.
            var screen = Do("tap btnPay");
            Assert.Contains("pickerExams Picker: \"آزمون\" آزمون پایان ترم (1 آزمون پایان ترم | 2 آزمون میان ترم | 3 آزمون تعیین سطح | 4 آزمونک ها)", screen);
            Assert.Contains("== سارا | احمدی | 1 ==\n      1. Listening | (از 25) | entScore«0»", screen);
            Do("type ScoresListView/1/entScore 20");
            // "21/5" is read as 21.5, and the total row sums the four items: 20 + 21.5 + 24 + 25 =
            // 90.5.
            Do("type ScoresListView/2/entScore 21/5");
            Do("type ScoresListView/3/entScore 24");
            screen = Do("type ScoresListView/4/entScore 25");
            Assert.Contains("5. جمع کل | (از 100) | entScore«90.5»", screen);
            Do("tap btnSave");
            // The count reported is 20: four students times five rows, total row included. Every
            // row is saved, even the untouched ones at 0.
            Assert.Contains("alert \"پیام\": 20 نمره ثبت شد", Do("answer بله"));
            Do("answer تایید");
            Assert.Equal(21.5, Score(1, 2));
            Assert.Equal(90.5, Score(1, 5));
            // The total is also copied to the registration's own score.
            Assert.Equal(90.5, Store.Get<Edu_Registration>(1).Registration_Score);

            Do("back");
            screen = Do("tap btnPay");
            Assert.Contains("2. Speaking | (از 25) | entScore«21.5»", screen);
            Assert.Contains("5. جمع کل | (از 100) | entScore«90.5»", screen);
            // Each exam keeps its own scores: the second exam shows its stored 40.
            Assert.Contains("1. کتبی | (از 50) | entScore«40»", Do("pick pickerExams 2"));

            StudentMenu(2);
            Do("cell ClassesListView 2 frmClass");
            screen = Do("tab 4");
            Assert.Contains("2. Speaking | نمره: 21.5 | از 25", screen);
            Assert.Contains("5. جمع کل | نمره: 90.5 | از 100", screen);
        }

        // A score above the item's top is refused and reset to 0, a non-number is refused ("/" is the decimal
        // point of the Persian keyboard); sum items add and average items average the simple items.
        [Fact]
        public void ScoreEntryChecksTheTopScoreAndComputesSumsAndAverages()
        {
            Class1();
            Do("tap btnPay");
            Do("type ScoresListView/1/entScore 20");
            // 26 is above the top of 25. After the reset, the total is only row 1's 20.
            var screen = Do("type ScoresListView/2/entScore 26");
            Assert.Contains("alert \"خطا\": سقف نمره رعایت نشده است", screen);
            screen = Do("answer تایید");
            Assert.Contains("2. Speaking | (از 25) | entScore«0»", screen);
            Assert.Contains("5. جمع کل | (از 100) | entScore«20»", screen);
            // The refusal text ends with the rejected input.
            Assert.Contains("alert \"خطا\": نمره را صحیح وارد نمایید1x", Do("type ScoresListView/3/entScore 1x"));
            Do("answer تایید");
            Do("type ScoresListView/3/entScore 2/5");
            // an emptied field counts as no score
            screen = Do("type ScoresListView/1/entScore");
            Assert.Contains("1. Listening | (از 25) | entScore«0»", screen);
            Assert.Contains("5. جمع کل | (از 100) | entScore«2.5»", screen);
            Do("type ScoresListView/1/entScore 20");
            // With row 1 at 20 again, the total is 20 + 2.5 = 22.5. Each student takes five rows,
            // so row 6 is the next student's first item, and that student's total in row 10
            // becomes 7.
            Assert.Contains("5. جمع کل | (از 100) | entScore«22.5»", Do("type ScoresListView/6/entScore 7"));
            Assert.Contains("10. جمع کل | (از 100) | entScore«7»", Do("show"));

            Do("pick pickerExams 4");
            // Exam 4's average row divides by both items even when one is empty. 15 alone gives
            // (15 + 0) / 2 = 7.5, and adding 18 gives (15 + 18) / 2 = 16.5.
            Assert.Contains("3. میانگین | (از 20) | entScore«7.5»", Do("type ScoresListView/1/entScore 15"));
            Assert.Contains("3. میانگین | (از 20) | entScore«16.5»", Do("type ScoresListView/2/entScore 18"));
            Do("tap btnSave");
            Do("answer بله");
            Assert.Equal(16.5, Score(1, 13));
            // Registration 4 is last in the list and was never typed into, so its average is
            // stored as 0.
            Assert.Equal(0, Score(4, 13));
        }

        [Fact]
        public void AnOnlineClassRoomOpensItsLink()
        {
            var screen = Teacher(3);
            Assert.Contains("ClassesListView ListView: 1 items\n      1. Starter | Starter آنلاین | آنلاین | 4", screen);
            screen = Do("cell ClassesListView 1 frmClass");
            Assert.Contains("RoomsListView ListView: 2 items", screen);
            // The active room's link carries the host role and the teacher's code.
            Assert.Contains("link: https://skyroom.example.com/ch/solmedex/starter-online?role=host&user=0023456789", Do("cell RoomsListView 1 frmRoom"));
            Assert.Contains("alert \"خطا\": این اتاق مجازی فعال نمی باشد", Do("cell RoomsListView 2 frmRoom"));
            Do("answer تایید");

            Offline();
            screen = Do("cell RoomsListView 1 frmRoom");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            // Offline, the tap ends in the error toast, with the loading indicator removed and no
            // crash.
            Assert.DoesNotContain("LoadingIndicatorPage1", screen);
            Assert.DoesNotContain("crash:", screen);
        }
    }
}

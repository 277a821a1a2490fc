/*
 * Exercises the student's class pages against the seeded store. It covers the registration list
 * and its tabs, scores and pass status, and session confirmation. It also covers pricing for a new
 * registration, and refusals for a duplicate, a full class, a closed period or a debt. Tests
 * change store rows directly, then reopen or re-pick a view so the page reads them again.
 * OpenClass3 is the shared route to the next term's Elementary class, reached from student menu
 * item 7.
 */
using System;
using System.Linq;
using SolmedexApi;
using Xunit;

namespace Solmedex.Tests
{
    // The seed student (customer 1) has registrations 1 (Starter عصر, class 1), 2 (last term, passed) and 3 (online).
    public class StudentClassesTests : AppTest
    {
        /// <summary>
        /// Later screens show changes made through this row, which the pricing test relies on.
        /// </summary>
        Edu_Class Class(long id) => Store.Get<Edu_Class>(id);

        // New registration with the next term's Elementary class (class 3: 18 sessions of 250,000) open.
        string OpenClass3()
        {
            StudentMenu(7);
            // Term 2 is the next term. The course pick that follows lists class 3 first.
            Do("pick pickerTerm 2");
            Assert.Contains("1. 3 | Elementary عصر | حضوری", Do("pick pickerCourse 2"));
            // Opening the class gives its registration screen, with a fee of 18 × 250,000 =
            // 4,500,000.
            return Do("cell ClassesListView 1 frmClass");
        }

        [Fact]
        public void MyClassesShowsARegistrationWithItsTabs()
        {
            var screen = StudentMenu(2);
            Assert.Contains("ClassesListView ListView: 3 items", screen);
            // Registration 1 is listed second of the three seeded registrations.
            Assert.Contains("2. 1 | Starter | Starter عصر | ترم جاری | استاد: رضا کریمی | تایید شده: True", screen);

            screen = Do("cell ClassesListView 2 frmClass");
            Assert.Contains("lblCourseName Label: Starter\n", screen);
            Assert.Contains("lblClassTitle Label: Starter\n", screen);
            Assert.Contains("tabs: 1 مشخصات* | 2 زمان کلاس | 3 پرداخت ها | 4 نمرات | 5 حضور و غیاب", screen);
            Assert.Contains("1. شنبه | از 17:00 | تا 19:00", Do("tab 2"));
            screen = Do("tab 3");
            // The final amount of 4,600,000, less 3,000,000 paid, leaves 1,600,000.
            Assert.Contains("مبلغ نهایی: 4,600,000", screen);
            Assert.Contains("پرداخت شده: 3,000,000", screen);
            Assert.Contains("مانده: 1,600,000", screen);
            Assert.Contains("btnPay Button: پرداخت", screen);
            Assert.Contains("PaymentsListView ListView: 2 items", screen);
            // The first score type has no scores. Picking type 2 shows the midterm with a total of
            // 82 out of 100.
            Assert.Contains("ScoresListView ListView: 0 items", Do("tab 4"));
            screen = Do("pick pickerScoreType 2");
            Assert.Contains("pickerExams Picker: \"آزمون\" آزمون میان ترم", screen);
            Assert.Contains("3. جمع کل | نمره: 82 | از 100", screen);
            Assert.Contains("AttendListView ListView: 4 items", Do("tab 5"));
        }

        // Pass status: the final exam's total against the exam's pass score, "0" (unknown) until there is one.
        [Fact]
        public void ScoresShowThePassStatusOfEachExam()
        {
            StudentMenu(2);
            var screen = Do("cell ClassesListView 3 frmClass");
            // Registration 2 from last term is the passed one, ranked first in its class.
            Assert.Contains("lblRegistration_Condition Label: قبول", screen);
            Assert.Contains("lblRankInClass Label: 1", screen);
            screen = Do("tab 4");
            Assert.Contains("lblExamName Label: آزمون پایان ترم", screen);
            Assert.Contains("وضعیت: قبول", screen);
            Assert.Contains("ScoresListView ListView: 5 items", screen);
            Do("back");

            // Score 13 is registration 1's midterm total. At 49 the exam shows fail and at 50
            // pass, so 50 is the lowest passing total.
            Store.L<Edu_Score>().Single(s => s.Score_ID == 13).Score_Score = 49;
            Do("cell ClassesListView 2 frmClass");
            Assert.Contains("وضعیت: نامشخص", Do("tab 4"));
            Assert.Contains("وضعیت: مردود", Do("pick pickerScoreType 2"));
            Store.L<Edu_Score>().Single(s => s.Score_ID == 13).Score_Score = 50;
            // Picking type 1 and then type 2 again makes the page read the scores anew, so the
            // edited score shows.
            Do("pick pickerScoreType 1");
            screen = Do("pick pickerScoreType 2");
            Assert.Contains("وضعیت: قبول", screen);
            Assert.Contains("3. جمع کل | نمره: 50 | از 100", screen);
        }

        // The student confirms a held session or says it was not held; a session still to come is refused.
        [Fact]
        public void SessionConfirmIsStoredForHeldSessionsOnly()
        {
            StudentMenu(2);
            Do("cell ClassesListView 2 frmClass");
            Do("tap btnSession");
            Do("item SessionsListView 5");
            var screen = Do("answer بله");
            Assert.Contains("5. جلسه 5 |", screen);
            // The flag is checked just before item 6's line begins, so it is item 5's own row that
            // changed.
            Assert.Contains("| تایید برگزاری: True\n      6.", screen);
            Assert.Contains("toast: عملیات مورد نظر انجام شد", screen);
            Do("item SessionsListView 4");
            // Session 4, three days ago, answered "no", stays unconfirmed on screen but gets a
            // stored row with false, as the last check shows.
            Assert.Contains("4. جلسه 4 | تاریخ: " + DateTime.Today.AddDays(-3).ToString("yyyy/MM/dd") + " | از ساعت 17:00 | تا ساعت 19:00 | کلاس ۱۰۱ | تایید برگزاری: False", Do("answer خیر"));
            Do("item SessionsListView 6");
            // Item 6 is a session still to come, so only the error toast appears.
            Assert.Contains("toast: عملیات مورد نظر متاسفانه به علت بروز خطا انجام نشد", Do("answer بله"));

            var rows = Store.L<Edu_SessionConfirm>().Where(x => x.SessionConfirm_Customer_Ref == 1).OrderBy(x => x.SessionConfirm_Session_Ref).ToList();
            // Only sessions 4 and 5 have rows for customer 1. The refused session 6 wrote none.
            Assert.Equal(new[] { (4L, false), (5L, true) }, rows.Select(x => (x.SessionConfirm_Session_Ref, x.SessionConfirm_Confirmed)));
        }

        [Fact]
        public void NewRegistrationWithStuffShowsInMyClasses()
        {
            var screen = OpenClass3();
            Assert.Contains("شهریه: 4,500,000", screen);
            Assert.Contains("لوازم: 1,000,000", screen);
            // The 1,000,000 of preselected stuff brings the final amount to 4,500,000 + 1,000,000
            // = 5,500,000.
            Assert.Contains("مبلغ نهایی: 5,500,000", screen);
            Assert.Contains("3. جزوه هر جلسه | 20,000 | تعداد: 18 | انتخاب شده: False", screen);
            screen = Do("cell ClassListView 3 btnStuff");
            Assert.Contains("3. جزوه هر جلسه | 20,000 | تعداد: 18 | انتخاب شده: True", screen);
            // Selecting the per-session handout adds 18 × 20,000 = 360,000, giving stuff of
            // 1,360,000 and a final amount of 5,860,000.
            Assert.Contains("لوازم: 1,360,000", screen);
            Assert.Contains("مبلغ نهایی: 5,860,000", screen);

            // a per-session item the class checks beforehand counts every session from the start
            Do("back");
            // With class-stuff link 4 checked in the store, item 3 comes preselected when the
            // class is reopened, with the same totals as the manual pick.
            Store.Get<Edu_ClassStuffRel>(4).Stuff_Checked = true;
            screen = Do("cell ClassesListView 1 frmClass");
            Assert.Contains("3. جزوه هر جلسه | 20,000 | تعداد: 18 | انتخاب شده: True", screen);
            Assert.Contains("لوازم: 1,360,000", screen);
            Assert.Contains("مبلغ نهایی: 5,860,000", screen);
            Assert.Contains("1. یکشنبه | از 10:00 | تا 12:00", Do("tab 2"));
            Do("tab 1");

            Do("tap btnRegister");
            Assert.Contains("ثبت نام شما بصورت موقت و تایید نشده ثبت شد", Do("answer بله"));
            // Answering "later" skips payment and opens the new registration's info page, which
            // shows it as unconfirmed.
            screen = Do("answer بعدا");
            Assert.Contains("RegistrationInfo \"مشخصات\" > RegInfo", screen);
            Assert.Contains("lblRegistration_Ok Label: تایید نشده", screen);
            var reg = Store.L<Edu_Registration>().Single(r => r.Registration_Student_Ref == 1 && r.Registration_Class_Ref == 3);
            // The stored row must carry the page's figures, not values recomputed elsewhere.
            Assert.Equal((4500000m, 1360000m, 5860000m, false), (reg.Registration_Salary, reg.Registration_Stuff, reg.Registration_FinalSalary, reg.Registration_Ok));

            Do("back");
            Do("back");
            screen = Menu(2);
            Assert.Contains("ClassesListView ListView: 4 items", screen);
            // The new registration is listed first, ahead of the three seeded ones, under the next
            // term.
            Assert.Contains("1. " + reg.Registration_ID + " | Elementary | Elementary عصر | ترم آینده", screen);
        }

        // The fee by the class's salary type: 0/1 the class fee, 2 one session, 3/4 every session; the server charges the same.
        [Fact]
        public void PricesFollowTheSalaryTypeAndAFreeClassIsRegisteredAtOnce()
        {
            Class(3).Class_SalaryType = 2;
            var screen = OpenClass3();
            // Type 2 charges one session, so the fee is 250,000. The final 1,250,000 adds the
            // 1,000,000 of stuff.
            Assert.Contains("شهریه هر جلسه: 250,000", screen);
            Assert.Contains("شهریه: 250,000", screen);
            Assert.Contains("مبلغ نهایی: 1,250,000", screen);
            // Unselecting the first stuff item removes 650,000 and the second removes 350,000,
            // leaving only the one-session fee.
            Assert.Contains("مبلغ نهایی: 600,000", Do("cell ClassListView 1 btnStuff"));
            Assert.Contains("مبلغ نهایی: 250,000", Do("cell ClassListView 2 btnStuff"));
            Do("tap btnRegister");
            Do("answer بله");
            Do("answer بعدا");
            var reg = Store.L<Edu_Registration>().Single(r => r.Registration_Class_Ref == 3);
            // This salary type records a session count of 1.
            Assert.Equal((250000m, 0m, 250000m, 1), (reg.Registration_Salary, reg.Registration_Stuff, reg.Registration_FinalSalary, reg.Registration_SessionCount));

            // The row is removed so class 3 can be registered again for the free case.
            Store.L<Edu_Registration>().Remove(reg);
            Class(3).Class_SalaryType = 1;
            Class(3).Class_Salary = 0;
            // Type 1 with a zero fee and no stuff totals 0. Such a registration is confirmed at
            // once instead of being left unconfirmed.
            Store.L<Edu_ClassStuffRel>().RemoveAll(s => s.ClassStuffRel_Class_Ref == 3);
            Do("back");
            Do("back");
            screen = Do("cell ClassesListView 1 frmClass");
            Assert.Contains("شهریه هر جلسه: 0", screen);
            Assert.Contains("مبلغ نهایی: 0", screen);
            Do("tap btnRegister");
            Assert.Contains("alert \"پیام\": ثبت نام شما با موفقیت انجام شد", Do("answer بله"));
            Assert.Contains("lblRegistration_Ok Label: تایید شده", Do("answer تایید"));
            Assert.True(Store.L<Edu_Registration>().Single(r => r.Registration_Class_Ref == 3).Registration_Ok);
        }

        [Fact]
        public void RegistrationIsRefusedTwiceInAClassAndInAFullClass()
        {
            // The count proves that neither refused attempt adds a row.
            int count = Store.L<Edu_Registration>().Count;
            var screen = StudentMenu(7);
            // Class 1 is where the student already holds registration 1.
            Assert.Contains("1. 1 | Starter عصر | حضوری", screen);
            Do("cell ClassesListView 1 frmClass");
            Do("tap btnRegister");
            Assert.Contains("alert \"پیام\": شما قبلا در این کلاس ثبت نام کرده اید", Do("answer بله"));
            Do("answer تایید");
            Do("tap 13");

            // The first class of course group 2, class 5, is full.
            Assert.Contains("1. 5 | Kids 1 | حضوری", Do("pick pickerCourseGroup 2"));
            Do("cell ClassesListView 1 frmClass");
            Do("tap btnRegister");
            Assert.Contains("alert \"پیام\": ظرفیت این کلاس تکمیل شده است", Do("answer بله"));
            Assert.Equal(count, Store.L<Edu_Registration>().Count);
        }

        // Each picker reloads what depends on it: department → groups → courses → classes; the term reloads the classes.
        [Fact]
        public void ChangingAPickerReloadsTheClasses()
        {
            StudentMenu(7);
            // The first course of department 2 has no class, so the empty-list message shows.
            var screen = Do("pick pickerDepartment 2");
            Assert.Contains("pickerCourse Picker: \"دوره\" آلمانی A1", screen);
            Assert.Contains("کلاسی یافت نشد", screen);
            // Back in department 1, two classes are listed. Picking course 2 and term 2 narrows
            // the list to class 3.
            screen = Do("pick pickerDepartment 1");
            Assert.Contains("ClassesListView ListView: 2 items", screen);
            Assert.Contains("1. 1 | Starter عصر", screen);
            Do("pick pickerCourse 2");
            screen = Do("pick pickerTerm 2");
            Assert.Contains("ClassesListView ListView: 1 items", screen);
            Assert.Contains("1. 3 | Elementary عصر", screen);

            // Offline, a picker change must end in the error toast with no popup open and no
            // crash.
            Offline();
            screen = Do("pick pickerDepartment 2");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("popup:", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        // Registration is open between the branch setting's dates, and closed to a debtor when the setting says so.
        [Fact]
        public void NewRegistrationIsOpenOnlyInItsPeriodAndNotToDebtors()
        {
            var setting = Store.L<Solmedex.Model.Tables.Por_RegSetting>().Single(x => x.RegSetting_Branch_Ref == 1);
            // Both dates are past, so no class is listed. The message converts them to the Persian
            // calendar: 2020-03-01 08:00 becomes 1398/12/11 and 2020-03-20 18:30 becomes
            // 1399/01/01.
            setting.RegSetting_EndDate = new DateTime(2020, 3, 20, 18, 30, 0);
            setting.RegSetting_BeginDate = new DateTime(2020, 3, 1, 8, 0, 0);
            var screen = StudentMenu(7);
            Assert.Contains("lblMessage Label: زمان فعال بودن ثبت نام از 1398/12/11 ساعت 08:00 تا 1399/01/01 ساعت 18:30 می باشد.", screen);
            Assert.Contains("ClassesListView ListView: 0 items", screen);

            // Moving the end a day ahead reopens the period, so the debt rule alone decides the
            // message. The student still owes on registration 1.
            setting.RegSetting_EndDate = DateTime.Now.AddDays(1);
            setting.RegSetting_PreventDebtorRegister = true;
            Do("back");
            screen = Menu(7);
            Assert.Contains("lblMessage Label: شما به علت داشتن بدهی قادر به ثبت نام نیستید", screen);

            // Without the branch's setting row, the page reports that none was found.
            Store.L<Solmedex.Model.Tables.Por_RegSetting>().Remove(setting);
            Do("back");
            Assert.Contains("lblMessage Label: تنظیمات پیش ثبت نام یافت نشد", Menu(7));
        }
    }
}

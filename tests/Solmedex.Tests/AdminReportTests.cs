/*
 * Checks the admin's report screens against the store's seeded rows: the all-branch summary with
 * its seven-day registration chart, the per-branch report opened from the branch list, and the
 * check-in report with its branch, person and date filters. Each test logs in with the admin
 * account, drives the phone through Do and PickDate, and asserts on the printed screen text. The
 * figures test first adds registrations, payments and waiting-list rows to Store, before logging
 * in, then reads a picked day's totals on both report pages.
 */
using System;
using System.Linq;
using Solmedex.Model.Views;
using SolmedexApi;
using Xunit;

namespace Solmedex.Tests
{
    public class AdminReportTests : AppTest
    {
        // The chart's series as the screen prints it: one "MM/dd=count" for each of the last 7 days.
        static string Week(params int[] counts) => "plot نمودار ثبت نام ۷ روز اخیر; series 1:"
            + string.Concat(counts.Select((c, i) => " " + Fa(DateTime.Today.AddDays(i - 6)).Substring(5) + "=" + c));

        /// <summary>
        /// Adds a registration to the server's store and returns the row, whose Registration_ID
        /// lets Pay tie a payment to it.
        /// </summary>
        Edu_Registration Reg(long student, long classId, DateTime at, bool canceled = false)
        {
            return Store.Add(new Edu_Registration { Registration_Student_Ref = student, Registration_Class_Ref = classId, Registration_RegDate = at, Registration_Canceled = canceled });
        }

        /// <summary>
        /// Adds a cash payment; a null reg ties it to no registration, kind defaults to 1, and
        /// isReturn marks money paid back, which the income figures subtract.
        /// </summary>
        void Pay(long branch, long? reg, DateTime at, decimal price, byte kind = 1, bool isReturn = false)
        {
            Store.Add(new CashPaymentCredit { Payment_Branch_Ref = branch, Payment_Registration_Ref = reg, Payment_Date = at, Payment_Price = price, Payment_Kind = kind, Payment_IsReturn = isReturn });
        }

        [Fact]
        public void AllBranchReportShowsTheFiguresAndTheWeekChart()
        {
            Login("0045678901", "4567");
            var screen = Do("tap btnAllBranch");
            Assert.Contains("entDate Entry (disabled): " + Fa(DateTime.Today), screen);
            Assert.Contains("lblBranchCount Label: 2", screen);
            Assert.Contains("lblTeacherCount Label: 2", screen);
            Assert.Contains("lblStudentCount Label: 4", screen);
            // Week lists counts oldest first, index i standing for today minus 6 plus i, so this
            // chart expects two registrations yesterday and none today.
            Assert.Contains(Week(1, 1, 1, 1, 0, 2, 0), screen);
        }

        [Fact]
        public void BranchReportShowsTheTappedBranchsFiguresAndChart()
        {
            Login("0045678901", "4567");
            var screen = Do("tap btnOneBranch");
            Assert.Contains("1. شعبه مرکزی | تهران", screen);
            Assert.Contains("2. شعبه غرب | تهران", screen);

            // Cells number from 1 in the order the list prints its branches, so cell 2 is the
            // second one listed.
            screen = Do("cell BranchListView 2 frameBranch");
            Assert.Contains("BranchReportPage \"گزارش شعبه\"", screen);
            Assert.Contains("Label: شعبه غرب", screen);
            Assert.Contains("تعداد دانشپذیران: 1", screen);
            Assert.Contains("تعداد دوره ها: 2", screen);
            Assert.Contains(Week(0, 0, 0, 0, 0, 0, 0), screen);

            Do("back");
            screen = Do("cell BranchListView 1 frameBranch");
            Assert.Contains("Label: شعبه مرکزی", screen);
            Assert.Contains("تعداد دانشپذیران: 4", screen);
            Assert.Contains("تعداد اساتید: 1", screen);
            Assert.Contains(Week(1, 1, 1, 1, 0, 2, 0), screen);
        }

        // The figures of a picked day cover the 24 hours up to that day's current time: registrations new (the
        // student's first) or renewed, not cancelled, of the admin's branches; income is the money paid in, less returns.
        [Fact]
        public void FiguresCountTheDayBeforeThePickedTimeOverTheAdminsBranches()
        {
            // The picked day lies 60 days back, outside the chart's last seven days, so the chart
            // asserted after picking it is unchanged: the chart does not follow the picked date.
            var day = DateTime.Today.AddDays(-60);
            // The picked moment is that day at the current time of day; the rows placed 25 hours
            // before and 1 hour after fall just outside the window.
            var at = day + DateTime.Now.TimeOfDay;
            var first = Reg(3, 1, at.AddHours(-1));
            Pay(1, first.Registration_ID, at.AddMinutes(-50), 4000000);
            Pay(1, first.Registration_ID, at.AddMinutes(-40), 1000000, isReturn: true);
            var renewed = Reg(1, 6, at.AddHours(-2));
            Pay(2, renewed.Registration_ID, at.AddHours(-2), 2000000);
            // Neither this kind 2 payment nor the branch 3 payment below counts as income:
            // 4,000,000 - 1,000,000 + 2,000,000 gives the asserted 5,000,000.
            Pay(1, null, at.AddHours(-2), 700000, kind: 2);
            // Neither the cancelled registration nor the class 8 one is counted, so first and
            // renewed make the count of 2, and only first is new.
            Reg(6, 1, at.AddHours(-3), canceled: true);
            Reg(7, 8, at.AddHours(-3));
            Pay(3, null, at.AddHours(-3), 900000);
            Reg(8, 1, at.AddHours(-25));
            Reg(8, 1, at.AddHours(1));
            // Only this uncancelled row counts as waiting, and it is counted under branch 2.
            Store.Add(new WaitingList { WaitingList_Branch_Ref = 2, WaitingList_Student_Ref = 1, WaitingList_RegDate = at.AddHours(-1) });
            Store.Add(new WaitingList { WaitingList_Branch_Ref = 1, WaitingList_Student_Ref = 8, WaitingList_RegDate = at.AddHours(-1), WaitingList_Canceled = true });

            Login("0045678901", "4567");
            Do("tap btnAllBranch");
            var screen = PickDate("entDate", "stackDate", day);
            Assert.Contains(Week(1, 1, 1, 1, 0, 2, 0), screen);
            Assert.Contains("lblRegCount Label: 2", screen);
            Assert.Contains("lblNewRegCount Label: 1", screen);
            Assert.Contains("lblIncome Label: 5,000,000 ریال", screen);
            // New-registration income takes only the payments on the new registration: 4,000,000
            // less the 1,000,000 return.
            Assert.Contains("lblNewRegIncome Label: 3,000,000 ریال", screen);
            Assert.Contains("lblWaitingCount Label: 1", screen);
            Assert.Contains("lblContactCount Label: 0", screen);

            Do("back");
            Do("tap btnOneBranch");
            Do("cell BranchListView 2 frameBranch");
            screen = PickDate("entDate", "stackDate", day);
            Assert.Contains("1. تماس ها: 0 | مشاوره ها: 0 | ثبت نام های جدید: 0 | تمدید ها: 1 | پیش ثبت نام ها: 1 | درآمد: 2,000,000 | درآمد ثبت نام های جدید: 0", screen);
            Do("back");
            Do("cell BranchListView 1 frameBranch");
            screen = PickDate("entDate", "stackDate", day);
            // Branch 1 has the new registration and its net 3,000,000, which is all of its counted
            // income because the kind 2 payment is left out.
            Assert.Contains("1. تماس ها: 0 | مشاوره ها: 0 | ثبت نام های جدید: 1 | تمدید ها: 0 | پیش ثبت نام ها: 0 | درآمد: 3,000,000 | درآمد ثبت نام های جدید: 3,000,000", screen);
        }

        [Fact]
        public void CheckInReportFiltersByBranchPersonAndPersianDates()
        {
            LoginMenu("0045678901", "4567", 4);
            Assert.Contains("alert \"پیام\": لطفا شعبه را انتخاب نمایید", Do("tap btnReport"));
            Do("answer تایید");
            Do("pick pickerBranch 1");
            // The filter's starting dates find nothing: the alert comes first and the empty-state
            // label shows once it is confirmed, whereas clearing both dates in the next test gives
            // 8 rows.
            Assert.Contains("alert \"پیام\": موردی یافت نشد", Do("tap btnReport"));
            Assert.Contains("Label: موردی یافت نشد", Do("answer تایید"));

            // With a begin date two days back the report returns 6 rows, and one of the people
            // does not appear in them.
            PickDate("entBeginDate", "stackBDate", DateTime.Today.AddDays(-2));
            var screen = Do("tap btnReport");
            Assert.Contains("AttendListView ListView: 6 items", screen);
            Assert.DoesNotContain("Label: موردی یافت نشد", screen);
            Assert.Contains("مریم حسینی | 0034567890 | خروج", screen);
            Assert.DoesNotContain("رضا کریمی", screen);
            // After a report the button's caption changes; tapping it again brings the filter
            // back, as the next steps do before choosing a person.
            Assert.Contains("btnReport Button: مشاهده فیلتر", screen);

            Do("tap btnReport");
            Do("tap stackPersonel");
            // The keyword search finds one person; picking that item fills the disabled person
            // entry and narrows the report to that person's 2 rows.
            Do("type entKeyword سارا");
            screen = Do("tap btnSearch");
            Assert.Contains("PersonelListView ListView: 1 items", screen);
            Assert.Contains("entPersonel Entry (disabled): سارا احمدی", Do("item PersonelListView 1"));
            screen = Do("tap btnReport");
            Assert.Contains("AttendListView ListView: 2 items", screen);
            Assert.Contains("سارا احمدی | 0012345678 | ورود", screen);
            // The row's date is written with DateTime.ToString in the current culture, not with
            // Fa; its last column is the record's duration.
            Assert.Contains("سارا احمدی | 0012345678 | خروج | " + DateTime.Today.AddDays(-1).ToString("yyyy/MM/dd") + " 19:05 | شعبه مرکزی | 02:15:00", screen);
        }

        // Both ends are whole days and either may be cleared; a cleared date opens the picker on today.
        [Fact]
        public void CheckInReportDateRangesAreWholeDaysAndMayBeOpen()
        {
            LoginMenu("0045678901", "4567", 4);
            Do("pick pickerBranch 1");
            // With begin and end on the same day, that day's rows are still returned, including a
            // check-out at 19:10, so the end date covers the whole day.
            PickDate("entBeginDate", "stackBDate", DateTime.Today.AddDays(-3));
            PickDate("entEndDate", "stackEDate", DateTime.Today.AddDays(-3));
            var screen = Do("tap btnReport");
            Assert.Contains("AttendListView ListView: 2 items", screen);
            Assert.Contains("رضا کریمی | 0023456789 | خروج | " + DateTime.Today.AddDays(-3).ToString("yyyy/MM/dd") + " 19:10 | شعبه مرکزی | 02:25:00", screen);

            Do("tap btnReport");
            Do("tap btnClearBeginDate");
            Do("tap btnClearEndDate");
            Assert.Contains("AttendListView ListView: 8 items", Do("tap btnReport"));

            Do("tap btnReport");
            // Opening the picker from a cleared end date must not crash and starts on today, which
            // tap 6 confirms into the entry.
            screen = Do("tap stackEDate");
            Assert.DoesNotContain("crash:", screen);
            Assert.Contains("lblSelectedDate Label: " + Fa(DateTime.Today), screen);
            Assert.Contains("entEndDate Entry (disabled): " + Fa(DateTime.Today), Do("tap 6"));
            PickDate("entBeginDate", "stackBDate", DateTime.Today);
            // An end date before the begin date gives the same no-results alert as an empty
            // report.
            PickDate("entEndDate", "stackEDate", DateTime.Today.AddDays(-1));
            Assert.Contains("alert \"پیام\": موردی یافت نشد", Do("tap btnReport"));
        }
    }
}

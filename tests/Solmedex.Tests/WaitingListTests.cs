/*
 * Drives the student app through a text screen driver to check the waiting-list menu and
 * pre-registration. Each test opens a menu, sends commands such as cell, tab, tap, pick, answer
 * and back, and asserts on the returned screen text. Store data is changed directly between steps,
 * and screens opened afterwards show the change. Expected dates are built from today, so the
 * strings follow the day the tests run.
 */
using System;
using System.Linq;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using Xunit;

namespace Solmedex.Tests
{
    // The seed student (customer 1) is on the waiting lists 1 (Elementary, 500,000 paid) and 2 (آلمانی A1); the only waiting term is the next one.
    public class WaitingListTests : AppTest
    {
        [Fact]
        public void WaitingListsShowEachWithItsPayments()
        {
            var screen = StudentMenu(3);
            Assert.Contains("WaitingListView ListView: 2 items", screen);
            // Rows are numbered by position, not by ID: row 2 holds list 1, so list 2 comes first.
            // The list date is eight days before today.
            Assert.Contains("2. 1 | Elementary | ترم آینده | زبان انگلیسی | تاریخ: " + DateTime.Today.AddDays(-8).ToString("yyyy/MM/dd") + " | شهریه: 4,500,000", screen);

            // Opening cell 2 therefore shows list 1, the Elementary list.
            screen = Do("cell WaitingListView 2 frmWaiting");
            Assert.Contains("WaitinglistInfo \"مشخصات\" > WaitInfoPage", screen);
            Assert.Contains("lblSessionCount Label: 18", screen);
            Assert.Contains("lblRegistered Label: منتظر", screen);
            screen = Do("tab 2");
            Assert.Contains("پرداخت شده: 500,000", screen);
            // The 4,500,000 tuition minus the single 500,000 payment leaves 4,000,000.
            Assert.Contains("مانده: 4,000,000", screen);
            Assert.Contains("btnPay Button: پرداخت", screen);
            Assert.Contains("1. " + DateTime.Today.AddDays(-8).ToString("yyyy/MM/dd") + " | 500,000 | نقدی", screen);

            Do("back");
            // After going back, cell 1 is list 2, which has no payments.
            Do("cell WaitingListView 1 frmWaiting");
            screen = Do("tab 2");
            Assert.Contains("Label: آلمانی A1", screen);
            Assert.Contains("پرداختی ثبت نشده است", screen);
        }

        // The pay button only while something is left to pay on a list not yet turned into a registration.
        [Fact]
        public void PaymentIsOfferedOnlyForAnUnpaidWaitingList()
        {
            // List 2 (row 1) is marked registered, while payment 6 is raised to the full 4,500,000
            // tuition so that list 1 (row 2) has nothing left to pay. Each condition hides the pay
            // button on its own.
            Store.L<WaitingList>().Single(w => w.WaitingList_ID == 2).WaitingList_Registered = true;
            Store.L<CashPaymentCredit>().Single(p => p.Payment_ID == 6).Payment_Price = 4500000;
            // The menu is opened only after the store edits, so its screens read the changed data.
            StudentMenu(3);
            Do("cell WaitingListView 2 frmWaiting");
            var screen = Do("tab 2");
            Assert.Contains("مانده: 0", screen);
            Assert.DoesNotContain("btnPay", screen);
            Do("back");
            Assert.Contains("lblRegistered Label: ثبت نام شده", Do("cell WaitingListView 1 frmWaiting"));
            Assert.DoesNotContain("btnPay", Do("tab 2"));
        }

        [Fact]
        public void NewPreRegistrationShowsInWaitingLists()
        {
            var screen = StudentMenu(6);
            Assert.Contains("pickerCourse Picker: \"دوره\" Starter (1 Starter | 2 Elementary)", screen);
            Assert.Contains("pickerTerm Picker: \"ترم\" ترم آینده", screen);
            Assert.Contains("lblCourseSalary Label: 4,000,000", screen);
            Assert.Contains("lblSessionCount Label: 20", screen);
            Assert.Contains("ViewHtmlData", Do("tap btnDesc"));
            Do("back");

            Do("tap btnReg");
            Assert.Contains("پیش ثبت نام شما بصورت موقت و تایید نشده ثبت شد", Do("answer بله"));
            // Confirming the message opens the new list's info page directly.
            screen = Do("answer تایید");
            Assert.Contains("WaitinglistInfo \"مشخصات\" > WaitInfoPage", screen);
            Assert.Contains("lblCourseName Label: Starter", screen);
            var w = Store.L<WaitingList>().Single(x => x.WaitingList_Student_Ref == 1 && x.WaitingList_Course_Ref == 1);
            // No picker was changed, so the new list takes the shown term, department and branch,
            // and the 4,000,000 course price becomes its final salary.
            Assert.Equal((3L, 1L, 1L, 4000000m, true), (w.WaitingList_Term_Ref, w.WaitingList_Department_Ref, w.WaitingList_Branch_Ref, w.WaitingList_FinalSalary, w.WaitingList_Ok));

            Do("back");
            Do("back");
            screen = Menu(3);
            Assert.Contains("WaitingListView ListView: 3 items", screen);
            // The new list appears as row 1, ahead of the two seed lists.
            Assert.Contains("1. " + w.WaitingList_ID + " | Starter | ترم آینده", screen);
        }

        // A course picker left empty (a group with no course open to pre-registration) is asked for; a second list for the same course and term is refused.
        [Fact]
        public void PreRegistrationAsksForACourseAndRefusesADuplicate()
        {
            StudentMenu(6);
            // Course group 3 has no course open to pre-registration, so the course picker is left
            // with nothing selected.
            Assert.Contains("pickerCourse Picker: \"دوره\" - ()", Do("pick pickerCourseGroup 3"));
            Assert.Contains("alert \"خطا\": دوره را انتخاب نمایید", Do("tap btnReg"));
            Do("answer تایید");

            Do("pick pickerCourseGroup 1");
            Assert.Contains("lblCourseName Label: Elementary", Do("pick pickerCourse 2"));
            Do("tap btnReg");
            Assert.Contains("alert \"پیام\": شما قبلا در این دوره و ترم پیش ثبت نام کرده اید", Do("answer بله"));
            // A count of 3 shows that the refused request stored no list.
            Assert.Equal(3, Store.L<WaitingList>().Count);
            Do("answer تایید");

            // While offline, the failed department load must end in a toast, not a popup or a
            // crash.
            Offline();
            var screen = Do("pick pickerDepartment 2");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("popup:", screen);
            Assert.DoesNotContain("crash:", screen);
        }

        // Pre-registration is open between the branch's wait setting dates, and closed to a debtor when the setting says so.
        [Fact]
        public void PreRegistrationIsOpenOnlyInItsPeriodAndNotToDebtors()
        {
            var setting = Store.L<Por_WaitSetting>().Single(x => x.WaitSetting_Branch_Ref == 1);
            // The period begins tomorrow at 09:00 and ends in 20 days at 21:00, so today falls
            // before it. The message prints both dates with their hours, and no department is
            // offered.
            setting.WaitSetting_BeginDate = DateTime.Today.AddDays(1).AddHours(9);
            setting.WaitSetting_EndDate = DateTime.Today.AddDays(20).AddHours(21);
            var screen = StudentMenu(6);
            Assert.Contains("lblMessage Label: زمان فعال بودن پیش ثبت نام از " + Fa(setting.WaitSetting_BeginDate) + " ساعت 09:00 تا "
                + Fa(setting.WaitSetting_EndDate) + " ساعت 21:00 می باشد.", screen);
            Assert.Contains("pickerDepartment Picker: \"دپارتمان\" - ()", screen);

            setting.WaitSetting_BeginDate = DateTime.Today.AddDays(-1);
            // With the period now open and debtors blocked, the debtor message appears, so the
            // seed student counts as a debtor.
            setting.WaitSetting_PreventDebtor = true;
            // Going back and reopening the menu makes the form read the changed setting.
            Do("back");
            Assert.Contains("lblMessage Label: شما به علت داشتن بدهی قادر به پیش ثبت نام نیستید", Menu(6));

            setting.WaitSetting_PreventDebtor = false;
            Do("back");
            Menu(6);
            // The end date moves to a minute ago only after the form is open, so the period is
            // checked again when registration is confirmed.
            setting.WaitSetting_EndDate = DateTime.Now.AddMinutes(-1);
            Do("tap btnReg");
            Assert.Contains("alert \"پیام\": زمان پیش ثبت نام به پایان رسیده است", Do("answer بله"));
        }
    }
}

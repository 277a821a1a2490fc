/*
 * Checks salary statements, free time ranges with their weekly slots, and profile editing for the
 * seed teacher and staff member. Two static helpers drive the Persian date picker. For today moved
 * by whole years, they compute the text and the DateTime the picker should produce, so shown and
 * stored dates can be compared. Each test logs in, works through the page's popups and alerts, and
 * reads the changed rows back from Store. The type aliases at the top give short names to the
 * model types those reads use.
 */
using System;
using System.Globalization;
using System.Linq;
using SolmedexApi;
using Xunit;
using Customer = Solmedex.Model.Tables.Pub_Customer;
using Payment = Solmedex.Model.Views.PersonelPayment;
using Time = Solmedex.Model.Tables.Edu_TeacherTime;
using TimeDtl = Solmedex.Model.Tables.Edu_TeacherTimeDtl;

namespace Solmedex.Tests
{
    // Salary statements, free times and the profile of the seed teacher (customer 2) and staff member (customer 3).
    public class TeacherStaffTests : AppTest
    {
        // Picks a date in the Persian date picker: today moved by whole years.
        static void PickYear(string stack, int years)
        {
            Do("tap " + stack);
            // The year item is the Persian year moved by years, minus 1299. For Persian year 1403
            // and years 1, this is 1403 + 1 − 1299 = item 105.
            Do("item lstYear " + (new PersianCalendar().GetYear(DateTime.Today) + years - 1299));
            Do("tap 6");
        }

        // Today's Persian date moved by whole years, as the picker gives it.
        static (string Text, DateTime Date) Fa(int years)
        {
            var pc = new PersianCalendar();
            var t = DateTime.Today;
            // Only the year moves; month and day stay at today's, and the text pads them to two
            // digits, e.g. 1404/03/07.
            int y = pc.GetYear(t) + years, m = pc.GetMonth(t), d = pc.GetDayOfMonth(t);
            // ToDateTime turns the shifted Persian date into the Gregorian date at midnight, which
            // the tests compare with a stored date's Date part.
            return (y + "/" + m.ToString("00") + "/" + d.ToString("00"), pc.ToDateTime(y, m, d, 0, 0, 0, 0));
        }

        /// <summary>
        /// Single throws unless exactly one account has this user name.
        /// </summary>
        string Password(string code) => Store.L<Account>().Single(a => a.UserName == code).Password;

        // Deductions (effect 0) are shown as amounts and subtracted from the payable sum; effect 2 lines show a value.
        [Fact]
        public void TheTeacherAcceptsASalaryStatement()
        {
            var screen = LoginMenu("0023456789", "2345", 6);
            Assert.Contains("جمع قابل پرداخت: 20,160,000", screen);
            Assert.Contains("جمع مانده: 11,160,000", screen);
            // The statement's payable amount is 12,000,000 less the 840,000 deduction, which is
            // 11,160,000. The 48-hour line shows a value and does not enter the sum.
            Assert.Contains("قابل پرداخت: 11,160,000 | پرداخت شده: 0 | مانده: 11,160,000 | وضعیت: نامعلوم", screen);
            screen = Do("cell PaymentsListView 1 frmPayment");
            Assert.Contains("1. حق التدریس | 12,000,000", screen);
            Assert.Contains("2. بیمه | 840,000", screen);
            Assert.Contains("3. ساعات تدریس | 48 ساعت", screen);
            Do("tap btnAccept");
            screen = Do("answer بله");
            Assert.Contains("alert \"پیام\": تایید محاسبه حقوق شما با موفقیت ثبت شد", screen);
            Assert.Contains("وضعیت: قبول دارم", screen);
            Assert.DoesNotContain("btnAccept", screen);
            // Accepting stores 1 in the confirmation field and hides the accept button.
            Assert.Equal(1, Store.Get<Payment>(2).PersonelPayments_TeacherConfirmed);
            Do("answer تایید");
            Assert.Contains("مانده: 11,160,000 | وضعیت: قبول دارم", Do("back"));
        }

        // The staff shell opens the same pages; a rejection needs a reason (sent as typed), and cancelling the reason changes nothing.
        [Fact]
        public void TheStaffMemberRejectsAStatementWithAReason()
        {
            var screen = LoginMenu("0034567890", "3456", 2);
            Assert.Contains("StaffMDPage > NavigationPage > PaymentsPage", screen);
            Assert.Contains("جمع قابل پرداخت: 29,760,000", screen);
            Do("cell PaymentsListView 1 frmPayment");
            // The reject button opens the reason popup; cancelling it leaves the status unknown.
            Assert.Contains("popup: GetDescPopup", Do("tap btnReject"));
            Assert.Contains("وضعیت: نامعلوم", Do("tap btnCancel"));
            Do("tap btnReject");
            // An empty reason is refused in the popup, and the stored status stays 0.
            Assert.Contains("alert \"خطا\": علت عدم تایید را وارد نمایید", Do("tap btnOK"));
            Do("answer تایید");
            Assert.Equal(0, Store.Get<Payment>(3).PersonelPayments_TeacherConfirmed);
            Do("type entDesc اضافه کار & ماموریت حساب نشده");
            Do("tap btnOK");
            screen = Do("answer بله");
            Assert.Contains("alert \"پیام\": عدم تایید محاسبه حقوق شما با موفقیت ثبت شد", screen);
            Assert.Contains("وضعیت: قبول ندارم", screen);
            Assert.Contains("اضافه کار & ماموریت حساب نشده", screen);
            // A rejection stores 2 with the reason as the description, so the field holds 0 for
            // unknown, 1 for accepted and 2 for rejected.
            Assert.Equal(2, Store.Get<Payment>(3).PersonelPayments_TeacherConfirmed);
            Assert.Equal("اضافه کار & ماموریت حساب نشده", Store.Get<Payment>(3).PersonelPayments_Description);
        }

        [Fact]
        public void FreeTimeRangesAndTheirSlotsAreAddedEditedAndDeleted()
        {
            var screen = LoginMenu("0023456789", "2345", 7);
            Assert.Contains("TimeListView ListView: 2 items", screen);
            Do("tap btnNewTime");
            // The new range runs from today to a year later. After the save alert, the app opens
            // its slot page, which is still empty.
            PickYear("stackBDate", 0);
            PickYear("stackEDate", 1);
            Do("tap btnSave");
            screen = Do("answer تایید");
            Assert.Contains("TeacherTimeDtlPage \"روزها و ساعات آزاد\"", screen);
            Assert.Contains("Label: از " + Fa(0).Text, screen);
            Assert.Contains("DetailListView ListView: 0 items", screen);
            // Last() takes the newest range, relying on new rows coming last.
            var time = Store.L<Time>().Last();
            // Only the Date parts are compared, so any stored time of day is ignored.
            Assert.Equal(Fa(1).Date, time.TeacherTime_EndDate.Date);

            Do("tap btnAdd");
            Do("pick pickerDay 7");
            Do("type entBeginTime 09:00");
            Do("type entEndTime 11:30");
            Assert.Contains("alert \"پیام\": بازه زمانی با موفقیت ثبت شد", Do("tap btnSave"));
            screen = Do("answer تایید");
            Assert.Contains("1. جمعه | 09:00 | 11:30", screen);
            Do("cell DetailListView 1 btnEdit");
            // Picker position equals the stored day: position 2 is stored as day 2.
            Do("pick pickerDay 2");
            Do("type entEndTime 12:00");
            Do("tap btnSave");
            Assert.Contains("1. یکشنبه | 09:00 | 12:00", Do("answer تایید"));
            var dtl = Store.L<TimeDtl>().Single(d => d.TeacherTimeDtl_TeacherTime_Ref == time.TeacherTime_ID);
            Assert.Equal(2, dtl.TeacherTimeDtl_Day);
            Do("cell DetailListView 1 btnDelete");
            // Deleting the only slot empties both the list and Store for this range.
            Assert.Contains("DetailListView ListView: 0 items", Do("answer بله"));
            Assert.Empty(Store.L<TimeDtl>().Where(d => d.TeacherTimeDtl_TeacherTime_Ref == time.TeacherTime_ID));

            Do("back");
            Do("cell TimeListView 1 btnEdit");
            // The end date is cleared before the new one is picked.
            Do("tap btnClearEndDate");
            PickYear("stackEDate", 2);
            Do("tap btnSave");
            Assert.Contains("تا " + Fa(2).Text, Do("answer تایید"));
            Assert.Equal(Fa(2).Date, Store.Get<Time>(1).TeacherTime_EndDate.Date);
            // Deleting range 1 also removes its slots. Three ranges become two: the new one and
            // the other seed range.
            Do("cell TimeListView 1 btnDelete");
            Assert.Contains("TimeListView ListView: 2 items", Do("answer بله"));
            Assert.Null(Store.Get<Time>(1));
            Assert.Empty(Store.L<TimeDtl>().Where(d => d.TeacherTimeDtl_TeacherTime_Ref == 1));

            // with an expired token the day list and the list send the teacher to log in again
            Store.Tokens.Clear();
            Assert.StartsWith("TeacherMDPage > NavigationPage > Login", Do("cell TimeListView 1 cardTime"));
            Do("back");
            Do("back");
            Do("back");
            Assert.StartsWith("TeacherMDPage > NavigationPage > Login", Menu(7));
        }

        // The popups' own checks, then the server's: end before begin, and slots overlapping on the same day.
        [Fact]
        public void FreeTimesRefuseMissingAndWrongTimes()
        {
            LoginMenu("0023456789", "2345", 7);
            Do("tap btnNewTime");
            // With no dates picked, the popup refuses before anything is sent.
            Assert.Contains("alert \"خطا\": لطفا تاریخ ها را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            PickYear("stackBDate", 0);
            PickYear("stackEDate", -1);
            // An end date a year before the begin date is refused by the popup, and the range
            // count stays 2.
            Assert.Contains("alert \"خطا\": تاریخ پایان باید بعد از تاریخ شروع باشد", Do("tap btnSave"));
            Do("answer تایید");
            Assert.Equal(2, Store.L<Time>().Count);
            Do("back");
            // a refused edit leaves the range as stored: saved again unchanged, it goes through
            Do("cell TimeListView 1 btnEdit");
            PickYear("stackEDate", -1);
            // On an edit, the same kind of wrong end date gets a not-saved refusal instead of the
            // popup's end-before-begin alert.
            Assert.Contains("alert \"خطا\": متاسفانه بازه تاریخی ثبت نشد", Do("tap btnSave"));
            Do("answer تایید");
            Do("tap btnCancel");
            Do("cell TimeListView 1 btnEdit");
            Assert.Contains("alert \"پیام\": بازه تاریخی با موفقیت ثبت شد", Do("tap btnSave"));
            Do("answer تایید");

            Do("cell TimeListView 1 cardTime");
            Do("tap btnAdd");
            Assert.Contains("alert \"خطا\": لطفا روز را انتخاب نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("pick pickerDay 1");
            Do("type entBeginTime 11:00");
            Assert.Contains("alert \"خطا\": لطفا ساعت ها را وارد نمایید", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entEndTime 10:00");
            Assert.Contains("alert \"خطا\": ساعت پایان باید بعد از ساعت شروع باشد", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entEndTime 13:00");
            // 11:00 to 13:00 clashes with a slot already on that day. Starting at 12:00 instead is
            // accepted, giving three slots.
            Assert.Contains("alert \"خطا\": این ساعت با زمان دیگری در همان روز تداخل دارد", Do("tap btnSave"));
            Do("answer تایید");
            // Two slots are still stored after all the refusals.
            Assert.Equal(2, Store.L<TimeDtl>().Count);
            Do("type entBeginTime 12:00");
            Do("tap btnSave");
            Assert.Contains("DetailListView ListView: 3 items", Do("answer تایید"));

            // a refused edit leaves the slot as stored
            Do("cell DetailListView 1 btnEdit");
            Do("type entEndTime 07:00");
            Assert.Contains("alert \"خطا\": متاسفانه بازه زمانی ثبت نشد", Do("tap btnSave"));
            Do("answer تایید");
            Do("tap btnCancel");
            // The reopened popup shows 12:00 rather than the refused 07:00.
            Assert.Contains("entEndTime Entry: 12:00", Do("cell DetailListView 1 btnEdit"));
        }

        // Saving without a new password keeps the old one; Persian digits are read; the teacher's attachment types.
        [Fact]
        public void TheTeacherEditsTheProfileAndTheStaffMemberOpensIt()
        {
            Login("0023456789", "2345");
            var screen = Do("tap 4");
            Assert.Contains("EditProfile \"مشخصات فردی\"", screen);
            Assert.Contains("entFName Entry: رضا", screen);
            Assert.Contains("1. همراه | 09351234567", Do("tab 2"));
            Do("tab 5");
            screen = Do("tap btnAddAttachment");
            // The teacher's attachment types number three, two of them marked required.
            Assert.Contains("(1 تصویر کارت ملی (ضروری) | 2 عکس پرسنلی | 3 مدرک تحصیلی (ضروری))", screen);
            var photo = NewFile("degree.jpg", "degree");
            Do("pick pickerAttachType 3");
            Do("tap btnPick");
            Do("file " + photo);
            Assert.Contains("alert \"پیام\": فایل با موفقیت ثبت شد", Do("tap 5"));
            Assert.Contains("1. مدرک تحصیلی |", Do("answer تایید"));
            // Exactly one type-3 attachment row exists for the teacher after the save.
            Assert.Single(Store.L<Solmedex.Model.Tables.Pub_Attachment>(), a => a.Attachment_Customer_Ref == 2 && a.Attachment_AttachmentType_Ref == 3);

            Do("tab 2");
            Do("pick ProvincePicker 2");
            Do("pick CityPicker 2");
            Do("tab 1");
            Do("type entLFName Reza");
            // The child count is typed as a Persian digit and stored as 2.
            Do("type entChildCount ۲");
            // Picker position 2 is stored as marriage type 1.
            Do("pick MarriageTypePicker 2");
            Do("tap btnSave");
            Assert.Contains("alert \"پیام\": اطلاعات شما با موفقیت ذخیره شد", Do("answer بله"));
            var me = Store.Get<Customer>(2);
            Assert.Equal("Reza", me.Customer_LFName);
            Assert.Equal(2, me.Customer_Children);
            Assert.Equal(1, me.Customer_MarriageType);
            // With the password fields left empty, the old password stays.
            Assert.Equal("2345", Password("0023456789"));
            Do("answer تایید");
            Do("back");
            Do("tap 4");
            // Reopening the profile shows the saved city.
            Assert.Contains("CityPicker Picker: \"شهر\" کاشان", Do("tab 2"));

            Login("0034567890", "3456");
            screen = Do("tap 4");
            // The staff member's profile opens in the staff shell.
            Assert.Contains("StaffMDPage > NavigationPage > EditProfile", screen);
            Assert.Contains("entFName Entry: مریم", screen);
        }

        [Fact]
        public void TheProfileChecksTheNewPasswordAndTheName()
        {
            Login("0023456789", "2345");
            Do("tap 4");
            Do("type entPassword 12345");
            // Five characters are refused, so a new password needs at least six.
            Assert.Contains("alert \"خطا\": طول رمز باید بیشتر از ۵ حرف باشد", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entPassword 123456");
            Do("type entPasswordConfirm 123457");
            Assert.Contains("alert \"خطا\": رمز جدید و تکرار آن باید برابر باشند", Do("tap btnSave"));
            Do("answer تایید");
            Do("type entPasswordConfirm 123456");
            Do("type entFName");
            Do("tap btnSave");
            // The empty first name is refused only after the confirm answer, and the password
            // stays unchanged.
            Assert.Contains("alert \"پیام\": نام و نام خانوادگی را وارد نمایید", Do("answer بله"));
            Do("answer تایید");
            Assert.Equal("2345", Password("0023456789"));
            Do("type entFName رضا");
            Do("tap btnSave");
            Do("answer بله");
            // Once the name is filled in, the same save also stores the new password.
            Assert.Equal("123456", Password("0023456789"));
            Do("answer تایید");

            Offline();
            Do("tap btnSave");
            var screen = Do("answer بله");
            // Offline, saving ends in the error toast with the loading indicator removed.
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("LoadingIndicatorPage1", screen);
            Do("tab 2");
            // Deleting a phone or a history row offline also ends in the error toast, with no
            // crash.
            Do("cell PhonesListView 1 btnDeletePhone");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Do("answer بله"));
            Do("tab 3");
            Do("cell HistoryListView 1 btnDeleteHistory");
            screen = Do("answer بله");
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", screen);
            Assert.DoesNotContain("crash:", screen);
        }
    }
}

/*
 * Drives the student screens step by step and checks both the screen text that each step returns
 * and the rows in Store. The tests cover a credit top-up through an online gateway, paying a
 * certificate from credit, online class rooms, confirming today's sessions, free exam details and
 * registration, and certificate downloads. Every test opens a student menu entry and chains steps
 * from there, so each assertion depends on the page the earlier steps left open. Rows changed in
 * Store mid-test alter what the next step meets without reloading the page, which separates the
 * server's checks from the page's own.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using SolmedexApi;
using Xamarin.Forms.Internals;
using Xunit;

namespace Solmedex.Tests
{
    // The seed student (customer 1, branch 1): credit 1,500,000 Rial, gateways 1 and 2, online class 4 with an active and an
    // inactive room, today's sessions of classes 1 and 4, free exam registration 1 (passed), certificates 1 (with a file) and 2.
    public class StudentServicesTests : AppTest
    {
        /// <summary>
        /// Finds the one online-payment row with this order id. Single throws when the order was
        /// never created or appears twice. Each call reads the rows afresh, so changes made by
        /// later steps show up.
        /// </summary>
        SolmedexApi.Csh_OnlinePayment Order(long id) => Store.L<SolmedexApi.Csh_OnlinePayment>().Single(o => o.OnlinePayment_OrderID == id);

        // Amount and gateway on IncCreditPage: returns the order id the browser was sent to.
        long PayOnline(string amount, int gateway = 1)
        {
            Do("pick GatewayPicker " + gateway);
            Do("type entAmount " + amount);
            Do("tap btnPay");
            // The yes answer to the confirm alert is what sends the browser. Exactly one screen
            // line must start with "link: ", so either no link or two links fail here.
            var link = Do("answer بله").Split('\n').Single(l => l.StartsWith("link: "));
            Assert.StartsWith("link: " + Url + "/Apps/Payment?OrderID=", link);
            // The order id is the text after the first '='; for example "...Payment?OrderID=17"
            // gives 17.
            return long.Parse(link.Substring(link.IndexOf('=') + 1));
        }

        [Fact]
        public void CreditTopUpSendsTheBrowserToTheGatewayAndTheOrderStaysUnpaid()
        {
            var screen = StudentMenu(8);
            Assert.Contains("lblCredit Label: 1,500,000 ریال", screen);
            Assert.Contains("GatewayPicker Picker: \"درگاه بانکی\" بانک ملت (1 بانک ملت | 2 زرین پال)", screen);
            // The amount is typed in Persian digits with gateway 2 picked. An order holding 50000
            // and gateway 2 therefore shows that the digits were converted and the pick was kept.
            long order = PayOnline("۵۰۰۰۰", 2);
            Assert.Equal((50000m, 2L, false), (Order(order).OnlinePayment_Amount, Order(order).OnlinePayment_Gateway_Ref, Order(order).OnlinePayment_Confirmed));
            // Requesting the payment page and waiting for its answer does what the browser's visit
            // would do; nothing here marks the order paid.
            new HttpClient().GetStringAsync(Url + "/Apps/Payment?OrderID=" + order).Wait();

            // Going to tab 2 and back to tab 1 makes the credit tab check the pending order again.
            // Because the order is unpaid, this gives the failure toast and leaves both the credit
            // and the order unchanged.
            Do("tab 2");
            screen = Do("tab 1");
            Assert.Contains("toast: متاسفانه پرداخت شما موفق نبود", screen);
            Assert.Contains("lblCredit Label: 1,500,000 ریال", screen);
            Assert.False(Order(order).OnlinePayment_Confirmed);
        }

        [Fact]
        public void APaidOrderRaisesTheCreditOnceAndTheDashboardFollows()
        {
            StudentMenu(8);
            long order = PayOnline("200000");
            Store.MarkOrderPaid(order, "778899");
            Assert.Contains("1. " + DateTime.Today.ToString("yyyy/MM/dd") + " | 200,000 | پرداخت آنلاین | افزایش اعتبار، سفارش " + order, Do("tab 2"));
            var screen = Do("tab 1");
            // Back on tab 1, the success alert carries the tracking code and the credit becomes
            // 1,500,000 + 200,000 = 1,700,000.
            Assert.Contains("alert \"پیام\": پرداخت با موفقیت انجام شد . کد پیگیری شما: 778899", screen);
            Assert.Contains("lblCredit Label: 1,700,000 ریال", screen);
            // Once the alert is dismissed, returning to tab 1 shows no alert and the page reached
            // by going back still reads 1,700,000. A paid order is therefore reported and counted
            // once.
            Do("answer تایید");
            Do("tab 2");
            Assert.DoesNotContain("alert", Do("tab 1"));
            Assert.Contains("lblCredit Label: 1,700,000", Do("back"));
        }

        [Fact]
        public void CreditTopUpChecksTheAmount()
        {
            StudentMenu(8);
            // An untouched field and a field typed empty give different errors.
            Assert.Contains("alert \"خطا\": مبلغ را صحیح وارد نمایید", Do("tap btnPay"));
            Do("answer تایید");
            Do("type entAmount ");
            Assert.Contains("alert \"خطا\": مبلغ را وارد نمایید", Do("tap btnPay"));
            Do("answer تایید");
            // 9999 is refused as under the minimum while 10000 reaches the confirm alert, so the
            // minimum is 10000.
            Do("type entAmount 9999");
            Assert.Contains("alert \"خطا\": مبلغ وارد شده کمتر از حداقل پرداخت است", Do("tap btnPay"));
            Do("answer تایید");
            Do("type entAmount 10000");
            Do("tap btnPay");
            Assert.DoesNotContain("link:", Do("answer خیر"));
            // Two online-payment rows remain after the refused and cancelled attempts, so none of
            // them created an order.
            Assert.Equal(2, Store.L<SolmedexApi.Csh_OnlinePayment>().Count);
        }

        // CreditPaymentPage as CertificateDtlPage uses it: pays from credit, no more than the remainder nor the credit.
        [Fact]
        public void PayingACertificateFromCreditChecksRemainderAndCredit()
        {
            // The second certificate row is certificate 1. Its pay button opens the credit payment
            // page with the amount prefilled with the 200,000 remainder.
            StudentMenu(12);
            Do("cell CertListView 2 frmCert");
            var screen = Do("tap btnPay");
            Assert.Contains("lblRemain Label: 200,000 ریال", screen);
            Assert.Contains("entAmount Entry: 200000", screen);
            Do("type entAmount 200001");
            Assert.Contains("alert \"خطا\": مبلغ وارد شده بیشتر از مبلغ قابل پرداخت است", Do("tap btnPay"));
            Do("answer تایید");
            // A kind-2 credit row for this customer and branch lowers the credit that the next
            // payment meets. Taken from the seed 1,500,000 it leaves 100,000, so 200,000 is too
            // much and 100,000 is just enough.
            Store.Add(new CashPaymentCredit { Payment_Customer_Ref = 1, Payment_Branch_Ref = 1, Payment_Kind = 2, Payment_Price = 1400000, Payment_Date = DateTime.Now });
            Do("type entAmount 200000");
            Do("tap btnPay");
            // The credit check comes only after the confirm answer, unlike the remainder check
            // above.
            Assert.Contains("alert \"پیام\": اعتبار شما کافی نیست", Do("answer بله"));
            Do("answer تایید");
            Do("type entAmount 100000");
            Do("tap btnPay");
            Assert.Contains("پرداخت با موفقیت انجام شد", Do("answer بله"));
            Assert.Contains("مانده: 100,000", Do("answer تایید"));
            // Single over the kind-2 rows of certificate request 1 proves that the refused
            // attempts stored nothing and the accepted one stored 100,000.
            Assert.Equal(100000m, Store.L<CashPaymentCredit>().Single(p => p.Payment_CertificateRequest_Ref == 1 && p.Payment_Kind == 2).Payment_Price);
        }

        [Fact]
        public void OnlineClassRoomsOpenTheActiveRoomInTheBrowser()
        {
            var screen = StudentMenu(4);
            Assert.Contains("1. 3 | Starter | Starter آنلاین | ترم جاری", screen);
            screen = Do("item ClassesListView 1");
            Assert.Contains("1. اتاق اصلی | وضعیت: 1", screen);
            Assert.Contains("2. اتاق رفع اشکال | وضعیت: 0", screen);
            Assert.Contains("link: https://skyroom.example.com/ch/solmedex/starter-online?role=student&user=0012345678", Do("item RoomsListView 1"));
            Assert.Contains("alert \"خطا\": این اتاق مجازی فعال نمی باشد", Do("item RoomsListView 2"));
            Do("answer تایید");

            // The branch flag changes while the room list is open. The next tap on the same active
            // room is refused for debt, and no link is sent.
            Store.Get<Pub_Branch>(1).Branch_OnlineClassPreventDebtor = true;
            screen = Do("item RoomsListView 1");
            Assert.Contains("alert \"خطا\": به علت بدهی ورود به کلاس آنلاین امکان پذیر نیست", screen);
            Assert.DoesNotContain("link:", screen);
            Do("answer تایید");
            // With the tokens cleared, the same tap lands on the Login page inside the student
            // shell.
            Store.Tokens.Clear();
            Assert.StartsWith("StudentMDPage > NavigationPage > Login", Do("item RoomsListView 1"));
            Do("back");
            Offline();
            Assert.Contains("toast: متاسفانه خطایی رخ داده است", Do("item RoomsListView 1"));
        }

        [Fact]
        public void TodaysSessionsRowShowsTheAnswerGiven()
        {
            var screen = StudentMenu(5);
            Assert.Contains("1. Starter عصر | از ساعت 17:00 | تا ساعت 19:00 | کلاس ۱۰۱ | تایید برگزاری: False", screen);
            Assert.Contains("2. Starter آنلاین | از ساعت 19:30 | تا ساعت 21:00 | تایید برگزاری: False", screen);
            Assert.Contains("alert \"اخطار\": آیا برگزاری دوره Starter را تایید می نمایید؟", Do("item SessionsListView 2"));
            Assert.Contains("2. Starter آنلاین | از ساعت 19:30 | تا ساعت 21:00 | تایید برگزاری: True", Do("answer بله"));
            Assert.True(Confirmed(9));
            Do("item SessionsListView 2");
            // Answering no is stored as False rather than cancelling. This holds for session 9
            // after a yes and for session 5, which had no answer before.
            Assert.Contains("2. Starter آنلاین | از ساعت 19:30 | تا ساعت 21:00 | تایید برگزاری: False", Do("answer خیر"));
            Assert.False(Confirmed(9));
            Do("item SessionsListView 1");
            Assert.Contains("1. Starter عصر | از ساعت 17:00 | تا ساعت 19:00 | کلاس ۱۰۱ | تایید برگزاری: False", Do("answer خیر"));
            Assert.False(Confirmed(5));
        }

        /// <summary>
        /// Reads customer 1's answer for the session. Single throws when no answer row exists, so a
        /// False here also proves that a row was written.
        /// </summary>
        bool Confirmed(long session) => Store.L<Edu_SessionConfirm>().Single(c => c.SessionConfirm_Session_Ref == session && c.SessionConfirm_Customer_Ref == 1).SessionConfirm_Confirmed;

        [Fact]
        public void FreeExamsShowDetailsPaymentsAndPassStatus()
        {
            var screen = StudentMenu(10);
            Assert.Contains("1. 1 | تعیین سطح دوره گذشته | آزمون تعیین سطح | ترم جاری", screen);
            screen = Do("cell ExamsListView 1 frmExam");
            Assert.Contains("tabs: 1 مشخصات آزمون* | 2 نمرات", screen);
            Assert.Contains("مانده: 0", screen);
            Assert.Contains("| 300,000 | کارت خوان", screen);
            screen = Do("tab 2");
            Assert.Contains("وضعیت: قبول", screen);
            Assert.Contains("1. نمره کل | نمره: 72 | از 100", screen);

            screen = LoginMenu("0089012345", "8901", 10);
            Assert.Contains("نوبت: " + Store.Get<SolmedexApi.Edu_FreeExamSession>(2).FreeExamSession_Date.ToString("yyyy/MM/dd"), screen);
            Do("cell ExamsListView 2 frmExam");
            Assert.Contains("وضعیت: مردود", Do("tab 2"));
            Do("back");
            Do("cell ExamsListView 1 frmExam");
            screen = Do("tab 2");
            Assert.Contains("وضعیت: نامشخص", screen);
            Assert.Contains("نمره ای ثبت نشده است", screen);
        }

        [Fact]
        public void RegisteringInAnExamWithoutSessionsLeavesItToPay()
        {
            StudentMenu(11);
            var screen = Do("item ExamsListView 3");
            Assert.StartsWith("StudentMDPage > NavigationPage > FreeExamPage", screen);
            // After the confirm, the student is told to pay the minimum fee for automatic
            // approval. The student then lands on the details page with the whole 1,200,000 still
            // to pay.
            Do("tap btnRegister");
            Assert.Contains("جهت تایید خودکار حداقل شهریه را پرداخت نمایید", Do("answer بله"));
            screen = Do("answer تایید");
            Assert.Contains("FreeExamDtlPage \"مشخصات آزمون\"", screen);
            Assert.Contains("مانده: 1,200,000", screen);
            Assert.Contains("btnPay Button: پرداخت", screen);
            var dtl = Store.L<FreeExamDetails>().Single(d => d.FreeExamDtl_Customer_Ref == 1 && d.FreeExamDtl_FreeExam_Ref == 3);
            // Exam 3 has no sessions, so the registration row holds the fee with no session
            // reference.
            Assert.Equal((1200000m, (long?)null), (dtl.FreeExamDtl_Salary, dtl.FreeExamDtl_FreeExamSession_Ref));

            Do("back");
            Do("tap btnRegister");
            Assert.Contains("alert \"پیام\": شما قبلا در این آزمون ثبت نام کرده اید", Do("answer بله"));
        }

        [Fact]
        public void RegisteringInAnExamSessionPicksAFreeSession()
        {
            StudentMenu(11);
            var screen = Do("item ExamsListView 2");
            Assert.Contains("2. تاریخ: ", screen);
            Assert.Contains("وضعیت: ظرفیت تکمیل است", screen);
            // Tapping the full session only gives a toast with its status; nothing is selected.
            Assert.Contains("toast: این جلسه قابل انتخاب نمی باشد. وضعیت: ظرفیت تکمیل است", Do("cell SessionListView 2 frmSession"));
            Do("cell SessionListView 3 frmSession");
            Do("answer بله");
            screen = Do("answer پرداخت");
            Assert.Contains("CreditPaymentPage", screen);
            Assert.Contains("lblRemain Label: 300,000 ریال", screen);
            var dtl = Store.L<FreeExamDetails>().Single(d => d.FreeExamDtl_Customer_Ref == 1 && d.FreeExamDtl_FreeExam_Ref == 2);
            Assert.Equal(3L, dtl.FreeExamDtl_FreeExamSession_Ref);
        }

        // The page's checks (capacity, open period, debt) and the server's when they change after the page was loaded.
        [Fact]
        public void ExamRegistrationHonoursCapacityOpenPeriodAndDebt()
        {
            var screen = StudentMenu(11);
            Assert.Contains("4. آزمون TOEFL آزمایشی | آزمون تعیین سطح", screen);
            // Exam 4 has 1 registered against a capacity of 1, so the page refuses it with a toast
            // before opening it.
            Assert.Contains("ظرفیت: 1 | ثبت نام شده: 1 | تعداد جلسات: 0 | ظرفیت تکمیل است", screen);
            Assert.Contains("toast: ظرفیت تکمیل می باشد", Do("item ExamsListView 4"));
            Do("item ExamsListView 3");
            // Capacity drops to 0 after exam 3's page has shown free places, so the refusal
            // appears only after the confirm answer.
            Store.Get<FreeExams>(3).FreeExam_Capacity = 0;
            Do("tap btnRegister");
            Assert.Contains("alert \"پیام\": ظرفیت آزمون تکمیل شده است", Do("answer بله"));
            Do("answer تایید");
            Store.Get<FreeExams>(3).FreeExam_Capacity = 15;
            var setting = Store.L<Por_FreeExamSetting>().Single();
            // With capacity restored, the period now ends yesterday at 18:00, and the refusal is
            // about the period instead.
            setting.FreeExamSetting_EndDate = DateTime.Today.AddDays(-1).AddHours(18);
            Do("tap btnRegister");
            Assert.Contains("alert \"پیام\": زمان ثبت نام آزمون به پایان رسیده است", Do("answer بله"));
            Do("answer تایید");

            Do("back");
            Do("back");
            screen = Menu(11);
            Assert.Contains("lblMessage Label: زمان فعال بودن ثبت نام آزمون از " + Fa(setting.FreeExamSetting_BeginDate) + " ساعت 00:00 تا " + Fa(setting.FreeExamSetting_EndDate) + " ساعت 18:00 می باشد.", screen);
            Assert.Contains("ExamsListView ListView: 0 items", screen);

            setting.FreeExamSetting_EndDate = DateTime.Today.AddDays(30);
            setting.FreeExamSetting_PreventDebtor = true;
            Do("back");
            Assert.Contains("lblMessage Label: شما به علت داشتن بدهی قادر به ثبت نام نیستید", Menu(11));
            // Four registration rows remain, so none of the attempts here added one.
            Assert.Equal(4, Store.L<FreeExamDetails>().Count);
        }

        [Fact]
        public void CertificateFileDownloadsToTheDevice()
        {
            var screen = StudentMenu(12);
            Assert.Contains("1. 2 | گواهی دوره Starter آنلاین | مانده: 0", screen);
            Assert.Contains("2. 1 | گواهی پایان دوره Elementary | مانده: 200,000", screen);
            screen = Do("cell CertListView 2 frmCert");
            Assert.Contains("فایل: cert-1.pdf", screen);
            // The file is saved under its own name in the device download folder, and its text
            // carries the certificate number.
            screen = Do("tap btnDownload");
            var path = Path.Combine(DeviceHost.DownloadFolder, "cert-1.pdf");
            Assert.Contains("download: " + path, screen);
            Assert.Contains("alert \"پیام\": دانلود انجام شد", screen);
            Assert.Contains("شماره 1403-0125", File.ReadAllText(path));
            Do("answer تایید");
            Do("back");

            // Certificate 2's download tap gives neither a download nor an alert, and the folder
            // still holds exactly one file.
            Do("cell CertListView 1 frmCert");
            screen = Do("tap btnDownload");
            Assert.DoesNotContain("download:", screen);
            Assert.DoesNotContain("alert", screen);
            Assert.Single(Directory.GetFiles(DeviceHost.DownloadFolder));
        }
    }
}

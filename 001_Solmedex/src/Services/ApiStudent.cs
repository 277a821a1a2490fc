/*
 * Wraps the /api/Student endpoints of the server at Settings.API_URL as async methods, each making
 * exactly one HTTP call. Every method builds a fresh HttpClient over NativeMessageHandler,
 * attaches the caller's token as a Bearer header, and forms the URL by plain concatenation of the
 * route and query values. Lookups call GetStringAsync and map the JSON body onto a model with
 * Newtonsoft.Json, so a non-success status surfaces as an HttpRequestException, not as a result.
 * Writes and GetClassRoomUrlAsync hand back the raw HttpResponseMessage, leaving status checks and
 * body reading to the caller. No state is kept between calls.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using ModernHttpClient;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Solmedex.Services
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls, and calls do not affect each
    /// other.
    /// </summary>
    public class ApiStudent
    {
        /// <summary>
        /// Fetches the debt record for a customer in a branch; the JSON object maps onto
        /// CustomerDebtDemand's Result and Credit by property name, and a JSON null body yields
        /// null.
        /// </summary>
        public async Task<CustomerDebtDemand> GetStudentDebtDemandAsync(string customerId, string branchId, string accessToken)
        {
            // using var keeps the client alive until the method returns, then disposes it together
            // with its handler.
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // For example, customerId 12 and branchId 3 give API_URL +
            // /api/Student/GetStudentDebtDemand?customerId=12&branchId=3; values are inserted
            // without encoding, so they are expected to be plain identifiers.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/GetStudentDebtDemand?customerId=" + customerId + "&branchId=" + branchId);
            CustomerDebtDemand result = JsonConvert.DeserializeObject<CustomerDebtDemand>(json);
            return result;
        }

        /// <summary>
        /// Returns the student's statistics as a name-to-count map; a body such as {"x":4} yields
        /// one entry with key x and value 4.
        /// </summary>
        public async Task<Dictionary<string, int>> GetStudentStatisticsAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/GetStudentStatistics?customerId=" + customerId + "&branchId=" + branchId);
            Dictionary<string, int> result = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
            return result;
        }

        /// <summary>
        /// Records an online payment through a PUT whose inputs all travel in the query string;
        /// amount is passed as text, so 250000 becomes &amp;amount=250000.
        /// </summary>
        public async Task<HttpResponseMessage> InsertOnlinePayAsync(string customerId, string branchId, string gatewayId, string amount, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // The body is a fixed placeholder text, sent as text/plain because no content type is
            // set.
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // The response is returned without a status check; PutAsync buffers the body by
            // default, so the caller can still read Content after the client is disposed on
            // return.
            var result = await client.PutAsync(Settings.API_URL + "/api/Student/InsertOnlinePay?customerId=" + customerId + "&branchId=" + branchId + "&gatewayId=" + gatewayId + "&amount=" + amount, httpContent);
            return result;
        }

        /// <summary>
        /// Looks up one online payment by orderId and maps it onto Csh_OnlinePayment.
        /// </summary>
        public async Task<Csh_OnlinePayment> SelectOnlinePaymentAsync(string orderId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectOnlinePayment?orderId=" + orderId);
            Csh_OnlinePayment result = JsonConvert.DeserializeObject<Csh_OnlinePayment>(json);
            return result;
        }

        /// <summary>
        /// Lists the customer's credit payment rows in a branch as CashPaymentCredit items, the
        /// same row type SelectExamPaymentsAsync, SelectRegPaymentsAsync and
        /// SelectWaitPaymentsAsync return.
        /// </summary>
        public async Task<List<CashPaymentCredit>> SelectCreditPaymentsAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectCreditPayments?customerId=" + customerId + "&branchId=" + branchId);
            List<CashPaymentCredit> result = JsonConvert.DeserializeObject<List<CashPaymentCredit>>(json);
            return result;
        }

        /// <summary>
        /// Pays an amount from credit against the item named by id and kind; as with the other PUTs
        /// here, the returned response is not inspected.
        /// </summary>
        public async Task<HttpResponseMessage> PayFromCreditAsync(string customerId, string branchId, string id, string kind, string amount, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Student/PayFromCredit?customerId=" + customerId + "&branchId=" + branchId + "&id=" + id + "&kind=" + kind + "&amount=" + amount, httpContent);
            return result;
        }

        /// <summary>
        /// Sends a RegisterModel as the JSON body, while the customer, branch and company
        /// identifiers go in the query string.
        /// </summary>
        public async Task<HttpResponseMessage> InsertRegistrationAsync(string customerId, string branchId, string companyId, RegisterModel model, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Default Newtonsoft settings apply, so properties keep their declared names and null
            // members are written out as null.
            string json = JsonConvert.SerializeObject(model);
            HttpContent httpContent = new StringContent(json);
            // Replaces StringContent's default text/plain type; the body stays UTF-8 encoded, but
            // the header no longer carries a charset parameter.
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Student/InsertRegistration?customerId=" + customerId + "&branchId=" + branchId + "&companyId=" + companyId, httpContent);
            return result;
        }

        /// <summary>
        /// Fetches the price breakdown for one registration id as a RegistrationPrices object.
        /// </summary>
        public async Task<RegistrationPrices> SelectRegistrationPricesAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectRegistrationPrices?regId=" + regId);
            RegistrationPrices result = JsonConvert.DeserializeObject<RegistrationPrices>(json);
            return result;
        }

        /// <summary>
        /// Adds a waiting list entry: the Edu_WaitingList is sent as JSON through PUT, and only
        /// customerId goes in the query.
        /// </summary>
        public async Task<HttpResponseMessage> InsertWaitingAsync(string customerId, Edu_WaitingList waitingList, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(waitingList);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Student/InsertWaiting?customerId=" + customerId, httpContent);
            return result;
        }

        /// <summary>
        /// Registers the customer for the exam named by id and kind using the placeholder body; the
        /// caller decides success from the returned status.
        /// </summary>
        public async Task<HttpResponseMessage> RegisterExamAsync(string customerId, string branchId, string id, string kind, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Student/RegisterExam?customerId=" + customerId + "&branchId=" + branchId + "&id=" + id + "&kind=" + kind, httpContent);
            return result;
        }

        /// <summary>
        /// Lists certificate issues for a customer, scoped by branch and company.
        /// </summary>
        public async Task<List<Edu_CertificateIssue>> SelectAllCertificateIssueAsync(string customerId, string branchId, string companyId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectAllCertificateIssue?customerId=" + customerId + "&branchId=" + branchId + "&companyId=" + companyId);
            List<Edu_CertificateIssue> result = JsonConvert.DeserializeObject<List<Edu_CertificateIssue>>(json);
            return result;
        }

        /// <summary>
        /// Loads a single certificate issue by its id; a JSON null body gives null, not an
        /// exception.
        /// </summary>
        public async Task<Edu_CertificateIssue> SelectCertificateIssueAsync(string certificateIssueId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectCertificateIssue?certificateIssueId=" + certificateIssueId);
            Edu_CertificateIssue result = JsonConvert.DeserializeObject<Edu_CertificateIssue>(json);
            return result;
        }

        /// <summary>
        /// Lists the online class rooms of a class as Edu_OnlineClass rows; ApiTeacher has a method
        /// of the same name on the /api/Teacher route.
        /// </summary>
        public async Task<List<Edu_OnlineClass>> SelectAllClassRoomAsync(string classId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectAllClassRoom?classId=" + classId);
            List<Edu_OnlineClass> result = JsonConvert.DeserializeObject<List<Edu_OnlineClass>>(json);
            return result;
        }

        /// <summary>
        /// Uses GetAsync, not GetStringAsync, so an error status does not throw, and the caller
        /// reads both status and body from the returned response.
        /// </summary>
        public async Task<HttpResponseMessage> GetClassRoomUrlAsync(string onlineClassId, string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.GetAsync(Settings.API_URL + "/api/Student/GetClassRoomUrl?onlineClassId=" + onlineClassId + "&customerId=" + customerId + "&branchId=" + branchId);
            return result;
        }

        /// <summary>
        /// Lists free exam detail rows filtered by four query values in this order: customer,
        /// branch, term and exam.
        /// </summary>
        public async Task<List<FreeExamDetails>> SelectAllFreeExamDetailsAsync(string customerId, string branchId, string termId, string examId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectAllFreeExamDetails?customerId=" + customerId + "&branchId=" + branchId + "&termId=" + termId + "&examId=" + examId);
            List<FreeExamDetails> result = JsonConvert.DeserializeObject<List<FreeExamDetails>>(json);
            return result;
        }

        /// <summary>
        /// Loads one free exam detail by freeExamDtlId.
        /// </summary>
        public async Task<FreeExamDetails> SelectFreeExamDetailsAsync(string freeExamDtlId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectFreeExamDetails?freeExamDtlId=" + freeExamDtlId);
            FreeExamDetails result = JsonConvert.DeserializeObject<FreeExamDetails>(json);
            return result;
        }

        /// <summary>
        /// Lists the payments tied to one free exam detail for the customer and branch.
        /// </summary>
        public async Task<List<CashPaymentCredit>> SelectExamPaymentsAsync(string customerId, string branchId, string freeExamDtlId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectExamPayments?customerId=" + customerId + "&branchId=" + branchId + "&freeExamDtlId=" + freeExamDtlId);
            List<CashPaymentCredit> result = JsonConvert.DeserializeObject<List<CashPaymentCredit>>(json);
            return result;
        }

        /// <summary>
        /// Returns the scores for a free exam and one of its detail rows, with both ids in the
        /// query.
        /// </summary>
        public async Task<List<ScoresStudent>> SelectFreeExamScoresAsync(string freeExamId, string freeExamDtlId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectFreeExamScores?freeExamId=" + freeExamId + "&freeExamDtlId=" + freeExamDtlId);
            List<ScoresStudent> result = JsonConvert.DeserializeObject<List<ScoresStudent>>(json);
            return result;
        }

        /// <summary>
        /// Returns the server's condition text for a free exam detail as a plain string; no JSON
        /// deserialisation is done.
        /// </summary>
        public async Task<string> SelectFreeExamConditionAsync(string freeExamDtlId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectFreeExamCondition?freeExamDtlId=" + freeExamDtlId);
            // Removes every backslash, then any run of quote characters at either end: a body "a
            // \"b\"" (quotes included) becomes a "b, and an empty body stays empty.
            string result = content.Replace("\\", "").Trim('"');
            return result;
        }

        /// <summary>
        /// Lists the student's online classes as RegistrationStudent rows, the same type
        /// GetRegistrationAsync returns for a single registration.
        /// </summary>
        public async Task<List<RegistrationStudent>> SelectAllOnlineClassAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectAllOnlineClass?customerId=" + customerId + "&branchId=" + branchId);
            List<RegistrationStudent> result = JsonConvert.DeserializeObject<List<RegistrationStudent>>(json);
            return result;
        }

        /// <summary>
        /// Lists all registrations of the customer in a branch.
        /// </summary>
        public async Task<List<Registration>> SelectAllRegistrationAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectAllRegistration?customerId=" + customerId + "&branchId=" + branchId);
            List<Registration> result = JsonConvert.DeserializeObject<List<Registration>>(json);
            return result;
        }

        /// <summary>
        /// Loads one registration by regId.
        /// </summary>
        public async Task<RegistrationStudent> GetRegistrationAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/GetRegistration?regId=" + regId);
            RegistrationStudent result = JsonConvert.DeserializeObject<RegistrationStudent>(json);
            return result;
        }

        /// <summary>
        /// Lists the payments recorded against a registration.
        /// </summary>
        public async Task<List<CashPaymentCredit>> SelectRegPaymentsAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectRegPayments?regId=" + regId);
            List<CashPaymentCredit> result = JsonConvert.DeserializeObject<List<CashPaymentCredit>>(json);
            return result;
        }

        /// <summary>
        /// Lists attendance records for a registration; ApiTeacher.SelectAttendanceListAsync
        /// returns the same Attendance type for one class session.
        /// </summary>
        public async Task<List<Attendance>> SelectRegAttendanceAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectRegAttendance?regId=" + regId);
            List<Attendance> result = JsonConvert.DeserializeObject<List<Attendance>>(json);
            return result;
        }

        /// <summary>
        /// Returns the final scores of a registration as ScoresStudent rows.
        /// </summary>
        public async Task<List<ScoresStudent>> SelectRegFinalScoresAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectRegFinalScores?regId=" + regId);
            List<ScoresStudent> result = JsonConvert.DeserializeObject<List<ScoresStudent>>(json);
            return result;
        }

        /// <summary>
        /// Lists the other exams of a registration as Edu_Exam rows, while SelectRegScoresAsync and
        /// GetExamStatusAsync take an examId alongside the regId.
        /// </summary>
        public async Task<List<Edu_Exam>> SelectRegOtherExamAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectRegOtherExam?regId=" + regId);
            List<Edu_Exam> result = JsonConvert.DeserializeObject<List<Edu_Exam>>(json);
            return result;
        }

        /// <summary>
        /// Returns the scores for one exam within a registration, with both ids in the query.
        /// </summary>
        public async Task<List<ScoresStudent>> SelectRegScoresAsync(string regId, string examId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectRegScores?regId=" + regId + "&examId=" + examId);
            List<ScoresStudent> result = JsonConvert.DeserializeObject<List<ScoresStudent>>(json);
            return result;
        }

        /// <summary>
        /// Returns the exam status as text, cleaned with the same backslash and quote stripping as
        /// SelectFreeExamConditionAsync.
        /// </summary>
        public async Task<string> GetExamStatusAsync(string regId, string examId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Student/GetExamStatus?regId=" + regId + "&examId=" + examId);
            string result = content.Replace("\\", "").Trim('"');
            return result;
        }

        /// <summary>
        /// Lists the class times of the class behind a registration id.
        /// </summary>
        public async Task<List<ClassTimes>> SelectClassTimeWithRegIDAsync(string regId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectClassTimeWithRegID?regId=" + regId);
            List<ClassTimes> result = JsonConvert.DeserializeObject<List<ClassTimes>>(json);
            return result;
        }

        /// <summary>
        /// Lists today's sessions for the student; no date is sent, so the server decides which day
        /// counts as today.
        /// </summary>
        public async Task<List<ClassSessionStudents>> SelectTodaySessionsAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectTodaySessions?customerId=" + customerId + "&branchId=" + branchId);
            List<ClassSessionStudents> result = JsonConvert.DeserializeObject<List<ClassSessionStudents>>(json);
            return result;
        }

        /// <summary>
        /// Sends the student's confirm value for one session through PUT; confirm is passed as
        /// text, so the caller chooses its literal form.
        /// </summary>
        public async Task<HttpResponseMessage> SessionConfirmAsync(string sessionId, string confirm, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Student/SessionConfirm?sessionId=" + sessionId + "&confirm=" + confirm, httpContent);
            return result;
        }

        /// <summary>
        /// Lists the customer's waiting list entries in a branch.
        /// </summary>
        public async Task<List<WaitingList>> SelectAllWaitingListAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectAllWaitingList?customerId=" + customerId + "&branchId=" + branchId);
            List<WaitingList> result = JsonConvert.DeserializeObject<List<WaitingList>>(json);
            return result;
        }

        /// <summary>
        /// Loads one waiting list entry by waitingId.
        /// </summary>
        public async Task<WaitingList> SelectWaitingListAsync(string waitingId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectWaitingList?waitingId=" + waitingId);
            WaitingList result = JsonConvert.DeserializeObject<WaitingList>(json);
            return result;
        }

        /// <summary>
        /// Lists the payments recorded against one waiting list entry.
        /// </summary>
        public async Task<List<CashPaymentCredit>> SelectWaitPaymentsAsync(string waitingId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Student/SelectWaitPayments?waitingId=" + waitingId);
            List<CashPaymentCredit> result = JsonConvert.DeserializeObject<List<CashPaymentCredit>>(json);
            return result;
        }
    }
}

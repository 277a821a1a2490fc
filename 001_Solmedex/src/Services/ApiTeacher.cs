/*
 * Wraps the /api/Teacher endpoints in a one-request-per-method style: each call uses a fresh
 * HttpClient over NativeMessageHandler, a Bearer header from the caller's token, and a URL
 * concatenated from Settings.API_URL, the route and the query values. Lookups use GetStringAsync
 * and Newtonsoft deserialisation, so error statuses throw HttpRequestException. Inserts, saves and
 * GetClassRoomUrlAsync return the HttpResponseMessage for the caller to inspect. The Update and
 * Delete methods for teacher times return the response body as unquoted text whatever the status.
 * The class keeps no state between calls.
 */
using Solmedex.Helpers;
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
    /// Has no fields, so instances are interchangeable and calls do not affect each other.
    /// </summary>
    public class ApiTeacher
    {
        /// <summary>
        /// Lists departments for the teacher; online is an int appended as decimal text, so 1 gives
        /// &amp;online=1.
        /// </summary>
        public async Task<List<Pub_Department>> SelectAllDepartmentAsync(string customerId, int online, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllDepartment?customerId=" + customerId + "&online=" + online + "&branchId=" + branchId);
            List<Pub_Department> result = JsonConvert.DeserializeObject<List<Pub_Department>>(json);
            return result;
        }

        /// <summary>
        /// Lists terms for a department, using the same online flag form as
        /// SelectAllDepartmentAsync plus departmentId.
        /// </summary>
        public async Task<List<Edu_Term>> SelectAllTermAsync(string customerId, int online, string branchId, string departmentId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllTerm?customerId=" + customerId + "&online=" + online + "&branchId=" + branchId + "&departmentId=" + departmentId);
            List<Edu_Term> result = JsonConvert.DeserializeObject<List<Edu_Term>>(json);
            return result;
        }

        /// <summary>
        /// Lists classes with six query filters in the order companyId, customerId, departmentId,
        /// termId, branchId, status; status is sent as the text given.
        /// </summary>
        public async Task<List<Classes>> SelectAllClassesAsync(string companyId, string customerId, string departmentId, string termId, string branchId, string status, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllClasses?companyId=" + companyId + "&customerId=" + customerId + "&departmentId=" + departmentId + "&termId=" + termId + "&branchId=" + branchId + "&status=" + status);
            List<Classes> result = JsonConvert.DeserializeObject<List<Classes>>(json);
            return result;
        }

        /// <summary>
        /// Loads one class by classId as a Classes object.
        /// </summary>
        public async Task<Classes> SelectClassAsync(string classId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectClass?classId=" + classId);
            Classes result = JsonConvert.DeserializeObject<Classes>(json);
            return result;
        }

        /// <summary>
        /// Lists the time slots of a class.
        /// </summary>
        public async Task<List<ClassTimes>> SelectClassTimeAsync(string classId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectClassTime?classId=" + classId);
            List<ClassTimes> result = JsonConvert.DeserializeObject<List<ClassTimes>>(json);
            return result;
        }

        /// <summary>
        /// Lists every session of a class by classId alone; SelectAllTeacherClassSessionsAsync also
        /// adds customerId to the query.
        /// </summary>
        public async Task<List<ClassSessions>> SelectAllClassSessionsAsync(string classId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllClassSessions?classId=" + classId);
            List<ClassSessions> result = JsonConvert.DeserializeObject<List<ClassSessions>>(json);
            return result;
        }

        /// <summary>
        /// Lists class sessions with both classId and customerId in the query.
        /// </summary>
        public async Task<List<ClassSessions>> SelectAllTeacherClassSessionsAsync(string classId, string customerId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllTeacherClassSessions?classId=" + classId + "&customerId=" + customerId);
            List<ClassSessions> result = JsonConvert.DeserializeObject<List<ClassSessions>>(json);
            return result;
        }

        /// <summary>
        /// Lists today's sessions for the teacher as ClassSessionsReport rows; no date is sent, so
        /// the day is decided on the server.
        /// </summary>
        public async Task<List<ClassSessionsReport>> SelectTodaySessionsAsync(string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectTodaySessions?customerId=" + customerId + "&branchId=" + branchId);
            List<ClassSessionsReport> result = JsonConvert.DeserializeObject<List<ClassSessionsReport>>(json);
            return result;
        }

        /// <summary>
        /// Confirms a session on the teacher route with the fixed text body ok; ApiStudent has a
        /// method of the same shape on /api/Student.
        /// </summary>
        public async Task<HttpResponseMessage> SessionConfirmAsync(string sessionId, string confirm, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Teacher/SessionConfirm?sessionId=" + sessionId + "&confirm=" + confirm, httpContent);
            return result;
        }

        /// <summary>
        /// Lists the registrations in a class.
        /// </summary>
        public async Task<List<Registration>> SelectAllRegistrationAsync(string classId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllRegistration?classId=" + classId);
            List<Registration> result = JsonConvert.DeserializeObject<List<Registration>>(json);
            return result;
        }

        /// <summary>
        /// Lists the attendance rows for one session of a class.
        /// </summary>
        public async Task<List<Attendance>> SelectAttendanceListAsync(string classId, string sessionId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAttendanceList?classId=" + classId + "&sessionId=" + sessionId);
            List<Attendance> result = JsonConvert.DeserializeObject<List<Attendance>>(json);
            return result;
        }

        /// <summary>
        /// Takes an attendance list the caller has already serialised to JSON; the text is sent
        /// unchanged as the PUT body, and nothing here validates it.
        /// </summary>
        public async Task<HttpResponseMessage> SaveAttendanceAsync(string list, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent(list);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // There is no query string, so the whole payload travels in the body.
            var result = await client.PutAsync(Settings.API_URL + "/api/Teacher/SaveAttendance", httpContent);
            return result;
        }

        /// <summary>
        /// Lists exams for a company, branch and department.
        /// </summary>
        public async Task<List<Edu_Exam>> SelectAllExamAsync(string companyId, string branchId, string departmentId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllExam?companyId=" + companyId + "&branchId=" + branchId + "&departmentId=" + departmentId);
            List<Edu_Exam> result = JsonConvert.DeserializeObject<List<Edu_Exam>>(json);
            return result;
        }

        /// <summary>
        /// Lists the score entries of an exam as Edu_ExamScore rows.
        /// </summary>
        public async Task<List<Edu_ExamScore>> SelectAllEdu_ExamScoreAsync(string examId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllEdu_ExamScore?examId=" + examId);
            List<Edu_ExamScore> result = JsonConvert.DeserializeObject<List<Edu_ExamScore>>(json);
            return result;
        }

        /// <summary>
        /// Lists the Edu_Score rows for a class and exam pair.
        /// </summary>
        public async Task<List<Edu_Score>> SelectAllEdu_ScoreAsync(string classId, string examId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllEdu_Score?classId=" + classId + "&examId=" + examId);
            List<Edu_Score> result = JsonConvert.DeserializeObject<List<Edu_Score>>(json);
            return result;
        }

        /// <summary>
        /// Saves scores from a caller-serialised JSON string, in the same way as
        /// SaveAttendanceAsync.
        /// </summary>
        public async Task<HttpResponseMessage> SaveScoresAsync(string list, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent(list);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Teacher/SaveScores", httpContent);
            return result;
        }

        /// <summary>
        /// Lists online classes filtered by customer, department, term and branch.
        /// </summary>
        public async Task<List<OnlineClass>> SelectAllOnlineClassAsync(string customerId, string departmentId, string termId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllOnlineClass?customerId=" + customerId + "&departmentId=" + departmentId + "&termId=" + termId + "&branchId=" + branchId);
            List<OnlineClass> result = JsonConvert.DeserializeObject<List<OnlineClass>>(json);
            return result;
        }

        /// <summary>
        /// Lists the online class rooms of a class on the teacher route.
        /// </summary>
        public async Task<List<Edu_OnlineClass>> SelectAllClassRoomAsync(string classId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllClassRoom?classId=" + classId);
            List<Edu_OnlineClass> result = JsonConvert.DeserializeObject<List<Edu_OnlineClass>>(json);
            return result;
        }

        /// <summary>
        /// Returns the raw response, so a non-success status does not throw; the caller reads the
        /// body itself.
        /// </summary>
        public async Task<HttpResponseMessage> GetClassRoomUrlAsync(string onlineClassId, string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.GetAsync(Settings.API_URL + "/api/Teacher/GetClassRoomUrl?onlineClassId=" + onlineClassId + "&customerId=" + customerId + "&branchId=" + branchId);
            return result;
        }

        /// <summary>
        /// Returns teacher statistics as a string-to-int map, one entry per JSON property; for
        /// example, {"a":2,"b":5} gives two entries.
        /// </summary>
        public async Task<Dictionary<string, int>> GetTeacherStatisticsAsync(string companyId, string customerId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/GetTeacherStatistics?companyId=" + companyId + "&customerId=" + customerId + "&branchId=" + branchId);
            Dictionary<string, int> result = JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
            return result;
        }

        /// <summary>
        /// Lists personnel payments; here branchId comes before customerId in the query, unlike
        /// most methods in this class.
        /// </summary>
        public async Task<List<PersonelPayment>> SelectAllPersonelPaymentAsync(string branchId, string customerId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllPersonelPayment?branchId=" + branchId + "&customerId=" + customerId);
            List<PersonelPayment> result = JsonConvert.DeserializeObject<List<PersonelPayment>>(json);
            return result;
        }

        /// <summary>
        /// Lists the detail lines of one personnel payment.
        /// </summary>
        public async Task<List<PersonelPaymentsDetails>> SelectPersonelPaymentDetailsAsync(string personelPaymentId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectPersonelPaymentDetails?personelPaymentId=" + personelPaymentId);
            List<PersonelPaymentsDetails> result = JsonConvert.DeserializeObject<List<PersonelPaymentsDetails>>(json);
            return result;
        }

        /// <summary>
        /// Lists the teacher's time entries by customerId.
        /// </summary>
        public async Task<List<Edu_TeacherTime>> SelectAllTeacherTimeAsync(string customerId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllTeacherTime?customerId=" + customerId);
            List<Edu_TeacherTime> result = JsonConvert.DeserializeObject<List<Edu_TeacherTime>>(json);
            return result;
        }

        /// <summary>
        /// Creates a time entry: the Edu_TeacherTime is serialised with default Newtonsoft settings
        /// and sent as JSON through PUT, and the response is returned unread.
        /// </summary>
        public async Task<HttpResponseMessage> InsertTeacherTimeAsync(Edu_TeacherTime time, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(time);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Teacher/InsertTeacherTime", httpContent);
            return result;
        }

        /// <summary>
        /// Unlike InsertTeacherTimeAsync, this returns text, not the response, so the outcome can
        /// only be told from the server's message.
        /// </summary>
        public async Task<string> UpdateTeacherTimeAsync(Edu_TeacherTime time, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(time);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.PutAsync(Settings.API_URL + "/api/Teacher/UpdateTeacherTime", httpContent);
            // The body is read synchronously through .Result after the awaited PUT, and
            // backslashes and edge quotes are removed: a JSON string body "x" yields x, and the
            // status code is dropped.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        /// <summary>
        /// Deletes a time entry by timeId through HTTP DELETE and returns the cleaned response text
        /// whatever the status.
        /// </summary>
        public async Task<string> DeleteTeacherTimeAsync(string timeId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.DeleteAsync(Settings.API_URL + "/api/Teacher/DeleteTeacherTime?timeId=" + timeId);
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        /// <summary>
        /// Lists the detail rows of one time entry.
        /// </summary>
        public async Task<List<Edu_TeacherTimeDtl>> SelectAllTeacherTimeDtlAsync(string timeId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Teacher/SelectAllTeacherTimeDtl?timeId=" + timeId);
            List<Edu_TeacherTimeDtl> result = JsonConvert.DeserializeObject<List<Edu_TeacherTimeDtl>>(json);
            return result;
        }

        /// <summary>
        /// Creates one time detail from an Edu_TeacherTimeDtl serialised to JSON, in the same way
        /// as InsertTeacherTimeAsync but on the detail route.
        /// </summary>
        public async Task<HttpResponseMessage> InsertTeacherTimeDtlAsync(Edu_TeacherTimeDtl dtl, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(dtl);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Teacher/InsertTeacherTimeDtl", httpContent);
            return result;
        }

        /// <summary>
        /// Updates one time detail and returns the unquoted response text, following
        /// UpdateTeacherTimeAsync.
        /// </summary>
        public async Task<string> UpdateTeacherTimeDtlAsync(Edu_TeacherTimeDtl dtl, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(dtl);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.PutAsync(Settings.API_URL + "/api/Teacher/UpdateTeacherTimeDtl", httpContent);
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        /// <summary>
        /// Deletes one time detail by timeDtlId and returns its unquoted response text.
        /// </summary>
        public async Task<string> DeleteTeacherTimeDtlAsync(string timeDtlId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.DeleteAsync(Settings.API_URL + "/api/Teacher/DeleteTeacherTimeDtl?timeDtlId=" + timeDtlId);
            // An empty body yields an empty string, since Replace and Trim leave empty text
            // unchanged.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }
    }
}

/*
 * Wraps the customer endpoints of a remote REST API. Each method builds a URL from
 * Settings.API_URL plus query parameters, opens its own HttpClient over a NativeMessageHandler and
 * sends the caller's bearer token. The reply is either deserialized with Json.NET or handed back
 * as text or as the raw response. Reads go through GetStringAsync, which throws on a non-success
 * status. Writes go through PutAsync or DeleteAsync, which do not throw on an error status, so
 * error bodies come back to the caller like any other reply. No state is shared between calls
 * apart from the base URL, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ModernHttpClient;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Solmedex.Helpers;

namespace Solmedex.Services
{
    /// <summary>
    /// Has no fields. Every method creates a client and disposes it when the method returns, so
    /// headers set in one call never carry over to another.
    /// </summary>
    public class ApiCustomer
    {
        /// <summary>
        /// Asks the server whether the customer is a teacher in the given branch. Both ids are
        /// appended unencoded, so they must already be URL-safe.
        /// </summary>
        public async Task<bool> isCustomerTeacherAsync(string branchId, string customerId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string content = await client.GetStringAsync(Settings.API_URL + "/api/customer/isCustomerTeacher?branchId=" + branchId + "&customerId=" + customerId);
            // The answer is true only when the body is exactly the text 1. A body of "true", " 1"
            // or a JSON-quoted "1" gives false.
            bool resault = content == "1";
            return resault;
        }

        /// <summary>
        /// The numeric id is formatted with ToString, so no encoding is needed. A body of null
        /// deserializes to a null customer.
        /// </summary>
        public async Task<Pub_Customer> SelectCustomerAsync(long customerId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectCustomer?customerId=" + customerId.ToString());
            Pub_Customer resault = JsonConvert.DeserializeObject<Pub_Customer>(json);
            return resault;
        }

        /// <summary>
        /// Returns the body untouched, without deserializing or trimming, so any JSON quoting the
        /// server adds stays in the string for the caller to handle.
        /// </summary>
        public async Task<string> GetCustomerCreditAsync(string customerId, string branchId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/GetCustomerCredit?customerId=" + customerId + "&branchId="+ branchId);
            return json;
        }

        /// <summary>
        /// Only the username is URL-encoded, so characters such as &amp; or + in it cannot split
        /// the query; companyId is numeric.
        /// </summary>
        public async Task<List<Pub_Branch>> SelectAllCustomerBranchAsync(string username,long companyId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerBranch?username=" + WebUtility.UrlEncode(username) + "&companyId=" + companyId.ToString());
            List<Pub_Branch> resault = JsonConvert.DeserializeObject<List<Pub_Branch>>(json);
            return resault;
        }

        /// <summary>
        /// Same request as the method above plus a kind filter. The filter defaults to "no" and is
        /// appended unencoded. For example, username "a b", companyId 5 and the default kind
        /// produce ?username=a+b&amp;companyId=5&amp;kind=no.
        /// </summary>
        public async Task<List<Pub_Branch>> SelectAllCustomerBranchWithKindAsync(string username, long companyId, string accessToken,string kind="no")
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerBranchWithKind?username=" + WebUtility.UrlEncode(username) + "&companyId=" + companyId.ToString()+"&kind="+kind);
            List<Pub_Branch> resault = JsonConvert.DeserializeObject<List<Pub_Branch>>(json);
            return resault;
        }

        /// <summary>
        /// userId is appended as is and the reply is read as a list of companies.
        /// </summary>
        public async Task<List<Pub_Company>> SelectCustomerCompanyAsync(string userId,string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectCustomerCompany?userId=" + userId);
            List<Pub_Company> resault = JsonConvert.DeserializeObject<List<Pub_Company>>(json);
            return resault;
        }

        /// <summary>
        /// Lists the phone entries of a customer; the id goes into the query unencoded.
        /// </summary>
        public async Task<List<CustomerPhone>> SelectAllCustomerPhoneAsync(string customerId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerPhone?customerId=" + customerId);
            List<CustomerPhone> resault = JsonConvert.DeserializeObject<List<CustomerPhone>>(json);
            return resault;
        }

        /// <summary>
        /// Fetches one phone record by its own id, not by customer, and reads it as a
        /// Pub_CustomerPhoneRel.
        /// </summary>
        public async Task<Pub_CustomerPhoneRel> SelectCustomerPhoneAsync(string phoneId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectCustomerPhone?phoneId=" + phoneId);
            Pub_CustomerPhoneRel resault = JsonConvert.DeserializeObject<Pub_CustomerPhoneRel>(json);
            return resault;
        }

        /// <summary>
        /// Lists education history entries for a customer; a JSON null body yields a null list
        /// rather than an empty one.
        /// </summary>
        public async Task<List<Pub_EducationHistory>> SelectAllEducationHistoryAsync(string customerId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllEducationHistory?customerId=" + customerId);
            List<Pub_EducationHistory> resault = JsonConvert.DeserializeObject<List<Pub_EducationHistory>>(json);
            return resault;
        }

        /// <summary>
        /// Fetches a single education entry by its id.
        /// </summary>
        public async Task<Pub_EducationHistory> SelectEducationHistoryAsync(string eduId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectEducationHistory?eduId=" + eduId);
            Pub_EducationHistory resault = JsonConvert.DeserializeObject<Pub_EducationHistory>(json);
            return resault;
        }

        /// <summary>
        /// Tags are scoped by both customer and branch, so the same customer can get different
        /// lists per branch.
        /// </summary>
        public async Task<List<CustomerTag>> SelectAllCustomerTagAsync(string customerId,string branchId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerTag?customerId=" + customerId + "&branchId="+branchId);
            List<CustomerTag> resault = JsonConvert.DeserializeObject<List<CustomerTag>>(json);
            return resault;
        }

        /// <summary>
        /// Discounts are also scoped by customer and branch, with both ids appended unencoded.
        /// </summary>
        public async Task<List<CustomerDiscount>> SelectAllCustomerDiscountAsync(string customerId,string branchId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerDiscount?customerId=" + customerId + "&branchId="+ branchId);
            List<CustomerDiscount> resault = JsonConvert.DeserializeObject<List<CustomerDiscount>>(json);
            return resault;
        }

        /// <summary>
        /// Lists attachment records for a customer.
        /// </summary>
        public async Task<List<CustomerAttachment>> SelectAllCustomerAttachmentAsync(string customerId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerAttachment?customerId=" + customerId);
            List<CustomerAttachment> resault = JsonConvert.DeserializeObject<List<CustomerAttachment>>(json);
            return resault;
        }

        /// <summary>
        /// Lists grade records for a customer.
        /// </summary>
        public async Task<List<CustomerGrade>> SelectAllCustomerGradeAsync(string customerId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerGrade?customerId=" + customerId);
            List<CustomerGrade> resault = JsonConvert.DeserializeObject<List<CustomerGrade>>(json);
            return resault;
        }
        /// <summary>
        /// Scoped by customer, branch and company together. The reply is read as a list of
        /// CourseStudent entries.
        /// </summary>
        public async Task<List<CourseStudent>> SelectAllCustomerAssessmentAsync(string customerId, string branchId, string companyId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllCustomerAssessment?customerId=" + customerId + "&branchId=" + branchId + "&companyId=" + companyId);
            List<CourseStudent> resault = JsonConvert.DeserializeObject<List<CourseStudent>>(json);
            return resault;
        }

        /// <summary>
        /// Sends the whole customer object as the PUT body, with the customer and branch ids in the
        /// query.
        /// </summary>
        public async Task<string> UpdateCustomerAsync(string customerId, string branchId, Pub_Customer cutomer, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Json.NET uses its default settings here, so property names in the body match the C#
            // members of Pub_Customer.
            string json = JsonConvert.SerializeObject(cutomer);
            HttpContent httpContent = new StringContent(json);
            // StringContent defaults to text/plain. The type is overwritten so the server reads
            // the body as JSON.
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/UpdateCustomer?customerId=" + customerId+ "&branchId="+ branchId, httpContent);
            // The body is read through Result, which waits for the read to finish. Every backslash
            // is then removed and leading and trailing quotes are trimmed, so a JSON string reply
            // such as "ok", sent with its quotes, becomes ok. Quotes inside the text survive,
            // because Trim only touches the ends.
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }

        /// <summary>
        /// The phone goes in the body and the owning customer id goes in the query, so the same
        /// phone object can be saved under whichever customer is given.
        /// </summary>
        public async Task<string> SaveCustomerPhoneAsync(string customerId, CustomerPhone phone, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(phone);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Uses PUT for saving; an error status does not throw, and the error body is returned
            // after the same quote trimming.
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/SaveCustomerPhone?customerId=" + customerId, httpContent);
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }

        /// <summary>
        /// DELETE carries no body; the phone id alone picks the record.
        /// </summary>
        public async Task<string> DeleteCustomerPhoneAsync(string phoneId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.DeleteAsync(Settings.API_URL + "/api/customer/DeleteCustomerPhone?phoneId=" + phoneId);
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }

        /// <summary>
        /// The URL has no parameters, so everything the server needs must be inside the serialized
        /// history object.
        /// </summary>
        public async Task<string> SaveEducationHistoryAsync(Pub_EducationHistory history, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(history);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/SaveEducationHistory", httpContent);
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }

        /// <summary>
        /// The query parameter is named historyId, unlike the eduId used by the single-entry read
        /// above.
        /// </summary>
        public async Task<string> DeleteEducationHistoryAsync(string historyId, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.DeleteAsync(Settings.API_URL + "/api/customer/DeleteEducationHistory?historyId=" + historyId);
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }

        /// <summary>
        /// Like the history save, the attachment body is the only input; no ids go in the URL.
        /// </summary>
        public async Task<string> SaveCustomerAttachmentAsync(CustomerAttachment attachment, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(attachment);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/SaveCustomerAttachment", httpContent);
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }

        /// <summary>
        /// The body is the literal text pic, sent with the default text/plain type. The actual data
        /// travels in the query, with the file name URL-encoded so spaces or &amp; in it stay
        /// within one parameter.
        /// </summary>
        public async Task<string> UpdateCustomerPicAsync(string customerId, string filename, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("pic");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/UpdateCustomerPic?customerId=" + customerId + "&filename="+WebUtility.UrlEncode(filename), httpContent);
            return resault.Content.ReadAsStringAsync().Result.Replace(@"\", "").Trim('\"');
        }


        /// <summary>
        /// Returns the response object itself, so the caller must check the status code and read
        /// the body. PutAsync buffers the content by default, so the body can still be read after
        /// this method disposes the client.
        /// </summary>
        public async Task<HttpResponseMessage> InsertAttendanceAsync(App_Attendance attendance, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            string json = JsonConvert.SerializeObject(attendance);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/InsertAttendance", httpContent);
            return resault;
        }

        /// <summary>
        /// Every filter, including the date text adate and kind, is appended unencoded, so a date
        /// format containing spaces or slashes would have to be URL-safe already.
        /// </summary>
        public async Task<List<App_Attendance>> SelectAllAppAttendanceAsync(string branchId,string customerId,string adate,string kind, string accessToken)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            string json = await client.GetStringAsync(Settings.API_URL + "/api/customer/SelectAllAppAttendance?branchId="+ branchId+ "&customerId="+ customerId+ "&adate="+ adate+ "&kind="+ kind);
            List<App_Attendance> resault = JsonConvert.DeserializeObject<List<App_Attendance>>(json);
            return resault;
        }

        /// <summary>
        /// Returns the raw response, like InsertAttendanceAsync. The body is the literal text true;
        /// paymentId and confirm go into the query unencoded, while description is URL-encoded and
        /// defaults to "no" when the caller gives none.
        /// </summary>
        public async Task<HttpResponseMessage> ConfirmPaymentAsync(string paymentId,string confirm,string accessToken,string description = "no")
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("true");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var resault = await client.PutAsync(Settings.API_URL + "/api/customer/ConfirmPayment?paymentId="+ paymentId+ "&confirm="+ confirm+ "&description="+WebUtility.UrlEncode(description), httpContent);
            return resault;
        }


    }
}

/*
 * Wraps the admin endpoints of the remote API, with one async method per call. Each method builds
 * its own HttpClient on ModernHttpClient's NativeMessageHandler and sends the caller's access
 * token as a Bearer header. It issues a GET against Settings.API_URL with the arguments joined
 * into the query string, then turns the body into a number or a model with Json.NET. No state is
 * shared between calls, so they can run in any order. Failures surface as exceptions from
 * GetStringAsync, the parse or the deserializer, and nothing is caught here.
 */
using Newtonsoft.Json;
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    public class ApiAdmin
    {

        /// <summary>
        /// Reads the company ID linked to an admin username; this endpoint answers with a bare
        /// integer body rather than JSON.
        /// </summary>
        public async Task<long> GetAdminCompanyIDAsync(string username, string accessToken)
        {
            using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", accessToken);

            // Only the username is escaped, so "a b" is sent as "a+b". GetStringAsync throws
            // HttpRequestException for a non-success status such as 401.
            var result = await client.GetStringAsync(Settings.API_URL + "/api/Admin/GetAdminCompanyID?username=" + WebUtility.UrlEncode(username));

            // long.Parse throws FormatException if the body is not a plain integer, for example
            // when it is empty or quoted.
            var headerModel = long.Parse(result);
            return headerModel;
        }


        /// <summary>
        /// Fetches counters for the company's branches over the date range. The date strings are
        /// appended as given, so they must already be in the form the server expects.
        /// </summary>
        public async Task<CounterModel> GetAllBranchStatAsync(string companyId, string username, string fromDate, string toDate, string accessToken)
        {
            using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", accessToken);

            var json = await client.GetStringAsync(Settings.API_URL + "/api/admin/GetAllBranchStat?companyId=" + companyId
                + "&username=" + WebUtility.UrlEncode(username) + "&fromDate=" + fromDate + "&toDate=" + toDate);
            var headerModel = JsonConvert.DeserializeObject<CounterModel>(json);
            return headerModel;
        }


        /// <summary>
        /// Uses the same request shape as GetAllBranchStatAsync, but scoped to one branch by its
        /// numeric ID.
        /// </summary>
        public async Task<CounterModel> GetBranchStatAsync(long branchId, string username, string fromDate, string toDate, string accessToken)
        {
            using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", accessToken);

            var json = await client.GetStringAsync(Settings.API_URL + "/api/admin/GetBranchStat?branchId=" + branchId.ToString()
                + "&username=" + WebUtility.UrlEncode(username) + "&fromDate=" + fromDate + "&toDate=" + toDate);
            var headerModel = JsonConvert.DeserializeObject<CounterModel>(json);
            return headerModel;
        }


        /// <summary>
        /// Returns registration counts per date; branchId is a string here and is appended after
        /// the date range without escaping.
        /// </summary>
        public async Task<List<RegisterDateCount>> GetRegisterStatisticsReportAsync(string companyId, string username, string fromDate, string toDate, string branchId, string accessToken)
        {
            using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization =
         new AuthenticationHeaderValue("Bearer", accessToken);

            var json = await client.GetStringAsync(Settings.API_URL + "/api/admin/GetRegisterStatisticsReport?companyId=" + companyId
                + "&username=" + WebUtility.UrlEncode(username) + "&fromDate=" + fromDate + "&toDate=" + toDate + "&branchId=" + branchId);
            var headerModel = JsonConvert.DeserializeObject<List<RegisterDateCount>>(json);
            return headerModel;
        }

        /// <summary>
        /// Lists attendance records filtered by company, branch and customer between beginDate and
        /// endDate. None of these values are URL-encoded, so callers must pass text that is already
        /// valid inside a query string.
        /// </summary>
        public async Task<List<App_Attendance>> SelectAllAppAttendanceReportAsync(string companyId, string branchId, string customerId, string beginDate, string endDate, string accessToken)
        {
            using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization =
           new AuthenticationHeaderValue("Bearer", accessToken);

            var json = await client.GetStringAsync(Settings.API_URL + "/api/admin/SelectAllAppAttendanceReport?companyId=" + companyId
                 + "&branchId=" + branchId + "&customerId=" + customerId + "&beginDate=" + beginDate + "&endDate=" + endDate);
            var headerModel = JsonConvert.DeserializeObject<List<App_Attendance>>(json);
            return headerModel;
        }

        /// <summary>
        /// Searches a branch's customers; keyword is escaped, so free text with spaces or symbols
        /// reaches the server intact.
        /// </summary>
        public async Task<List<BranchCustomer>> SelectAllBranchCustomerAsync(string companyId, string branchId, string keyword, string accessToken)
        {
            using HttpClient client = new HttpClient(new ModernHttpClient.NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization =
           new AuthenticationHeaderValue("Bearer", accessToken);

            var json = await client.GetStringAsync(Settings.API_URL + "/api/admin/SelectAllBranchCustomer?companyId=" + companyId + "&branchId=" + branchId + "&keyword=" + WebUtility.UrlEncode(keyword));
            var headerModel = JsonConvert.DeserializeObject<List<BranchCustomer>>(json);
            return headerModel;
        }


    }
}

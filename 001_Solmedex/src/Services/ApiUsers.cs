/*
 * Wraps a token-protected HTTP API for accounts, messages, attachments, files, requests and module
 * settings, turning each call into a GET, PUT, POST or DELETE against a path under
 * Settings.API_URL. The two token methods post form-encoded credentials to /Token and write the
 * token expiry into the shared Settings; GetNewTokenAsync also writes the token. The other methods
 * take the bearer token as a parameter instead of reading it from Settings. Every method builds
 * its own HttpClient over NativeMessageHandler and disposes it when the method returns, so no
 * connection state is kept between calls. Results come back as Json.NET-deserialized models,
 * parsed numbers, unwrapped strings or the raw HttpResponseMessage for the caller to inspect.
 */
using Solmedex.Helpers;
using Solmedex.Model;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using ModernHttpClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Solmedex.Services
{
    /// <summary>
    /// Declares no fields, so all shared state lives in Settings and any instance behaves like any
    /// other.
    /// </summary>
    public class ApiUsers
    {

        /// <summary>
        /// Posts the given credentials to /Token and returns the raw response body whatever its
        /// status, or the exception message if any step throws. Only the expiry is written to
        /// Settings here; the access token stays inside the returned text for the caller to
        /// extract.
        /// </summary>
        public async Task<string> LoginAsync(string userName, string password)
        {
            string result = "";
            try
            {
                // These are the fields of an OAuth password grant. FormUrlEncodedContent
                // percent-encodes each value, so an & or = inside a password cannot split a field.
                var keyValues = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("username", userName),
                        new KeyValuePair<string, string>("password", password),
                        new KeyValuePair<string, string>("grant_type", "password")
                    };

                var request = new HttpRequestMessage(HttpMethod.Post, Settings.API_URL + "/Token");
                request.Content = new FormUrlEncodedContent(keyValues);

                // A using declaration disposes the client and its handler when the method exits,
                // including the exit through the catch block.
                using var client = new HttpClient(new NativeMessageHandler());
                var response = await client.SendAsync(request);
                var content = await response.Content.ReadAsStringAsync();

                // Json.NET yields a JObject for a JSON object body. A body that is not JSON, such
                // as an HTML error page, throws here, and the method then returns the parser's
                // message instead of the body.
                JObject jwtDynamic = JsonConvert.DeserializeObject<dynamic>(content);

                // The body is stored before the expiry is read. If reading .expires then throws,
                // the catch overwrites it, so the caller gets either the full body or an error
                // message, never both.
                result = content;

                // When anything above throws, this assignment is skipped and the expiry stored by
                // an earlier call stays in Settings.
                var accessTokenExpiration = jwtDynamic.Value<DateTime>(".expires");

                Settings.AccessTokenExpiration = accessTokenExpiration;
            }
            catch (Exception ex)
            {
                // Every exception is caught, so network failures, a non-JSON body and a bad
                // .expires value all become a plain string. By type alone they look the same as a
                // server body.
                result = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Requests a fresh token using the username and password already stored in Settings, then
        /// saves both the token and its expiry. Unlike LoginAsync, it lets every exception reach
        /// the caller.
        /// </summary>
        public async Task GetNewTokenAsync()
        {
            var keyValues = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("username", Settings.Username),
                        new KeyValuePair<string, string>("password", Settings.Password),
                        new KeyValuePair<string, string>("grant_type", "password")
                    };

            // Sends the same password-grant form as LoginAsync, so both methods depend on the same
            // /Token contract.
            var request = new HttpRequestMessage(HttpMethod.Post, Settings.API_URL + "/Token");
            request.Content = new FormUrlEncodedContent(keyValues);

            using var client = new HttpClient(new NativeMessageHandler());
            var response = await client.SendAsync(request);
            response.EnsureSuccessStatusCode(); // a refused refresh keeps the stored token
            var content = await response.Content.ReadAsStringAsync();

            // The token and expiry are both read before either is written to Settings. If parsing
            // fails, the stored token and expiry stay as they were.
            JObject jwtDynamic = JsonConvert.DeserializeObject<dynamic>(content);
            var accessToken = jwtDynamic.Value<string>("access_token");
            var accessTokenExpiration = jwtDynamic.Value<DateTime>(".expires");

            Settings.AccessToken = accessToken;
            Settings.AccessTokenExpiration = accessTokenExpiration;
        }

        /// <summary>
        /// Returns the user record for the username. GetStringAsync throws HttpRequestException on
        /// a non-success status, so a rejected token shows up as an exception rather than a null
        /// result.
        /// </summary>
        public async Task<Users> SelectUserInfoAsync(string username, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // The username is URL-encoded because it goes into the query string; for example, "a
            // b&c" is sent as a+b%26c.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectUser?username=" + WebUtility.UrlEncode(username));
            Users result = JsonConvert.DeserializeObject<Users>(content);
            return result;
        }

        /// <summary>
        /// Returns the user's branches. A JSON null body deserializes to null, not to an empty
        /// list, so callers must handle both.
        /// </summary>
        public async Task<List<Pub_Branch>> SelectUserBranchListAsync(string username, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectUserBranchList?username=" + WebUtility.UrlEncode(username));
            List<Pub_Branch> result = JsonConvert.DeserializeObject<List<Pub_Branch>>(json);
            return result;
        }

        /// <summary>
        /// Follows the same pattern as SelectUserInfoAsync, but deserializes the body into the
        /// company record.
        /// </summary>
        public async Task<Pub_Company> SelectUser_CompanyAsync(string username, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectUser_Company?username=" + WebUtility.UrlEncode(username));
            Pub_Company result = JsonConvert.DeserializeObject<Pub_Company>(content);
            return result;
        }

        // company
        public async Task<int> getUserCompanyCountAsync(string userId, string accessToken)
        {
            // The body must be a bare integer such as 3. int.Parse throws FormatException on a
            // quoted "3" or an empty body, and OverflowException above Int32.MaxValue. userId is
            // appended without encoding, so it must already be safe to put in a URL.
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/getUserCompanyCount?userId=" + userId);
            int result = int.Parse(content);
            return result;
        }

        public async Task<long> getUserCompanyIDAsync(string userId, string accessToken)
        {
            // Works like the count call, but parses the body as a long so IDs above Int32.MaxValue
            // fit.
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/getUserCompanyID?userId=" + userId);
            long result = long.Parse(content);
            return result;
        }

        // branch

        public async Task<int> getUserBranchCountAsync(string userId, long companyId, string accessToken)
        {
            // companyId is a long, so concatenation writes it in decimal; for example, 42 becomes
            // companyId=42. The body is parsed as an int, as in getUserCompanyCountAsync.
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL 
                + "/api/Account/getUserBranchCount?userId=" + userId
                + "&companyId=" + companyId);
            int result = int.Parse(content);
            return result;
        }

        public async Task<long> getUserCustomerIDAsync(string userId, long companyId, string accessToken)
        {
            // Uses the same query as getUserBranchCountAsync against a different endpoint; the
            // body must be a bare integer that fits a long.
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL 
                + "/api/Account/getUserCustomerID?userId=" + userId
                + "&companyId=" + companyId);
            long result = long.Parse(content);
            return result;
        }

        public async Task<long> getUserBranchIDAsync(string userId, long companyId, string accessToken)
        {
            // Matches getUserCustomerIDAsync except for the endpoint; the same parsing rules
            // apply.
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var content = await client.GetStringAsync(Settings.API_URL 
                + "/api/Account/getUserBranchID?userId=" + userId
                + "&companyId=" + companyId);
            long result = long.Parse(content);
            return result;
        }

        public async Task<HttpResponseMessage> SendPasswordAsync(string username)
        {
            // No Authorization header is set, so this call needs no token. The username travels in
            // the encoded query string, and the body is only the fixed text ok. The status is not
            // checked here; the caller reads it from the returned response.
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            var result = await client.PostAsync(Settings.API_URL + "/api/Account/SendPassword?username=" + WebUtility.UrlEncode(username), httpContent);
            return result;
        }

        // message

        public async Task<HttpResponseMessage> InsertMessageAsync(Pub_Message message, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // The whole message object is serialized with Json.NET's default settings.
            // StringContent starts as text/plain, so the next lines replace the content type with
            // application/json. branchId goes into the query unencoded.
            string json = JsonConvert.SerializeObject(message);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // The PUT response is returned without a status check, so success or failure is the
            // caller's to decide.
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/InsertMessage?branchId=" + branchId, httpContent);
            return result;
        }

        public async Task<string> DeleteMessageAsync(string messageId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // DeleteAsync does not throw on an error status, so an error body from the server
            // comes back as the result string just like a success message.
            var response = await client.DeleteAsync(Settings.API_URL + "/api/Account/DeleteMessage?messageId=" + messageId);
            // The read is awaited through .Result. Removing every backslash and then trimming
            // quotes unwraps a JSON string body: the raw text "Deleted" with its quotes becomes
            // Deleted, and "a \"b\"" becomes a "b because Trim strips every leading and trailing
            // quote.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        public async Task<Pub_Message> SelectMessageAsync(string messageId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // messageId is appended as given, and a non-success status throws from GetStringAsync
            // before deserialization.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectMessage?messageId=" + messageId);
            Pub_Message result = JsonConvert.DeserializeObject<Pub_Message>(content);
            return result;
        }

        // attachment

        public async Task<HttpResponseMessage> InsertMessageAttachmentAsync(Pub_MessageAttachment attachment, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Follows the same PUT-with-JSON pattern as InsertMessageAsync, but with no query
            // parameters. The response is returned unchecked.
            string json = JsonConvert.SerializeObject(attachment);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/InsertMessageAttachment", httpContent);
            return result;
        }

        public async Task<string> DeleteMessageAttachmentAsync(string attachmentId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.DeleteAsync(Settings.API_URL + "/api/Account/DeleteMessageAttachment?attachmentId=" + attachmentId);
            // Unwraps the body the same way as DeleteMessageAsync, so error bodies are returned as
            // text too.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        public async Task<List<Pub_MessageAttachment>> SelectMessageAttachmentsAsync(string messageId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Returns the attachments for one message. A JSON null body gives null rather than an
            // empty list.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectMessageAttachments?messageId=" + messageId);
            List<Pub_MessageAttachment> result = JsonConvert.DeserializeObject<List<Pub_MessageAttachment>>(json);
            return result;
        }

        // file

        public async Task<HttpResponseMessage> InsertMessageFileAsync(Pub_MessageFile file, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Serializes the file record and PUTs it as application/json, as the other insert
            // methods do.
            string json = JsonConvert.SerializeObject(file);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/InsertMessageFile", httpContent);
            return result;
        }

        public async Task<string> DeleteMessageFileAsync(string fileId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.DeleteAsync(Settings.API_URL + "/api/Account/DeleteMessageFile?fileId=" + fileId);
            // Uses the same backslash-removal and quote-trimming as the other delete methods.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        // message user

        public async Task<HttpResponseMessage> InsertMessageUserAsync(Pub_MessageUser message, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // The message-user record is sent as the JSON body with no query parameters.
            string json = JsonConvert.SerializeObject(message);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/InsertMessageUser", httpContent);
            return result;
        }

        public async Task<string> DeleteMessageUserAsync(string messageUserId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var response = await client.DeleteAsync(Settings.API_URL + "/api/Account/DeleteMessageUser?messageUserId=" + messageUserId);
            // Returns the unwrapped body even when the status reports a failure.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        // message recipients

        public async Task<List<Pub_MessageRecipient>> SelectAllMessageRecipientsAsync(string messageId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Returns every recipient of the message in one list; this call takes no paging
            // parameters.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectAllMessageRecipients?messageId=" + messageId);
            List<Pub_MessageRecipient> result = JsonConvert.DeserializeObject<List<Pub_MessageRecipient>>(json);
            return result;
        }

        public async Task<int> SelectUserMessagesCountAsync(
            string userId,
            string folder,
            string companyId,
            string branchId,
            string isRead,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // All filters are strings appended as given, without encoding. An empty string still
            // sends its key with no value, for example &isRead=. The body must be a bare integer,
            // as in the other count calls.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectUserMessagesCount?userId=" + userId
                + "&companyId=" + companyId + "&folder=" + folder + "&branchId=" + branchId + "&isRead=" + isRead);
            int result = int.Parse(content);
            return result;
        }

        public async Task<long> SelectLastMessageIDAsync(string userId, string companyId, string branchId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // The body is parsed as a long, so a non-numeric or quoted body throws
            // FormatException.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectLastMessageID?userId=" + userId
                + "&companyId=" + companyId + "&branchId=" + branchId);
            long result = long.Parse(content);
            return result;
        }



        public async Task<List<Pub_MessageUser>> SelectUserMessagesAsync(
            string pageNo,
            string rowCount,
            string userId,
            string folder,
            string companyId,
            string branchId,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // pageNo and rowCount are strings passed straight to the server, which does the
            // paging. This method just deserializes the page it receives.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectUserMessages?userId=" + userId
                    + "&companyId=" + companyId + "&folder=" + folder + "&branchId=" + branchId
                    + "&pageNo=" + pageNo + "&rowCount=" + rowCount);
            List<Pub_MessageUser> result = JsonConvert.DeserializeObject<List<Pub_MessageUser>>(json);
            return result;
        }

        public async Task<string> SetMessageFolderAsync(
            string messageUserId,
            string folder,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // The folder change travels entirely in the query string. The body is the fixed text
            // ok, which PutAsync sends as text/plain.
            var response = await client.PutAsync(Settings.API_URL + "/api/Account/SetMessageFolder?messageUserId=" + messageUserId + "&folder=" + folder,
                httpContent);
            // The body is unwrapped like the delete results, and an error status does not throw
            // here.
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        public async Task<string> SetMessageReadAsync(
            string messageUserId,
            string isRead,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Works like SetMessageFolderAsync, with isRead passed unencoded as given.
            var response = await client.PutAsync(Settings.API_URL + "/api/Account/SetMessageRead?messageUserId=" + messageUserId + "&isRead=" + isRead,
                httpContent);
            string result = response.Content.ReadAsStringAsync().Result.Replace("\\", "").Trim('"');
            return result;
        }

        public async Task<List<Req_RequestType>> SelectAllRequestTypeAsync(
            string companyId,
            byte student,
            byte teacher,
            byte personel,
            byte kind,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // The byte flags are written in decimal; for example, student 1 and teacher 0 give
            // &student=1&teacher=0.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectAllRequestType?companyId=" + companyId
                + "&student=" + student + "&teacher=" + teacher + "&personel=" + personel + "&kind=" + kind);
            List<Req_RequestType> result = JsonConvert.DeserializeObject<List<Req_RequestType>>(json);
            return result;
        }

        public async Task<List<Req_RequestStatus>> SelectAllRequestStatusAsync(string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Takes no filters, so every call returns the full status list.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectAllRequestStatus");
            List<Req_RequestStatus> result = JsonConvert.DeserializeObject<List<Req_RequestStatus>>(json);
            return result;
        }

        public async Task<int> SelectAllRequestCountAsync(
            string branchId,
            long customerId,
            long userId,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Here customerId and userId are longs written in decimal, while branchId is a string
            // appended as given.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectAllRequestCount?branchId=" + branchId
                + "&customerId=" + customerId + "&userId=" + userId);
            int result = int.Parse(content);
            return result;
        }

        public async Task<List<Req_Request>> SelectAllRequestAsync(
            string pageNo,
            string rowCount,
            string branchId,
            long customerId,
            long userId,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Uses the same filters as the count call, plus the paging parameters described for
            // SelectUserMessagesAsync.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectAllRequest?branchId=" + branchId
                + "&customerId=" + customerId + "&userId=" + userId + "&pageNo=" + pageNo + "&rowCount=" + rowCount);
            List<Req_Request> result = JsonConvert.DeserializeObject<List<Req_Request>>(json);
            return result;
        }

        public async Task<Req_Request> SelectRequestAsync(
            string requestId,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // A non-success status throws before deserialization, and a JSON null body yields
            // null.
            string content = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectRequest?requestId=" + requestId);
            Req_Request result = JsonConvert.DeserializeObject<Req_Request>(content);
            return result;
        }

        public async Task<HttpResponseMessage> InsertRequestAsync(Req_Request request, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // The request object is serialized whole and sent with PUT as application/json. The
            // response is returned unchecked.
            string json = JsonConvert.SerializeObject(request);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/InsertRequest", httpContent);
            return result;
        }

        public async Task<HttpResponseMessage> InsertRequestCommentAsync(
            Req_RequestComment comment,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // The comment is sent as the JSON body, with no query parameters.
            string json = JsonConvert.SerializeObject(comment);
            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/InsertRequestComment", httpContent);
            return result;
        }

        public async Task<List<Req_RequestComment>> SelectAllRequestCommentAsync(string requestId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Returns every comment for the request in one unpaged list.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Account/SelectAllRequestComment?requestId=" + requestId);
            List<Req_RequestComment> result = JsonConvert.DeserializeObject<List<Req_RequestComment>>(json);
            return result;
        }

        public async Task<HttpResponseMessage> SetRequestStatusAsync(
            string requestId,
            string statusId,
            string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Unlike the message setters, this returns the raw response rather than an unwrapped
            // string, so the caller must check the status itself.
            HttpContent httpContent = new StringContent("ok");
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await client.PutAsync(Settings.API_URL + "/api/Account/SetRequestStatus?requestId=" + requestId + "&statusId=" + statusId,
                httpContent);
            return result;
        }

        public async Task<AppModules> SelectModulesAsync(string companyId, string accessToken)
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // The timeout is raised from HttpClient's 100-second default to five minutes, and it
            // must be set before the first request on this client. No Authorization header is
            // sent, and companyId is appended unencoded.
            client.Timeout = TimeSpan.FromMinutes(5);
            var json = await client.GetStringAsync(Settings.API_URL + "/api/account/SelectModules?companyId=" + companyId);
            AppModules result = JsonConvert.DeserializeObject<AppModules>(json);
            return result;
        }

        // student can edit account

        public async Task<string> StudentCanEditProfileAsync()
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Returns the body unparsed and sends no Authorization header. A JSON string therefore
            // keeps its surrounding quotes, unlike the unwrapped results of the delete methods.
            string content = await client.GetStringAsync(Settings.API_URL + "/api/account/StudentCanEditProfile");
            return content;
        }

        // teacher can edit account

        public async Task<string> TeacherCanEditProfileAsync()
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Behaves like StudentCanEditProfileAsync against the teacher endpoint, returning the
            // raw body.
            string content = await client.GetStringAsync(Settings.API_URL + "/api/account/TeacherCanEditProfile");
            return content;
        }

        // personel can edit account

        public async Task<string> PersonelCanEditProfileAsync()
        {
            using var client = new HttpClient(new NativeMessageHandler());
            // Behaves like the student and teacher checks against its own endpoint, returning the
            // raw body.
            string content = await client.GetStringAsync(Settings.API_URL + "/api/account/PersonelCanEditProfile");
            return content;
        }


    }

}

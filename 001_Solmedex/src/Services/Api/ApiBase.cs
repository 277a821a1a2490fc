/*
 * Wraps the server's lookup endpoints and one upload endpoint for the app. Each lookup method
 * creates its own HttpClient over NativeMessageHandler, sends a GET to Settings.API_URL plus a
 * path under /api/Base with query values joined by string concatenation, and turns the JSON body
 * into model objects with Json.NET. A few methods return the raw response text instead. Methods
 * keep no state between calls and need no call order; they share only Settings.API_URL,
 * Settings.Web_URL and the static AppVersion. A non-success status makes GetStringAsync throw
 * HttpRequestException to the caller, whereas the two upload methods return an empty string
 * instead.
 */
using ModernHttpClient;
using Newtonsoft.Json;
using Plugin.FilePicker.Abstractions;
using Plugin.Media.Abstractions;
using Solmedex.Helpers;
using Solmedex.Model.Tables;
using Solmedex.Model.Views;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Solmedex.Services
{
    /// <summary>
    /// Has no instance fields, so one instance can be shared freely or a new one made for each call
    /// without changing results.
    /// </summary>
    public class ApiBase
    {
        /// <summary>
        /// A public static field rather than a const, so code in other assemblies reads the current
        /// value at run time instead of a copy fixed at compile time, and assigning it changes what
        /// every reader sees.
        /// </summary>
        public static string AppVersion = "3.8";

        #region Company
        /// <summary>
        /// Pattern shared by every lookup below: build URL, await the body as a string,
        /// deserialize, return; the using declaration disposes the client and its handler only
        /// after the awaited body has been read.
        /// </summary>
        public async Task<Pub_Company> SelectDefaultCompanyAsync()
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // GetStringAsync throws on any non-success status, so a missing company reaches the
            // caller as an exception, not as a null result.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectDefaultCompany");
            // If the body is the JSON literal null, Json.NET returns null here rather than
            // throwing; a body that is not valid JSON throws a JsonReaderException.
            Pub_Company company = JsonConvert.DeserializeObject<Pub_Company>(json);
            return company;
        }

        public async Task<Pub_Branch> SelectBranchAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Query values are appended without URL encoding, so ids must already be URL-safe; a
            // null branchId concatenates as an empty string and sends branchId= with no value.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectBranch?branchId=" + branchId);
            Pub_Branch branch = JsonConvert.DeserializeObject<Pub_Branch>(json);
            return branch;
        }
        #endregion

        #region General info
        /// <summary>
        /// Returns the company's phone type list; an empty JSON array deserializes to an empty
        /// list, not null.
        /// </summary>
        public async Task<List<Pub_PhoneType>> SelectAllPhoneTypeAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllPhoneType?companyId=" + companyId);
            List<Pub_PhoneType> phoneTypes = JsonConvert.DeserializeObject<List<Pub_PhoneType>>(json);
            return phoneTypes;
        }

        public async Task<List<Pub_AttachmentType>> SelectAllAttachmentTypeAsync(string companyId, string For)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // The For value is sent verbatim as a second filter beside companyId, so the same
            // company can yield different attachment type lists for different For values.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllAttachmentType?companyId=" + companyId + "&For=" + For);
            List<Pub_AttachmentType> result = JsonConvert.DeserializeObject<List<Pub_AttachmentType>>(json);
            return result;
        }

        public async Task<List<Pub_Country>> SelectAllCountryAsync()
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Takes no company filter, so every caller receives the same full country list.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllCountry");
            List<Pub_Country> result = JsonConvert.DeserializeObject<List<Pub_Country>>(json);
            return result;
        }

        public async Task<List<Pub_Province>> SelectAllProvinceAsync()
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Like the country list, provinces are fetched without any company or country filter.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllProvince");
            List<Pub_Province> result = JsonConvert.DeserializeObject<List<Pub_Province>>(json);
            return result;
        }

        public async Task<List<Pub_City>> SelectAllCityAsync(string provId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Cities are filtered by province id alone, so a caller normally obtains provId from
            // SelectAllProvinceAsync first.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllCity?provId=" + provId);
            List<Pub_City> result = JsonConvert.DeserializeObject<List<Pub_City>>(json);
            return result;
        }

        public async Task<List<Pub_Diploma>> SelectAllDiplomaAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Diploma, education, job, religion and required field lists below all follow this one
            // shape, differing only in endpoint and result type.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllDiploma?companyId=" + companyId);
            List<Pub_Diploma> result = JsonConvert.DeserializeObject<List<Pub_Diploma>>(json);
            return result;
        }

        public async Task<List<Pub_Education>> SelectAllEducationAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllEducation?companyId=" + companyId);
            List<Pub_Education> result = JsonConvert.DeserializeObject<List<Pub_Education>>(json);
            return result;
        }

        public async Task<List<Pub_Job>> SelectAllJobAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllJob?companyId=" + companyId);
            List<Pub_Job> result = JsonConvert.DeserializeObject<List<Pub_Job>>(json);
            return result;
        }

        public async Task<List<Pub_Religion>> SelectAllReligionAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllReligion?companyId=" + companyId);
            List<Pub_Religion> result = JsonConvert.DeserializeObject<List<Pub_Religion>>(json);
            return result;
        }

        public async Task<List<Pub_RequiredField>> SelectAllRequiredFieldAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns the company's required field records as model objects; nothing here
            // interprets or validates them.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllRequiredField?companyId=" + companyId);
            List<Pub_RequiredField> result = JsonConvert.DeserializeObject<List<Pub_RequiredField>>(json);
            return result;
        }

        /// <summary>
        /// Unlike the lookups above, the body is returned untouched; if the server sends a
        /// JSON-encoded string, its surrounding quotes stay in the result.
        /// </summary>
        public async Task<string> GetCompanyMoneyUnitAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Base/GetCompanyMoneyUnit?companyId=" + companyId);
            return content;
        }
        #endregion

        #region Department
        public async Task<List<Pub_Department>> SelectAllDepartmentAsync(string companyId, string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Calling ToString on branchId means a null branchId throws NullReferenceException
            // before any request, while the other methods send a null id as an empty value.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllDepartment?companyId=" + companyId + "&branchId=" + branchId.ToString());
            List<Pub_Department> departs = JsonConvert.DeserializeObject<List<Pub_Department>>(json);
            return departs;
        }
        #endregion

        #region Term
        public async Task<List<Edu_Term>> SelectAllTermAsync(string companyId, string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Terms are filtered by both company and branch; SelectAllDepartmentTermAsync further
            // down adds department and closed-state filters to the same result type.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllTerm?companyId=" + companyId + "&branchId=" + branchId);
            List<Edu_Term> terms = JsonConvert.DeserializeObject<List<Edu_Term>>(json);
            return terms;
        }
        #endregion

        #region Course
        public async Task<List<Edu_CourseGroup>> SelectAllCourseGroupAsync(string companyId, string branchId, string departmentId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Course groups narrow by company, branch and department, and a group id from this
            // list feeds the groupId parameter of SelectAllCourseAsync.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllCourseGroup?companyId=" + companyId + "&branchId=" + branchId + "&departmentId=" + departmentId);
            List<Edu_CourseGroup> result = JsonConvert.DeserializeObject<List<Edu_CourseGroup>>(json);
            return result;
        }

        public async Task<List<Edu_Course>> SelectAllCourseAsync(string companyId, string branchId, string departmentId, string groupId, string For)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Five filters are sent in a fixed order; any null among them goes out as an empty
            // value rather than being left off the query.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllCourse?companyId=" + companyId + "&branchId=" + branchId + "&departmentId=" + departmentId + "&groupId=" + groupId + "&For=" + For);
            List<Edu_Course> result = JsonConvert.DeserializeObject<List<Edu_Course>>(json);
            return result;
        }

        public async Task<Edu_Course> SelectCourseAsync(string Id)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Fetches one course by its Id; a JSON null body returns null to the caller.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectCourse?Id=" + Id);
            Edu_Course result = JsonConvert.DeserializeObject<Edu_Course>(json);
            return result;
        }
        #endregion

        #region Waiting
        public async Task<Por_WaitSetting> SelectWaitSettingAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // The wait settings are a single object per branch, so the result is one
            // Por_WaitSetting rather than a list.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectWaitSetting?branchId=" + branchId);
            Por_WaitSetting result = JsonConvert.DeserializeObject<Por_WaitSetting>(json);
            return result;
        }

        public async Task<List<Por_WaitingTerm>> SelectAllWaitingTermAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Waiting terms are listed per branch only, with no company or department filter.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllWaitingTerm?branchId=" + branchId);
            List<Por_WaitingTerm> result = JsonConvert.DeserializeObject<List<Por_WaitingTerm>>(json);
            return result;
        }
        #endregion

        #region Registration
        public async Task<Por_RegSetting> SelectRegSettingAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Registration settings, like wait and free exam settings, come back as a single
            // object keyed by branch.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectRegSetting?branchId=" + branchId);
            Por_RegSetting result = JsonConvert.DeserializeObject<Por_RegSetting>(json);
            return result;
        }

        public async Task<List<Por_RegistrationTerm>> SelectAllRegTermAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllRegTerm?branchId=" + branchId);
            List<Por_RegistrationTerm> result = JsonConvert.DeserializeObject<List<Por_RegistrationTerm>>(json);
            return result;
        }
        #endregion

        #region Classes
        public async Task<List<Classes>> SelectAllClassesAsync(string branchId, string departmentId, string termId, string courseGroupId, string courseId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // The class list is narrowed by branch, department, term, course group and course
            // together; this method sends no companyId.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllClasses?branchId=" + branchId + "&departmentId=" + departmentId + "&termId=" + termId + "&courseGroupId=" + courseGroupId + "&courseId=" + courseId);
            List<Classes> result = JsonConvert.DeserializeObject<List<Classes>>(json);
            return result;
        }

        public async Task<Classes> SelectClassAsync(string classId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns one class by id; its times, sessions and linked records come from the three
            // separate calls that follow.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectClass?classId=" + classId);
            Classes result = JsonConvert.DeserializeObject<Classes>(json);
            return result;
        }

        public async Task<List<ClassTimes>> SelectClassTimeAsync(string classId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Despite the singular method name, this returns a list of ClassTimes for the class.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectClassTime?classId=" + classId);
            List<ClassTimes> times = JsonConvert.DeserializeObject<List<ClassTimes>>(json);
            return times;
        }

        public async Task<List<ClassSessions>> SelectAllClassSessionsAsync(string classId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Each session of the class is returned as a ClassSessions item from this endpoint.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllClassSessions?classId=" + classId);
            List<ClassSessions> sessions = JsonConvert.DeserializeObject<List<ClassSessions>>(json);
            return sessions;
        }

        public async Task<List<Edu_ClassStuffRel>> SelectAllClassStuffAsync(string classId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns Edu_ClassStuffRel records for the class, each deserialized from the same
            // JSON array.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllClassStuff?classId=" + classId);
            List<Edu_ClassStuffRel> result = JsonConvert.DeserializeObject<List<Edu_ClassStuffRel>>(json);
            return result;
        }
        #endregion

        #region Gateway
        public async Task<List<Csh_Gateway>> SelectAllGatewayAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Gateways are listed per branch, so switching branch means calling this again.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllGateway?branchId=" + branchId);
            List<Csh_Gateway> result = JsonConvert.DeserializeObject<List<Csh_Gateway>>(json);
            return result;
        }
        #endregion

        #region FreeExam
        public async Task<Por_FreeExamSetting> SelectExamSettingAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns the free exam settings as one object for the branch.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectExamSetting?branchId=" + branchId);
            Por_FreeExamSetting result = JsonConvert.DeserializeObject<Por_FreeExamSetting>(json);
            return result;
        }

        public async Task<List<Por_FreeExamTerm>> SelectAllExamTermAsync(string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Lists free exam terms for the branch; a term id from this list is what
            // SelectAllFreeExamsAsync takes as termId.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllExamTerm?branchId=" + branchId);
            List<Por_FreeExamTerm> result = JsonConvert.DeserializeObject<List<Por_FreeExamTerm>>(json);
            return result;
        }

        public async Task<List<FreeExams>> SelectAllFreeExamsAsync(string branchId, string termId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Free exams are filtered by branch and term together.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllFreeExams?branchId=" + branchId + "&termId=" + termId);
            List<FreeExams> result = JsonConvert.DeserializeObject<List<FreeExams>>(json);
            return result;
        }

        public async Task<FreeExams> SelectFreeExamsAsync(string Id)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Fetches one FreeExams record by Id, the same shape of object the list call above
            // returns.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectFreeExams?Id=" + Id);
            FreeExams result = JsonConvert.DeserializeObject<FreeExams>(json);
            return result;
        }

        public async Task<List<Edu_FreeExamSession>> SelectAllFreeExamSessionAsync(string Id)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // The Id here is sent to the session endpoint, which returns the Edu_FreeExamSession
            // list for it.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllFreeExamSession?Id=" + Id);
            List<Edu_FreeExamSession> result = JsonConvert.DeserializeObject<List<Edu_FreeExamSession>>(json);
            return result;
        }
        #endregion

        /// <summary>
        /// The method name begins with a double S, but it calls the SelectAllCertificate endpoint
        /// filtered by company and branch.
        /// </summary>
        public async Task<List<Edu_Certificate>> SSelectAllCertificateAsync(string companyId, string branchId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllCertificate?companyId=" + companyId + "&branchId=" + branchId);
            List<Edu_Certificate> result = JsonConvert.DeserializeObject<List<Edu_Certificate>>(json);
            return result;
        }

        public async Task<string> UploadImage(MediaFile mediaFile, string accessToken)
        {
            // Disposing the multipart content also disposes the StreamContent added to it and so
            // the media stream, which ties the stream's lifetime to this method.
            using var multiContent = new MultipartFormDataContent();
            // The form field name and file name are passed with literal double quotes around them,
            // and the file name is the media file's full path, so a path like /a/b.jpg is sent as
            // "/a/b.jpg" including the quotes.
            multiContent.Add(new StreamContent(mediaFile.GetStream()), "\"file\"", "\"" + mediaFile.Path + "\"");

            // A fresh client is used so the bearer header set below applies to this request only
            // and never leaks into other calls.
            using var client = new HttpClient(new NativeMessageHandler());
            // Uploads go to Settings.Web_URL, not the API base used by every lookup in this class.
            var serviceUrl = Settings.Web_URL + "/Apps/Upload";
            // The caller must supply a valid access token; with an empty token the header reads
            // Bearer with no credentials.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Only this image upload adds a multipart/form-data Accept header; UploadFile posts
            // the same content without it.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));
            // PostAsync throws on network failure or timeout, so only HTTP status errors reach the
            // check below.
            HttpResponseMessage responseMessage = await client.PostAsync(serviceUrl, multiContent);
            if (!responseMessage.IsSuccessStatusCode)
            {
                // Any non-success status is reported as an empty string rather than an exception,
                // so callers must test for empty before using the result.
                return "";
            }
            // The server's response text is returned as is, without JSON parsing.
            var result = await responseMessage.Content.ReadAsStringAsync();
            return result;
        }

        /// <summary>
        /// Same flow as UploadImage, but reads from a picked FileData and uses its FilePath as the
        /// quoted file name.
        /// </summary>
        public async Task<string> UploadFile(FileData file, string accessToken)
        {
            using var multiContent = new MultipartFormDataContent();
            // As in UploadImage, the stream is owned by the multipart content and is disposed when
            // it is, at the end of this method.
            multiContent.Add(new StreamContent(file.GetStream()), "\"file\"", "\"" + file.FilePath + "\"");

            using var client = new HttpClient(new NativeMessageHandler());
            var serviceUrl = Settings.Web_URL + "/Apps/Upload";
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // No Accept header is set here, so the request carries only the bearer authorization
            // header.
            HttpResponseMessage responseMessage = await client.PostAsync(serviceUrl, multiContent);
            if (!responseMessage.IsSuccessStatusCode)
            {
                // Failure is signalled by an empty string, as in UploadImage; callers must handle
                // both the empty result and thrown network errors.
                return "";
            }
            var result = await responseMessage.Content.ReadAsStringAsync();
            return result;
        }

        public async Task<List<Por_Slider>> SelectCompanySliderAsync(string companyId)
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns the company's slider entries as Por_Slider objects.
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectCompanySlider?companyId=" + companyId);
            List<Por_Slider> result = JsonConvert.DeserializeObject<List<Por_Slider>>(json);
            return result;
        }

        /// <summary>
        /// branchId and termClosed default to "-1" and are always sent, so a call with only two
        /// arguments yields branchId=-1&amp;termClosed=-1 in the query.
        /// </summary>
        public async Task<List<Edu_Term>> SelectAllDepartmentTermAsync(string companyId, string departmentId, string branchId = "-1", string termClosed = "-1")
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            var json = await client.GetStringAsync(Settings.API_URL + "/api/Base/SelectAllDepartmentTerm?companyId=" + companyId + "&departmentId=" + departmentId + "&branchId=" + branchId + "&termClosed=" + termClosed);
            List<Edu_Term> result = JsonConvert.DeserializeObject<List<Edu_Term>>(json);
            return result;
        }

        #region Versions
        public async Task<string> GetVersionAsync()
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns the server's version text raw; comparing it with AppVersion is left to the
            // caller.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Base/GetVersion");
            return content;
        }

        public async Task<string> GetAppFileNameAsync()
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // Returns the app file name as raw body text, with no JSON parsing.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Base/GetAppFileName");
            return content;
        }

        public async Task<string> AutoDownloadAsync()
        {
            using HttpClient client = new HttpClient(new NativeMessageHandler());
            // The AutoDownload endpoint's body is passed back untouched, so the caller decides how
            // to interpret it.
            var content = await client.GetStringAsync(Settings.API_URL + "/api/Base/AutoDownload");
            return content;
        }
        #endregion
    }
}

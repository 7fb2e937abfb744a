/*
 * Talks to the vendor's cloud over HTTP through WebClient. SignIn posts the email, password and
 * partner id as a form, takes the token from the JSON answer and stores it in the registry through
 * SettingsHelper. UploadImage later reads that token back, sends it as a bearer header and posts
 * the image file's bytes. Every request also carries the api key header, so uploads rely on a
 * token that an earlier SignIn stored.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace BrilaVoBridge
{
    /// <summary>
    /// Signs the practice in to the vendor's cloud and uploads images to it. A refused request
    /// throws a WebException to the caller, which shows it.
    /// </summary>
    public class CloudService
    {
        private readonly string _accountsUrl;
        private readonly string _apiUrl;
        private readonly string _apiKey;
        private readonly string _partnerId;
        private readonly string _source;

        public CloudService(string accountsUrl, string apiUrl, string apiKey, string partnerId, string source)
        {
            _accountsUrl = accountsUrl;
            _apiUrl = apiUrl;
            _apiKey = apiKey;
            _partnerId = partnerId;
            _source = source;
        }

        public void SignIn(string email, string password)
        {
            using (var client = CreateClient())
            {
                var form = new NameValueCollection
                {
                    { "email", email },
                    { "password", password },
                    { "partner_id", _partnerId }
                };
                // UploadValues posts the form url-encoded and returns the raw answer; a refused
                // sign-in throws here, before the token is stored, so an earlier stored token is
                // kept.
                var answer = Encoding.UTF8.GetString(client.UploadValues(_accountsUrl + "/token", form));
                SettingsHelper.SetAuthToken((string)JObject.Parse(answer)["token"]);
            }
        }

        public string UploadImage(SidexisImage image)
        {
            using (var client = CreateClient())
            {
                client.Headers[HttpRequestHeader.Authorization] = "Bearer " + SettingsHelper.GetAuthToken();
                var url = string.Format("{0}/images?name={1}&source={2}", _apiUrl, Uri.EscapeDataString(Path.GetFileName(image.FilePath)), Uri.EscapeDataString(_source));
                return Encoding.UTF8.GetString(client.UploadData(url, File.ReadAllBytes(image.FilePath)));
            }
        }

        /// <summary>
        /// Each call gets a new client that the caller disposes, so every request carries the api
        /// key header.
        /// </summary>
        private WebClient CreateClient()
        {
            var client = new WebClient();
            client.Headers["api_key"] = _apiKey;
            return client;
        }
    }
}

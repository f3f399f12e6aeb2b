/*
 * Stores a URL at Awake and makes the most recently awakened instance reachable through the static
 * Instance. Send issues a PUT with no body to that URL and returns the response body as text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core;

namespace Common
{
    public class HttpComponent : Entity
    {
        private HttpClient httpClient;

        private string url;

        public static HttpComponent Instance { get; set; }

        [CustomMethod(CustomMethodType.Awake)]
        public void Awake(string url)
        {
            Instance = this;
            this.url = url;
        }

        [CustomMethod(CustomMethodType.Update)]
        public void Update()
        {
        }

        public async Task<string> Send()
        {
            try
            {
                HttpResponseMessage response = null;
                // The client is created on the first Send with a 15-second timeout and is reused
                // afterwards.
                if (this.httpClient == null)
                {
                    this.httpClient = new HttpClient();
                    this.httpClient.Timeout = new TimeSpan(0, 0, 0, 15);
                    response = await this.httpClient.PutAsync(url, null);
                }
                else
                {
                    response = await this.httpClient.PutAsync(url, null);
                }
                // Non-success status codes do not throw here; their body is returned like any
                // other.
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception e)
            {
                // Errors, including timeouts, are logged and then rethrown, so callers still see
                // the exception.
                LogHelper.Error(e);
                throw;
            }
        }
    }
}

/*
 * Keeps one HttpClient for the process behind a lock and replaces it whenever a caller asks for a
 * different timeout. It wraps GET requests so that any failure comes back as a null response
 * instead of an exception. Building the instance also hooks a process-wide certificate check that
 * accepts only certificates with no policy errors.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using RalmeDor.Models.Commons;

namespace RalmeDor.Models
{
    public class HttpClientModel
    {
        #region private
        /// <summary>
        /// volatile together with s_syncLock makes a replaced instance visible to every thread.
        /// </summary>
        private static volatile HttpClientModel s_instance;
        private static readonly object s_syncLock = new object();
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Every construction adds the callback to the process-wide ServicePointManager event.
        /// </summary>
        private HttpClientModel(TimeSpan timeout)
        {
            ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidationCallback;
            _httpClient = new HttpClient() { Timeout = timeout };
        }
        #endregion private

        #region public

        /// <summary>
        /// Two calls with 30 seconds return the same instance. A later call with 60 seconds
        /// disposes the old client and builds a new one, so callers fetch the instance for each
        /// request rather than keeping it.
        /// </summary>
        public static HttpClientModel GetInstance(TimeSpan timeout)
        {
            lock (s_syncLock)
            {
                if (s_instance != null && s_instance._httpClient.Timeout == timeout)
                {
                    return s_instance;
                }
                else if (s_instance == null)
                {
                    s_instance = new HttpClientModel(timeout);
                }
                else
                {
                    s_instance._httpClient.Dispose();
                    s_instance = null;
                    s_instance = new HttpClientModel(timeout);
                }
            }
            return s_instance;
        }

        public async Task<HttpResponseMessage> GetAsync(Uri uri, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = null;
            try
            {
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                // afterwards and the caller must dispose the response.
                response =  await _httpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            }
            catch (Exception e)
            {
                // Any exception, including one from cancellation, is logged and null is returned.
                LogHelper.Error(e);
            }
            return response;
        }
        #endregion public

        #region private
        /// <summary>
        /// Any SslPolicyErrors value other than None is logged and the connection is refused.
        /// </summary>
        private static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            bool isValid = false;
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                isValid = true;
            }
            else
            {
                LogHelper.Fatal(sslPolicyErrors.ToString());
            }
            return isValid;
        }
        #endregion private
    }
}

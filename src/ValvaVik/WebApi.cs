/*
 * Sends HTTP requests for an IrasProject, attaching the project's session string as a Cookie
 * header, and returns a response body, a success flag or image bytes. Get and Post both go through
 * Send, which blocks on the request; GetAsync, PostJson and GetImage are async counterparts.
 * Successful text requests add to countAll and msAll, clear Project.Api.IsTrustFailure and reset
 * the optional server's ErrorCounter. Failures in Send, GetAsync and PostJson increment that
 * counter, and Send and GetAsync also set IsTrustFailure on a TLS trust failure. Each call builds
 * and disposes its own HttpClient, and CheckEscapeChars is a separate static helper for escaping
 * query strings.
 */
using ModernHttpClient;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using IrasBasic;

namespace ValvaVik
{
    internal sealed class WebApi
    {
        /// <summary>
        /// Totals over successful Send, GetAsync and PostJson calls only, so msAll / countAll is
        /// the average time per request; three requests of 100, 200 and 300 ms leave msAll 600 and
        /// countAll 3.
        /// </summary>
        internal long msAll = 0;
        internal long countAll = 0;

        IrasProject _Project = null;
        /// <summary>
        /// While true, Send returns an empty string and GetImage returns null without contacting
        /// the server.
        /// </summary>
        private bool _AlwaysTrust = false;

        internal IrasProject Project
        {
            get { return _Project; }
            private set { _Project = value; }
        }

        public WebApi(IrasProject parent)
        {
            Project = parent;
        }

        #region Webservice-Methods

        /// <summary>
        /// A fresh native handler and client per call; callers own the client and dispose it in a
        /// using block.
        /// </summary>
        private HttpClient GetClient()
        {
            NativeMessageHandler handler = new NativeMessageHandler();
            handler.UseCookies = true;

            HttpClient client = new HttpClient(handler);

            return client;
        }

        private static byte[] _Buffer = new byte[20_000];

        /// <summary>
        /// Main method for reading a http-json-api
        /// </summary>
        internal string Get(string url, int milliSecondsTimeout, ServerBoxApi srvr)
        {
            // Null content means the GET request carries no body.
            return Send(HttpMethod.Get, url, null, milliSecondsTimeout, srvr);
        }

        /// <summary>
        /// Form POST (application/x-www-form-urlencoded), read synchronously like Get; an empty
        /// string stands for any error.
        /// </summary>
        internal string Post(string url, List<KeyValuePair<string, string>> formData, int milliSecondsTimeout, ServerBoxApi srvr)
        {
            // The pairs are URL-encoded into the body, e.g. ("a","1") and ("b","x y") become
            // "a=1&b=x+y".
            return Send(HttpMethod.Post, url, new FormUrlEncodedContent(formData), milliSecondsTimeout, srvr);
        }

        /// <summary>
        /// Callers cannot tell an empty response body from a failure, since both come back as
        /// string.Empty; srvr may be null.
        /// </summary>
        private string Send(HttpMethod method, string url, HttpContent content, int milliSecondsTimeout, ServerBoxApi srvr)
        {
            if (_AlwaysTrust)
                return string.Empty;

            try
            {
                Stopwatch stw = new Stopwatch();
                stw.Start();

                string answer = string.Empty;


                using (var client = GetClient())
                {
                    // Clients don't work well when run as separate threads - that's why we HAVE to use the .Result in the following line
                    using (var req = new HttpRequestMessage(method, url))
                    {
                        // Timeout has to be set before the client sends anything; a zero timeout
                        // makes HttpClient throw, which the catch turns into an empty answer.
                        client.Timeout = TimeSpan.FromMilliseconds(milliSecondsTimeout);
                        // The session string is sent as a raw header, in addition to whatever
                        // cookies the handler keeps itself.
                        req.Headers.Add("Cookie", Project.Api.SessionString);
                        req.Content = content;
                        
                        var responseMessageTask = client.SendAsync(req);
                        // Blocks on the send and on the body read; a failure surfaces as an
                        // AggregateException, which is what the catch block inspects for a
                        // TrustFailure. An error status is a failure too, whatever its body.
                        answer = responseMessageTask.Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
                        responseMessageTask.Dispose();

                        Logger.Write("new " + method.Method, url, answer);
                    }
                }

                // A success clears the flag, so a trust failure from an earlier call does not
                // linger.
                Project.Api.IsTrustFailure = false;

                // The stopwatch is only read on this success path, so time spent in failed
                // requests never reaches msAll.
                stw.Stop();
                countAll += 1;
                this.msAll += stw.ElapsedMilliseconds;

                if (srvr != null)
                {
                    srvr.ErrorCounter = 0;
                }

                return answer;

            }
            catch (Exception e)
            {
                Logger.Write("new " + method.Method + " ERROR", url + Environment.NewLine + "Message: " + e.Message);

                // Only an AggregateException whose direct inner exception is a WebException with
                // TrustFailure sets the flag; any other failure leaves IsTrustFailure as it was.
                if (e is AggregateException)
                {
                    AggregateException ae = e as AggregateException;
                    if (ae.InnerException is WebException)
                    {
                        if ((ae.InnerException as WebException).Status == WebExceptionStatus.TrustFailure)
                        {
                            Project.Api.IsTrustFailure = true;
                        }
                    }
                }

                // Because success resets it to 0, ErrorCounter holds the number of consecutive
                // failures for that server.
                if (srvr != null)
                {
                    srvr.ErrorCounter += 1;
                }

                return string.Empty;
            }
        }


        /// <summary>
        /// Asynchronous alternative to main reading method Get
        /// </summary>
        internal async Task<string> GetAsync(string url, int milliSecondsTimeout, ServerBoxApi srvr)
        {
            // Unlike Send, there is no _AlwaysTrust check here, so the request is always
            // attempted.
            try
            {
                Stopwatch stw = new Stopwatch();
                stw.Start();

                string answer = string.Empty;

                // Unwrapping the Task to string directly does NOT work in Xamarin with android-Linker.
                // There is some kind of exception being hidden.
                // Please do NOT remove the following lines - they have to stay like this

                using (var client = GetClient())
                {
                    using (var req = new HttpRequestMessage(HttpMethod.Get, url))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(milliSecondsTimeout);
                        req.Headers.Add("Cookie", Project.Api.SessionString);

                        var responseMessageTask = client.SendAsync(req);
                        // The send task is read through .Result, so this line blocks until the
                        // response headers arrive and only the body read is awaited. An exception
                        // from the send therefore arrives wrapped in an AggregateException. An
                        // error status is a failure too, whatever its body.
                        string worker = await responseMessageTask.Result.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                        responseMessageTask.Dispose();

                        answer = worker;

                        Logger.Write("new GETasync", url, answer);
                    }
                }

                // Same bookkeeping as Send: the trust flag is cleared, the time and count are
                // added, and the server's error counter is reset.
                Project.Api.IsTrustFailure = false;
                
                stw.Stop();
                countAll += 1;
                this.msAll += stw.ElapsedMilliseconds;

                if (srvr != null)
                {
                    srvr.ErrorCounter = 0;
                }

                return answer;
            }
            catch (Exception e)
            {
                Logger.Write("new GETasync ERROR", url + Environment.NewLine + "Message: " + e.Message);

                if (e is AggregateException)
                {
                    AggregateException ae = e as AggregateException;
                    if (ae.InnerException is WebException)
                    {
                        if ((ae.InnerException as WebException).Status == WebExceptionStatus.TrustFailure)
                        {
                            Project.Api.IsTrustFailure = true;
                        }
                    }
                }
                if (srvr != null)
                {
                    srvr.ErrorCounter += 1;
                }

                return string.Empty;
            }

        }

        /// <summary>
        /// Returns the status outcome rather than the body. An error status still counts as a
        /// completed request: time and count are added and ErrorCounter is reset, and only the
        /// return value is false.
        /// </summary>
        internal async Task<bool> PostJson(string url, string content, int milliSecondsTimeout, ServerBoxApi srvr)
        {
            try
            {
                Stopwatch stw = new Stopwatch();
                stw.Start();

                bool success;
                using (var client = GetClient())
                {
                    using (var req = new HttpRequestMessage(HttpMethod.Post, url))
                    {
                        client.Timeout = TimeSpan.FromMilliseconds(milliSecondsTimeout);
                        req.Headers.Add("Cookie", Project.Api.SessionString);
                        // content is the form body as the caller built it, e.g. "message=<json>".
                        req.Content = new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded");

                        using (HttpResponseMessage response = await client.SendAsync(req))
                        {
                            string answer = await response.Content.ReadAsStringAsync();
                            success = response.IsSuccessStatusCode;

                            Logger.Write("new POSTjson", url, answer);
                        }
                    }
                }

                Project.Api.IsTrustFailure = false;

                stw.Stop();
                countAll += 1;
                msAll += stw.ElapsedMilliseconds;

                if (srvr != null)
                {
                    srvr.ErrorCounter = 0;
                }

                return success;
            }
            catch (Exception e)
            {
                // Exceptions from the awaited send arrive unwrapped, and this path neither logs
                // nor changes IsTrustFailure.
                srvr.ErrorCounter += 1;

                return false;
            }
        }

        /// <summary>
        /// Blocks on GetImage, which catches its own exceptions and returns null. The empty array
        /// comes back only when .Result itself throws.
        /// </summary>
        public byte[] GetImageSynchronous(string url, int milliSecondsTimeout)
        {
            try
            {
                return GetImage(url, milliSecondsTimeout).Result;
            }
            catch (Exception e)
            {

                IrasNC.CommonOps.ShowDebug("Error at GetImage: " + e.Message);
                return new byte[0];
            }
        }

        /// <summary>
        /// Asynchronous read of a pimage from webserver which provides a direct url to an image file 
        /// </summary>
        public async Task<byte[]> GetImage(string url, int milliSecondsTimeout)
        {

            try
            {
                if (_AlwaysTrust)
                    return null;
                
                using (var client = GetClient())
                {

                    // 0 (the file cache's call, LocalStorage.GetFileIfNeeded) keeps the client's own timeout: HttpClient refuses a zero one.
                    if (milliSecondsTimeout > 0)
                    client.Timeout = TimeSpan.FromMilliseconds(milliSecondsTimeout);


                    // An invalid url throws here and ends in the catch, which returns null.
                    var uri = new Uri(url);

                    if (uri.UserInfo != null)
                    {
                        if (uri.UserInfo != string.Empty)
                        {
                            string[] authts = uri.UserInfo.Split(new char[] { ':' });
                            
                            if (authts != null && authts.Length == 2)
                            {
                                string userName = authts[0];
                                string pswd = authts[1];

                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format(
                                   "{0}:{1}", userName, pswd))));
                            }
                        }
                    }

                    using (var req = new HttpRequestMessage(HttpMethod.Get, url))
                    {

                        req.Headers.Add("Cookie", Project.Api.SessionString);

                        HttpResponseMessage result = await client.SendAsync(req);

                        // Only 200 counts; any other status, including other 2xx codes, is logged
                        // and yields null.
                        if (result.StatusCode == HttpStatusCode.OK)
                        {

                            byte[] answer = await result.Content.ReadAsByteArrayAsync();
                            result.Dispose();

                            return answer;
                        }
                        else
                        {
                            Logger.Write("GetImage", "StatusCode: " + result.StatusCode.ToString());
                            result.Dispose();
                            return null;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and fall through to return null.
                Logger.Write("new Post Error", "Exception: " + e);
            }
            return null;
        }

        #endregion


        internal static string CheckEscapeChars(string url)
        {
            if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                int lastSlash = url.LastIndexOf("/");
                if (lastSlash != -1)
                {
                    int questionMark = url.IndexOf("?", lastSlash);
                    if (questionMark != -1)
                    {
                        string addresse = url.Substring(0, questionMark + 1);
                        string json = url.Substring(questionMark + 1, url.Length - questionMark - 1);

                        return addresse + Uri.EscapeUriString(json);
                    }
                }
            }
            return url;
        }
    }
}

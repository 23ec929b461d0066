/*
 * Fetches a URL in the background and reports through callbacks. success receives the whole
 * response body in a MemoryStream together with the content type, and error receives any failure.
 * Both callbacks are invoked from the request's completion callback, and the method returns
 * without waiting for the download.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;


namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    static class WebDownloader
    {
        public static void DownloadDataAsync(string url, int timeoutMilliseconds, Action<MemoryStream, string> success, Action<Exception> error, string userAgent = null)
        {
            var request = HttpWebRequest.CreateHttp(url);
            
            if(!string.IsNullOrEmpty(userAgent))
            {
                request.UserAgent = userAgent;
            }

            if (timeoutMilliseconds > 0)
            {
                request.Timeout = timeoutMilliseconds;
            }

            var asyncResult = request.BeginGetResponse(a =>
            {
                try
                {
                    MemoryStream trg;
                    using (var response = request.EndGetResponse(a))
                    {
                        trg = new MemoryStream();
                        using (var responseStream = response.GetResponseStream())
                        {
                            if (responseStream != null)
                            {
                                // The stream is handed to success with its position at the end of
                                // the copied data.
                                responseStream.CopyTo(trg);
                            }
                            else
                            {
                                error(new NullReferenceException(nameof(responseStream)));
                                return;
                            }
                        }
                        success(trg, response.ContentType);
                    }
                }
                catch (Exception e)
                {
                    error(e);
                }
            }, null);

            // HttpWebRequest.Timeout does not govern BeginGetResponse, so a one-shot wait aborts
            // the request when the time runs out. The abort makes EndGetResponse throw, and that
            // exception reaches error.
            if (timeoutMilliseconds > 0)
            {
                ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, (state, timedOut) =>
                {
                    if (timedOut)
                    {
                        request.Abort();
                    }
                }, null, timeoutMilliseconds, true);
            }
        }
    }
}

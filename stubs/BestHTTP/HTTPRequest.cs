// Stand-in for the HTTP client library: the members that src/ calls, handing on to HttpClient.
// Send blocks and runs the callback on the calling thread (Unity's main thread).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse
    {
        public string DataAsText;
    }

    public class HTTPRequest
    {
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private readonly Uri uri;
        private readonly OnRequestFinishedDelegate callback;

        public HTTPRequestStates State = HTTPRequestStates.Initial;
        public Exception Exception;

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        /// <summary>Any HTTP answer is Finished; a failed connection is Error; a time-out is TimedOut.</summary>
        public void Send()
        {
            HTTPResponse response = null;
            State = HTTPRequestStates.Processing;
            try
            {
                HttpResponseMessage answer = http.GetAsync(uri).GetAwaiter().GetResult();
                response = new HTTPResponse { DataAsText = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult() };
                State = HTTPRequestStates.Finished;
            }
            catch (TaskCanceledException)
            {
                State = HTTPRequestStates.TimedOut;
            }
            catch (Exception e)
            {
                Exception = e;
                State = HTTPRequestStates.Error;
            }
            callback(this, response);
        }
    }
}

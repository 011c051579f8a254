// Stand-in for the Unity engine: UnityWebRequest handed on to HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;

        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly string url;
        readonly string method;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        // No answer came.
        public bool isNetworkError { get; private set; }
        // The answer's code is 400 or more.
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            UnityWebRequest request = new UnityWebRequest(url, "GET");
            request.downloadHandler = new DownloadHandlerBuffer();
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        // Yield it: the routine goes on when the answer is in.
        public AsyncOperation SendWebRequest()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.task = Task.Run(Send);
            return operation;
        }

        async Task Send()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
                message.Content = new ByteArrayContent(uploadHandler.data);

            foreach (KeyValuePair<string, string> header in headers)
            {
                // Content-Type goes on the body.
                if (message.Content != null && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                else
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            try
            {
                using (HttpResponseMessage response = await client.SendAsync(message))
                {
                    responseCode = (long)response.StatusCode;
                    string body = await response.Content.ReadAsStringAsync();
                    if (downloadHandler != null)
                        downloadHandler.text = body;

                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        /// <summary>
        /// Does nothing; Unity's Dispose frees the native request and its upload and download
        /// handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

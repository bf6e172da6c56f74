// Stand-in for the Unity engine: WWW requests run in the background with HttpClient, forms go as multipart/form-data.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        /// <summary>
        /// Every form goes as multipart here, even one with only AddField parts, whereas Unity
        /// sends a form without binary data as application/x-www-form-urlencoded.
        /// </summary>
        internal MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string inField, string inValue)
        {
            content.Add(new StringContent(inValue), inField);
        }

        public void AddBinaryData(string inField, byte[] inData, string inFileName, string inMimeType)
        {
            ByteArrayContent part = new ByteArrayContent(inData);
            part.Headers.ContentType = new MediaTypeHeaderValue(inMimeType);
            content.Add(part, inField, inFileName);
        }
    }

    /// <summary>
    /// A GET, or a POST of the form; error is null on success.
    /// </summary>
    public class WWW
    {
        static HttpClient client = new HttpClient();
        Task request;

        public string error { get; private set; }
        public string text { get; private set; }
        public float uploadProgress { get; private set; }
        public bool isDone { get { return request.IsCompleted; } }

        public WWW(string inUrl) : this(inUrl, null) { }

        public WWW(string inUrl, WWWForm inForm)
        {
            request = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = inForm == null ? await client.GetAsync(inUrl) : await client.PostAsync(inUrl, inForm.content);
                    uploadProgress = 1.0f;
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
                catch (Exception exc)
                {
                    error = exc.Message;
                }
            });
        }
    }
}

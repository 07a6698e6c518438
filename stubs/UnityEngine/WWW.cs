// Engine stand-in: web requests and JSON, handed on to .NET's HttpClient and System.Text.Json.
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A real HTTP request, sent at once; a coroutine that yields it waits until it is done.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task request;

        /// <summary>GET without post data, else POST of the url-encoded form.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                message.Content = new ByteArrayContent(postData);
                message.Content.Headers.ContentType = new("application/x-www-form-urlencoded");
            }
            foreach (var header in headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            request = Send(message);
        }

        /// <summary>Set when the request fails or its status is not a success.</summary>
        public string error { get; private set; }
        public string text { get; private set; } = "";
        internal bool isDone => request.IsCompleted;

        async Task Send(HttpRequestMessage message)
        {
            try
            {
                using var response = await client.SendAsync(message);
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    error = $"{(int)response.StatusCode} {response.ReasonPhrase}";
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value) => fields.Add($"{Uri.EscapeDataString(fieldName)}={Uri.EscapeDataString(value)}");
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Fills the public fields of T, arrays of objects included; missing keys keep their defaults.</summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

// Stand-in for the Unity engine (not Unity's code): WWW, the old download handle that a coroutine
// yields on. A file:// address reads the file; http and https are really requested through
// HttpClient with a short timeout. A failure leaves text empty and sets error. So that runs repeat
// frame for frame, the first look at the handle waits for the request to finish.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        readonly Task<byte[]> _Request;
        string _Error;
        byte[] _Bytes;

        public WWW(string url) { _Request = Fetch(url); }

        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

        static async Task<byte[]> Fetch(string url)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return File.ReadAllBytes(uri.LocalPath);
            using (var client = new HttpClient { Timeout = Timeout })
            using (var response = await client.GetAsync(uri).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }
        }

        void Finish()
        {
            if (_Bytes != null) return;
            try { _Bytes = _Request.GetAwaiter().GetResult(); }
            catch (Exception e) { _Bytes = new byte[0]; _Error = e.GetBaseException().Message; }
        }

        public override bool keepWaiting { get { Finish(); return false; } }

        public string error { get { Finish(); return _Error; } }

        /// <summary>The body as UTF-8 text (a byte-order mark dropped); empty after a failure.</summary>
        public string text
        {
            get
            {
                Finish();
                int skip = _Bytes.Length >= 3 && _Bytes[0] == 0xEF && _Bytes[1] == 0xBB && _Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_Bytes, skip, _Bytes.Length - skip);
            }
        }

        public void Dispose() { }
    }
}

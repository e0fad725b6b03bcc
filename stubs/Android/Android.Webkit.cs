// Stands in for Android.Webkit.WebView (Mono.Android): keeps the loaded HTML and shows its text.
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;

namespace Android.Webkit
{
    public class WebView : Android.Views.ViewGroup
    {
        string _html;

        public WebView(Context context) : base(context) { }

        // Without base64 the data is a data: URL, as on Android: a '#' starts its fragment and '%' escapes are decoded.
        public void LoadData(string data, string mimeType, string encoding)
        {
            _html = System.Uri.UnescapeDataString(data.Split('#')[0]);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            _html = data;
        }

        public void Reload() { }

        internal override string Estado() => _html == null ? null : Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(_html, "<[^>]*>", " ")), @"\s+", " ").Trim();
    }
}

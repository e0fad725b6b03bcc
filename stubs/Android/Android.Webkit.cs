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

        public void LoadData(string data, string mimeType, string encoding)
        {
            _html = data;
        }

        public void Reload() { }

        internal override string Estado() => _html == null ? null : Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(_html, "<[^>]*>", " ")), @"\s+", " ").Trim();
    }
}

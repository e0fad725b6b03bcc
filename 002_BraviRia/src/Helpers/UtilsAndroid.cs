using Android.App;
using Android.Graphics;
using Android.Net;
using Android.Widget;
using Java.Util;
using Java.Text;
using Android.Content;
using Android.Views;
using System.Security.Cryptography;

namespace BraviRia.Helpers
{
}

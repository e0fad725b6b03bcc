/*
 * Declares a ZebraPrinter class that defines no members.
 */
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Java.IO;
using Java.Util;
using System.Runtime.CompilerServices;

namespace BraviRia.Helpers
{
	public class ZebraPrinter
	{
	}
}

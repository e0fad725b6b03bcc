// The host's part: starts the app's launcher activity on the stand-in device and hands it the console.
using System;

namespace Phone
{
    public class Program
    {
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--data");
            string datos = i >= 0 && i + 1 < args.Length ? args[i + 1] : "phone-data";
            new Android.Consola(typeof(BraviRia.Resource).Assembly, datos).Run(Console.In, Console.Out);
        }
    }
}

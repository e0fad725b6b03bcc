/*
 * Startup wiring for the shared DorraNex core. InicializarAppCore creates the injection container,
 * binds the Android implementations of the database, zip, device info and printer interfaces, and
 * calls InitDB last, once all four bindings are registered. InicializarApp runs the core's own app
 * initialization as a separate step.
 */
using BraviRia.Database;
using BraviRia.Zip;
using DorraNex;
using DorraNex.Utils;
using OxyPlot;

namespace BraviRia.Helpers
{
    public class AppHelper
    {
        public static void InicializarAppCore()
        {
            DorraNex.App.InitializeNInject();
            DorraNex.App.Container.Bind<DorraNex.Database.ISQLite>().To<SqLiteAndroid>();
            DorraNex.App.Container.Bind<DorraNex.Zip.IZipHelper>().To<ZipHelper>();
            DorraNex.App.Container.Bind<DorraNex.IDeviceInfo>().To<DeviceInfo>();
            DorraNex.App.Container.Bind<DorraNex.Utils.IPrinter>().To<Printer>();
            DorraNex.App.InitDB();
        }

        public static void InicializarApp()
        {
            DorraNex.App.InitializeApp();
        }
    }
}

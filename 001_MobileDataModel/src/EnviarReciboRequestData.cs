/*
 * Pairs a Credentials string with one ReciboColector; both auto-properties default to null.
 */
namespace MobileDataModel {
    public class EnviarReciboRequestData {

        public string Credentials {
            get;
            set;
        }

        public ReciboColector Recibo {
            get;
            set;
        }
    }
}

/*
 * Carries six int auto-properties, each named MaxId followed by a document kind and each 0 until
 * set. The class itself does no comparing or incrementing.
 */
namespace MobileDataModel {
    public class MaxIdsDocumentos {
        public int MaxIdPedido {
            get;
            set;
        }

        public int MaxIdRecibo {
            get;
            set;
        }

        public int MaxIdDevolucion {
            get;
            set;
        }

        public int MaxIdDevolucionVen {
            get;
            set;
        }

        public int MaxIdNC {
            get;
            set;
        }

        public int MaxIdDeposito {
            get;
            set;
        }
    }
}

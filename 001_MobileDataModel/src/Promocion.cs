/*
 * Extends PromocionDTO with six string properties: CatClientes, TiposCliente, Sucursales,
 * Ubicaciones, ProdsBase and ProdsPremio. Each is held as one unparsed string.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class Promocion : PromocionDTO{

        /// <summary>
        /// Unlike most model classes here, these fields start as string.Empty rather than null.
        /// They are protected, so subclasses can read them directly, and no setter checks its
        /// value, so null can still be stored.
        /// </summary>
        protected string _catClientes = string.Empty;
        protected string _tiposCliente = string.Empty;
        protected string _sucursales = string.Empty;
        protected string _ubicaciones = string.Empty;
        protected string _prodsBase = string.Empty;
        protected string _prodsPremio = string.Empty;

        public string CatClientes
        {
            get { return _catClientes; }
            set { _catClientes = value; }
        }

        public string TiposCliente {
            get { return _tiposCliente; }
            set { _tiposCliente = value; }
        }

        public string Sucursales {
            get { return _sucursales; }
            set { _sucursales = value; }
        }

        public string Ubicaciones {
            get { return _ubicaciones; }
            set { _ubicaciones = value; }
        }

        public string ProdsBase
        {
            get { return _prodsBase; }
            set { _prodsBase = value; }
        }

        public string ProdsPremio
        {
            get { return _prodsPremio; }
            set { _prodsPremio = value; }
        }
    }
}

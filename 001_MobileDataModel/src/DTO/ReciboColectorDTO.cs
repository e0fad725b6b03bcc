/*
 * Holds the header values of one receipt in private fields behind get/set properties, with no
 * validation and no computed members. It carries the receipt number and date, client and branch
 * references, the collector reference, and a status kept as an id, code and description. It also
 * holds a set of money totals. Each total is an independent value: nothing here sums
 * TotalFacturas, TotalND or TotalInteres into SubTotal or TotalRecibo, so whoever fills the object
 * must keep the totals consistent with each other.
 */
namespace MobileDataModel.DTO
{
    public class ReciboColectorDTO
    {
        private long id;
        private int numero;
        /// <summary>
        /// Fecha is a long here, while PedidoDTO.Fecha is an int, so copying a value from this
        /// class into PedidoDTO needs an explicit narrowing cast.
        /// </summary>
        private long fecha;
        /// <summary>
        /// String fields in this class have no initializer, so they stay null until set, unlike the
        /// PedidoDTO strings, which start as string.Empty; decimals start at 0 and bools at false.
        /// </summary>
        private string notas;
        private decimal totalRecibo;
        private decimal totalFacturas;
        private decimal totalND;
        private decimal totalInteres;
        private decimal subTotal;
        private decimal totalDesc;
        private decimal totalRetenido;
        private decimal totalOtrasDed;
        private decimal totalNC;
        private decimal totalDescOca;
        private decimal totalDescPromo;
        private decimal totalDescPP;
        private decimal totalImpuestoProporcional;
        private decimal totalImpuestoExonerado;
        /// <summary>
        /// The Exento and AutorizacionDGI pair has the same shape as the one in PedidoDTO, and
        /// setting Exento does not touch the authorization value.
        /// </summary>
        private bool exento;
        private string autorizacionDGI;
        private int referencia;
        private long objClienteID;
        private long objSucursalID;
        private string nombreCliente;
        private long objColectorID;
        /// <summary>
        /// AplicaDescOca, ClaveAutorizaDescOca and PorcDescOcaColector are stored separately, so
        /// setting the flag to false leaves the key and the percentage as they were.
        /// </summary>
        private bool aplicaDescOca;
        private string claveAutorizaDescOca;
        private decimal porcDescOcaColector;
        /// <summary>
        /// The status id, code and description are not tied together, so changing ObjEstadoID
        /// leaves CodEstado and DescEstado unchanged until they are set too.
        /// </summary>
        private long objEstadoID;
        private string codEstado;
        private string descEstado;

        public long Id { get => id; set => id = value; }
        public int Numero { get => numero; set => numero = value; }
        public long Fecha { get => fecha; set => fecha = value; }
        public string Notas { get => notas; set => notas = value; }
        public decimal TotalRecibo { get => totalRecibo; set => totalRecibo = value; }
        public decimal TotalFacturas { get => totalFacturas; set => totalFacturas = value; }
        public decimal TotalND { get => totalND; set => totalND = value; }
        public decimal TotalInteres { get => totalInteres; set => totalInteres = value; }
        public decimal SubTotal { get => subTotal; set => subTotal = value; }
        public decimal TotalDesc { get => totalDesc; set => totalDesc = value; }
        public decimal TotalRetenido { get => totalRetenido; set => totalRetenido = value; }
        public decimal TotalOtrasDed { get => totalOtrasDed; set => totalOtrasDed = value; }
        public decimal TotalNC { get => totalNC; set => totalNC = value; }
        public int Referencia { get => referencia; set => referencia = value; }
        public long ObjClienteID { get => objClienteID; set => objClienteID = value; }
        public long ObjSucursalID { get => objSucursalID; set => objSucursalID = value; }
        public string NombreCliente { get => nombreCliente; set => nombreCliente = value; }
        public long ObjColectorID { get => objColectorID; set => objColectorID = value; }
        public bool AplicaDescOca { get => aplicaDescOca; set => aplicaDescOca = value; }
        public string ClaveAutorizaDescOca { get => claveAutorizaDescOca; set => claveAutorizaDescOca = value; }
        public decimal PorcDescOcaColector { get => porcDescOcaColector; set => porcDescOcaColector = value; }
        public long ObjEstadoID { get => objEstadoID; set => objEstadoID = value; }
        public string CodEstado { get => codEstado; set => codEstado = value; }
        public string DescEstado { get => descEstado; set => descEstado = value; }
        public decimal TotalDescOca { get => totalDescOca; set => totalDescOca = value; }
        public decimal TotalDescPromo { get => totalDescPromo; set => totalDescPromo = value; }
        public decimal TotalDescPP { get => totalDescPP; set => totalDescPP = value; }
        public decimal TotalImpuestoProporcional { get => totalImpuestoProporcional; set => totalImpuestoProporcional = value; }
        public decimal TotalImpuestoExonerado { get => totalImpuestoExonerado; set => totalImpuestoExonerado = value; }
        public bool Exento { get => exento; set => exento = value; }
        public string AutorizacionDGI { get => autorizacionDGI; set => autorizacionDGI = value; }
    }
}

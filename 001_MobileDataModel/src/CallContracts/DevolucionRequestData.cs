/*
 * Return request made of string sections plus credentials; it reuses the CallResult fields but
 * passes false, so IsDataCompressed starts false.
 */
namespace MobileDataModel.CallContracts
{
	public class DevolucionRequestData: CallResult
	{
		public DevolucionRequestData() : base(false) { }

		public string Encabezado { get; set; }

		public string DetalleProductos { get; set; }

		public string DetalleProductoLotes { get; set; }

		public string Credentials { get; set;}
	}
}

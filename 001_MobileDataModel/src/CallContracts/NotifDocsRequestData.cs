/*
 * Request naming a Vendedor and a ListaDocs string with credentials; like DevolucionRequestData it
 * starts with IsDataCompressed false.
 */
namespace MobileDataModel.CallContracts
{
	public class NotifDocsRequestData: CallResult
	{
		public NotifDocsRequestData() : base(false) { }

		public string Vendedor { get; set; }
		public string ListaDocs { get; set; }
		public string Credentials { get; set; }
	}
}

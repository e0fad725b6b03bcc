/*
 * Result wrapper that adds one returned CCCliente to the inherited call status fields.
 */
namespace MobileDataModel.CallContracts
{
	public class CallResulCCCliente: CallResultBase
	{
		public CCCliente Cliente { get; set; }
	}
}

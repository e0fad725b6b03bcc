/*
 * Subclass of TasaCambio; every member comes from that base type.
 */
namespace DorraNex.Database
{
    using MobileDataModel;


    public class TTasaCambio : TasaCambio
    {

    }
}

namespace DorraNex.BL
{
    /// <summary>
    /// Currency codes compared by name: COR is the local currency.
    /// </summary>
    public enum TiposMonedaEnum
    {
        COR
    }

    /// <summary>
    /// Payment method codes compared by name: CK is a cheque, MD a deposit slip.
    /// </summary>
    public enum TiposFormaPagoEnum
    {
        CK,
        MD
    }
}

/*
 * Holds one document line of a receipt: the receipt ids, the document's id, type, number, amount
 * and balance, with both dates stored as long values.
 */
namespace DorraNex.BL
{
    public class DocEnRecibo
    {
        public long ReciboId { get; set; }
        public int NumRecibo { get; set; }
        public int Referencia { get; set; }
        public long DocumentoId { get; set; }
        public string TipoDoc { get; set; }
        public string NumDocumento { get; set; }
        public decimal Monto { get; set; }
        public string TipoFac { get; set; }
        public long Fecha { get; set; }
        public long FechaVence { get; set; }
        public decimal Saldo { get; set; }
    }
}

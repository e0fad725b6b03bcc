/*
 * Lookup record for payment methods: a numeric Id, code and description.
 */
namespace DorraNex.Database
{
    public class FormaPago
    {
        public long Id { get; set; }
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
    }
}

/*
 * Pairs a Credentials string with one Devolucion in a single request object.
 */
namespace MobileDataModel{
    public class EnviarDevolucionRequestData{
        public string Credentials{get;set;}
        public Devolucion Devolucion { get; set; }
    }
}

/*
 * Holds one collection entry: a central number, a reference, the customer name, a date kept as
 * text, and the receipt total. All five properties only store and return their private fields, and
 * nothing parses Fecha.
 */
namespace MobileDataModel {
   public class CCobro {

      private string numeroCentral;
      private string referencia;
      private string nombreCliente;
      private string fecha;
      private decimal totalRecibo;

      public string NumeroCentral {
         get { return numeroCentral; }
         set { numeroCentral = value; }
      }

      public string NombreCliente {
         get { return nombreCliente; }
         set { nombreCliente = value; }
      }

      public string Fecha {
         get { return fecha; }
         set { fecha = value; }
      }

      public decimal TotalRecibo {
         get { return totalRecibo; }
         set { totalRecibo = value; }
      }

      public string Referencia
      {
          get { return referencia; }
          set { referencia = value; }
      }
   }
}

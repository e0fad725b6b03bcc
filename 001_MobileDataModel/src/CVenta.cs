/*
 * Holds one sale entry: central and mobile numbers, the customer name, a date as text, and a
 * decimal Total. NumeroCentral and NumeroMovil are separate strings that this class never links or
 * fills from each other.
 */
namespace MobileDataModel {
   public class CVenta {

      private string numeroCentral;
      private string numeroMovil;
      private string nombreCliente;
      private string fecha;
      private decimal total;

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

      public decimal Total {
         get { return total; }
         set { total = value; }
      }

      public string NumeroMovil
      {
          get { return numeroMovil; }
          set { numeroMovil = value; }
      }
   }
}

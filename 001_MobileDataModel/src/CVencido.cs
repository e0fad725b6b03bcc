/*
 * Holds one row with an order number, product and lot text, a Vence date kept as a string, and two
 * ints, Dpv and Dpd. All properties are plain accessors with no validation, and the ints default
 * to 0.
 */
namespace MobileDataModel {
   public class CVencido {

      private string numeroPedido;
      private string producto;
      private string lote;
      private string vence;
      private int dpv;
      private int dpd;

      public string NumeroPedido {
         get { return numeroPedido; }
         set { numeroPedido = value; }
      }

      public string Producto {
         get { return producto; }
         set { producto = value; }
      }

      public string Lote {
         get { return lote; }
         set { lote = value; }
      }

      public string Vence {
         get { return vence; }
         set { vence = value; }
      }

      public int Dpv {
         get { return dpv; }
         set { dpv = value; }
      }

      public int Dpd {
         get { return dpd; }
         set { dpd = value; }
      }
   }
}

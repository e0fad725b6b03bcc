/*
 * Holds one note as four strings: Concepto, Fecha, ElaboradaPor and TextoNota. Fecha is text, not
 * a date type, and no property validates or trims the value it receives.
 */
namespace MobileDataModel {
   public class CNota {

      private string concepto;
      private string fecha;
      private string elaboradaPor;
      private string textoNota;

      public string Fecha {
         get { return fecha; }
         set { fecha = value; }
      }

      public string ElaboradaPor {
         get { return elaboradaPor; }
         set { elaboradaPor = value; }
      }

      public string TextoNota {
         get { return textoNota; }
         set { textoNota = value; }
      }

      public string Concepto {
         get { return concepto; }
         set { concepto = value; }
      }
   }
}

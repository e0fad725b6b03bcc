namespace MobileDataModel {
    /// <summary>
    /// Server parameter: a name and its value as text.
    /// </summary>
    public class Param {

        private string nombre;
        private string valor;

        public string Nombre {
            get { return nombre; }
            set { nombre = value; }
        }

        public string Valor {
            get { return valor; }
            set { valor = value; }
        }
    }
}

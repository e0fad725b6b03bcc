using System;
using System.Collections.ObjectModel;
using DorraNex.Database;
using DorraNex.Utils;

namespace DorraNex.ViewModel
{
    /// <summary>
    /// Product return editor: the header with its product lines and their lots.
    /// </summary>
    public class DevolucionVM : ViewModelBase
    {
        public SivDevolucion Devolucion { get; set; }
        public ObservableCollection<DevolucionDetalleVM> Detalles { get; set; }

        public DevolucionVM(bool deVencido)
        {
            Devolucion = new SivDevolucion();
            Devolucion.Fecha = DateHelper.ToLong(DateTime.Now);
            Devolucion.DeVencido = deVencido;
            Devolucion.CodEstado = "REGISTRADA";
            Detalles = new ObservableCollection<DevolucionDetalleVM>();
        }
    }
}

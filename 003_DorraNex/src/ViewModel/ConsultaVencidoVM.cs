/*
 * Plain holder pairing a product label with its list of CVencido lots.
 */
using MobileDataModel;
using System.Collections.Generic;

namespace DorraNex.ViewModel
{
    public class ConsultaVencidoVM: ViewModelBase
    {
        public string Producto{ get; set; }
        public List<CVencido> Lotes { get; set; }
    }
}

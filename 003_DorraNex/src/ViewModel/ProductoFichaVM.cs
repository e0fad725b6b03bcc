/*
 * Loads and filters the detail data for one product. CargarDetalles reads its price rows, bonuses
 * and lots from the local database by the product's Id. BuscaLotes then narrows the lot list
 * against the copy kept at load time, so CargarDetalles must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileDataModel.DTO;

namespace DorraNex.ViewModel
{
    public class ProductoFichaVM : ProductoVM
    {
        public List<ProductoPrecioVM> Precios { get; set; }
        public List<ProductoBonificacionDTO> Bonificaciones { get; set; }
        List<LoteDTO> LotesOriginal { get; set; }
        public List<LoteDTO> Lotes { get; set; }

     
        public void CargarDetalles()
        {
            // Each price row gets its type description from Globals.TiposPrecio, looked up by
            // TipoPrecioID.
            var prods = App.Db.Table<ProductoPrecioDTO>().Where(x => x.ProductoId == Producto.Id).ToList();
            this.Precios = (from x in prods
                            select new ProductoPrecioVM()
                            {
                                ProductoPrecio = x,
                                TipoPrecio = Globals.TiposPrecio[x.TipoPrecioID].Descripcion
                            }).ToList();
            var bons = App.Db.Table<ProductoBonificacionDTO>().Where(x => x.objProductoID == Producto.Id);
            this.Bonificaciones = bons.ToList<ProductoBonificacionDTO>();

            var lots = App.Db.Table<LoteDTO>().Where(x => x.ProductoId == this.Producto.Id);
            this.LotesOriginal = lots.ToList<LoteDTO>();
            // Lotes starts as a separate list, so BuscaLotes can replace it while LotesOriginal
            // keeps every loaded lot.
            this.Lotes = new List<LoteDTO>(LotesOriginal);
        }

        public void BuscaLotes(string criterio)
        {
            this.Lotes = (from x in LotesOriginal
                          where x.NumeroLote.Contains(criterio)
                          select x
                        ).ToList<LoteDTO>();
        }
    }
}

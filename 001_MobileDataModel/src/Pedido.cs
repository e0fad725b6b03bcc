/*
 * Extends PedidoDTO with its DetallePedido lines and the PedidoPromocion entries applied to it.
 */
using MobileDataModel.DTO;
using System.Xml.Serialization;

namespace MobileDataModel{
    public class Pedido : PedidoDTO{
        protected DetallePedido[] detalles;
        private PedidoPromocion[] m_PromocionesAplicadas;

        public DetallePedido[] Detalles
        {
            get { return detalles; }
            set { detalles = value; }
        }

        /// <summary>
        /// For XmlSerializer, XmlElement writes each promotion as its own element with no wrapper,
        /// and IsNullable lets nulls be marked with xsi:nil.
        /// </summary>
        [XmlElement(IsNullable = true)]
        public PedidoPromocion[] PromocionesAplicadas
        {
            get { return m_PromocionesAplicadas; }
            set { m_PromocionesAplicadas = value; }
        }
    }
}

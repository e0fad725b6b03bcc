/*
 * Extends PedidoPromocionDTO with a Detalles array of PedidoPromocionDetalle, which XmlSerializer
 * writes as unwrapped, nillable elements.
 */
using MobileDataModel.DTO;
using System.Xml.Serialization;

namespace MobileDataModel{
    public class PedidoPromocion : PedidoPromocionDTO{
        private PedidoPromocionDetalle[] m_Detalles;

        [XmlElement(IsNullable = true)]
        public PedidoPromocionDetalle[] Detalles
        {
            get { return m_Detalles; }
            set { m_Detalles = value; }
        }
    }
}

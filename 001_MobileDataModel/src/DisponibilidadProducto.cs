/*
 * Reuses ExistenciaDTO unchanged under the name DisponibilidadProducto and adds no members.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class DisponibilidadProducto : ExistenciaDTO{

    }
}

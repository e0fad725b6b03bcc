/*
 * Exposes ClienteDescuentoProveedorDTO under the model's own name and adds no members.
 */
using MobileDataModel.DTO;

namespace MobileDataModel{
    public class DescuentoProveedor : ClienteDescuentoProveedorDTO{

    }
}

/*
 * Declares two callback signatures that receive a text description of an executing step or
 * sub-step.
 */
using MobileDataModel.CallContracts;
using MobileDataModel.DTO;
using DorraNex.Database;
using DorraNex.Utils;
using DorraNex.ViewModel;
namespace DorraNex.BL
{
    public delegate void EjecutandoPasoHandler(string descripcionPaso);
    public delegate void InicioEjecucionSubPaso(string descripcion);
}

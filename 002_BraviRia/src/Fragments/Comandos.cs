/*
 * Declares callback contracts for per-item commands in lists of orders, receipts, payment forms,
 * invoices, debit and credit notes, clients, deposits, products and detail lines. Each action
 * takes an int position. Where an action has a matching Puede predicate, the predicate takes the
 * same position and returns whether that action is allowed, so an implementer can enable or hide
 * each command per item. Some detail contracts add EsEditable, which takes no position and answers
 * for the whole list.
 */
namespace BraviRia.Fragments
{
    //ListaDespachos
    public interface IComandosPedidoListener
    {
        void EditarPedido(int pos);

        void EliminarPedido(int pos);

        void EnviarPedido(int pos);

        void VerFichaCliente(int pos);

        void VerCxC(int pos);

        void Imprimir(int pos);

        void AnularPedido(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);

        bool PuedeEnviarse(int pos);

        bool PuedeAnularse(int pos);

        bool PuedeImprimirse(int pos);
    }


    //ListaCxC
    public interface IComandosReciboListener
    {
        void Eliminar(int pos);

        void Enviar(int pos);

        void VerFichaCliente(int pos);

        void Anular(int pos);

        bool PuedeBorrarse(int pos);

        bool PuedeEnviarse(int pos);

        bool PuedeAnularse(int pos);
    }

    //ListaFormasPago
    public interface IComandosReciboFormaPago
    {
        void Editar(int pos);

        void Eliminar(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);
    }


    //ListaFacturas en recibo
    public interface IComandosReciboFacturaListener
    {
        void Editar(int pos);

        void Eliminar(int pos);

        void EditarDescuentoPP(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);

        bool PuedeEditarDescPP(int pos);
    }


    //ListaND
    public interface IComandosReciboND
    {
        void Editar(int pos);

        void Eliminar(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);
    }


    /// <summary>
    /// Credit-note lines offer only removal, guarded by PuedeBorrarse.
    /// </summary>
    public interface IComandosReciboNC
    {
        void Eliminar(int pos);

        bool PuedeBorrarse(int pos);
    }


    //ListaClientes
    public interface IComandosClientes
    {
        void VerFichaCliente(int pos);

        void VerCxC(int pos);

        void VerVencidos(int pos);
    }


    public interface IComandosDepositoListener
    {
        void Editar(int pos);

        void Eliminar(int pos);

        void Enviar(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);

        bool PuedeEnviarse(int pos);
    }


    /// <summary>
    /// General command set: every action except VerFicha and VerCxC has its own Puede predicate.
    /// </summary>
    public interface IComandosPrincipal
    {
        void Editar(int pos);

        void Eliminar(int pos);

        void Anular(int pos);

        void Enviar(int pos);

        void VerFicha(int pos);

        void VerCxC(int pos);

        void Imprimir(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);

        bool PuedeAnularse(int pos);

        bool PuedeEnviarse(int pos);

        bool PuedeImprimirse(int pos);
    }


    /// <summary>
    /// A single viewing command with no predicate.
    /// </summary>
    public interface IComandosProducto
    {
        void VerFicha(int pos);
    }



    /*      DETALLES       ===================================================================================== */

    //ListaDespachosDetalle
    public interface IComandosDetallePedidoListener
    {
        void EditarDetalle(int position);

        void EliminarDetalle(int position);

        void VerFichaDetalle(int position);

        void CopiarNombreProductoDetalle(int position);

        /// <summary>
        /// Takes no position: one answer covers every line of the detail list.
        /// </summary>
        bool EsEditable();
    }

    //ListaPagosDetalle
    public interface IComandosDetalle
    {
        void Editar(int pos);

        void Eliminar(int pos);

        void VerFicha(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);
    }

    public interface IComandosDevolucionDetalle
    {
        void Editar(int pos);

        void Eliminar(int pos);

        void VerFicha(int pos);

        bool PuedeEditarse(int pos);

        bool PuedeBorrarse(int pos);

        void AgregarLote(int pos);

        /// <summary>
        /// Takes the line position plus posLote within that line.
        /// </summary>
        void EditarLote(int pos, int posLote);

        void EliminarLote(int pos, int posLote);
    }

    //ListaPromocionesPedido
    public interface IComandosPedidoPromocionListener
    {
        void DesaplicarPromocion(int position);

        bool EsEditable();
    }
}

/*
 * Three static async methods fetch a branch's invoices, debit notes and credit notes from App.Srv
 * for an optional date range, then wrap each returned DTO in its view model. Each date bound is
 * sent as an int from ToInt, or as 0 when it is null. A result with Ok false becomes an Exception
 * carrying the service message, so callers get either the full list or an exception.
 */
using MobileDataModel;
using MobileDataModel.DTO;
using Ninject;
using DorraNex.BL;
using DorraNex.Service;
using DorraNex.Utils;
using DorraNex.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorraNex.BL
{
    public class ConsultasBL
    {
        public static async Task<List<FacturaVM>> TraerFacturas(long idSucursal, DateTime? fechaInic, DateTime? fechaFin, bool mostrarTodasSucursales, bool soloConSaldo, string codEstado)
        {
            // A null start or end date is sent as 0 rather than omitted, so the service receives
            // both bounds on every call.
            var ini = 0;
            if (fechaInic != null)
                ini = ((DateTime)fechaInic).ToInt();
            var fin = 0;
            if (fechaFin != null)
                fin = ((DateTime)fechaFin).ToInt();

            var result = await App.Srv.TraerFacturasCliente(idSucursal, ini, fin, mostrarTodasSucursales, soloConSaldo, codEstado);
            if (!result.Ok)
            {
                // Only result.Message is kept; the caller must catch this, as no partial list is
                // returned on failure.
                throw new Exception(result.Message);
            }

            var lista = new List<FacturaVM>();
            foreach (var item in result.Lista)
            {
                // Every item is stamped with the requested idSucursal, even when
                // mostrarTodasSucursales asks for other branches too.
                item.SucursalId = idSucursal;
                lista.Add(new FacturaVM { Factura = item });
            }

            return lista;
        }

        public static async Task<List<NotaDebitoVM>> TraerNDs(long idSucursal, DateTime? fechaInic, DateTime? fechaFin, bool mostrarTodasSucursales, string codEstado)
        {
            var ini = 0;
            if (fechaInic != null)
                ini = ((DateTime)fechaInic).ToInt();
            var fin = 0;
            if (fechaFin != null)
                fin = ((DateTime)fechaFin).ToInt();

            // The same steps as TraerFacturas, but with no soloConSaldo filter.
            var result = await App.Srv.TraerNotasDebitoCliente(idSucursal, ini, fin, mostrarTodasSucursales, codEstado);
            if (!result.Ok)
            {
                throw new Exception(result.Message);
            }

            var lista = new List<NotaDebitoVM>();
            foreach (var item in result.Lista)
            {
                item.SucursalId = idSucursal;
                lista.Add(new NotaDebitoVM { ND = item });
            }

            return lista;
        }

        public static async Task<List<NotaCreditoVM>> TraerNCs(long idSucursal, DateTime? fechaInic, DateTime? fechaFin, bool mostrarTodasSucursales, string codEstado)
        {
            var ini = 0;
            if (fechaInic != null)
                ini = ((DateTime)fechaInic).ToInt();
            var fin = 0;
            if (fechaFin != null)
                fin = ((DateTime)fechaFin).ToInt();

            // The same steps as TraerNDs, with results wrapped as NotaCreditoVM.
            var result = await App.Srv.TraerNotasCreditoCliente(idSucursal, ini, fin, mostrarTodasSucursales, codEstado);
            if (!result.Ok)
            {
                throw new Exception(result.Message);
            }

            var lista = new List<NotaCreditoVM>();
            foreach (var item in result.Lista)
            {
                item.SucursalId = idSucursal;
                lista.Add(new NotaCreditoVM { NC = item });
            }

            return lista;
        }

    }
}

/*
 * Lists documents returned by CobroBL.TraerDocsEnOtrosRocs for the client and receipt in
 * Globals.ReciboActual. Inicializar loads nothing. OnCreateView queries with the client's
 * IdCliente and IdSucursal and the receipt's IdLocal, then binds the result through
 * DocEnOtroRocAdapter, so Globals.ReciboActual must be set before the view is created.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using Android.OS;
using Android.Widget;
using BraviRia.Adapters;
using DorraNex;
using DorraNex.BL;
using System.Threading.Tasks;

namespace BraviRia.Fragments
{
	public class ConsultaDocsEnRocs : AndroidX.Fragment.App.Fragment, ISelridorFragment
	{
		DocEnOtroRocAdapter adapter;
		List<DocEnRecibo> _lista;

		public bool RequiereAutenticacion => false;

		public bool RequiereConfig => true;

		public bool RequiereSyncro => true;

		public int TitleId => Resource.String.DocsOtroRecibo;

		/// <summary>
		/// Only awaits a short background task and reports success.
		/// </summary>
		public async Task<bool> Inicializar()
		{
			await Task.Run(() => { System.Threading.Thread.Sleep(1); });
			return true;
		}

		public bool OnBackPressed()
		{
			return true;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);
			var view = inflater.Inflate(Resource.Layout.docs_otros_rocs, null);

			// Controles
			adapter =
				new DocEnOtroRocAdapter(
					inflater,
					CobroBL.TraerDocsEnOtrosRocs(
						Globals.ReciboActual.Cliente.Cliente.IdCliente,
						Globals.ReciboActual.Cliente.Cliente.IdSucursal,
						Globals.ReciboActual.Recibo.IdLocal)
						);
			var lv = view.FindViewById<ListView>(Resource.Id.lvNDsOtrosRecibos);
			lv.Adapter = adapter;

			return view;
		}
	}
}

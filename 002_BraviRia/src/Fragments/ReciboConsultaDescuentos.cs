using System;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;

using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using DorraNex;
using DorraNex.BL;
using DorraNex.Database;
using DorraNex.ViewModel;
using BraviRia.Adapters;

using MobileDataModel.DTO;

namespace BraviRia.Fragments
{
    /// <summary>
    /// Read-only breakdown of the discounts for Globals.ReciboActual.
    /// </summary>
    public class ReciboConsultaDescuentos : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        private Android.Views.View view;
        private CalcDescOcaOutput outDescOca;
        private CalcDescPPOutput outDescPP;

        public bool RequiereAutenticacion {
            get {
                return false;
            }
        }

        public bool RequiereConfig {
            get {
                return true;
            }
        }

        public bool RequiereSyncro {
            get {
                return true;
            }
        }

        public int TitleId {
            get {
                return Resource.String.consultaDescuento;
            }
        }
        /// <summary>
        /// Both calculations run off the UI thread. OnCreateView reads both outputs, so this must
        /// complete first.
        /// </summary>
        public async Task<bool> Inicializar() {
            await Task.Run(() => {
                this.outDescOca = CobroBL.CalcularDescuentoOcasional(Globals.ReciboActual);
                this.outDescPP = CobroBL.CalcularDescPP(Globals.ReciboActual);
            });
            return true;
        }

        public bool OnBackPressed() {
            return true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);
            view = inflater.Inflate(Resource.Layout.dialog_consulta_descuentos, null);

            var txtMtoTotalFacturas = view.FindViewById<TextView>(Resource.Id.txtMtoTotalFacturas);
            var txtMtoFacturasVigentes = view.FindViewById<TextView>(Resource.Id.txtMtoFacturasVigentes);
            var txtMtoFacturasVencidas = view.FindViewById<TextView>(Resource.Id.txtMtoFacturasVencidas);
            var txtMtoTotalNC = view.FindViewById<TextView>(Resource.Id.txtMtoTotalNC);

            var txtMtoNcProporcionalVigente = view.FindViewById<TextView>(Resource.Id.txtMtoNcProporcionalVigente);
            var txtMtoNcProporcionalVencidas = view.FindViewById<TextView>(Resource.Id.txtMtoNcProporcionalVencidas);

            var txtMtoCreditoVigente = view.FindViewById<TextView>(Resource.Id.txtMtoCreditoVigente);
            var txtMtoCreditoVencido = view.FindViewById<TextView>(Resource.Id.txtMtoCreditoVencido);

            var txtDescTotal = view.FindViewById<TextView>(Resource.Id.txtDescTotal);
            var txtDescTotalPromociones = view.FindViewById<TextView>(Resource.Id.txtDescTotalPromociones);
            var txtDescTotalPP = view.FindViewById<TextView>(Resource.Id.txtDescTotalPP);
            var txtDescTotalOca = view.FindViewById<TextView>(Resource.Id.txtDescTotalOca);

            // The list shows the prompt-payment detail from outDescPP, not the occasional-discount
            // output.
            var listViewFacturas = view.FindViewById<ListView>(Resource.Id.listViewFacturas);

            // InvariantCulture keeps the same format on any device locale. For example, 1234.5
            // shows as "1,234.50".
            txtMtoTotalFacturas.Text = this.outDescOca.MtoTotalFacturas.ToString("N2", CultureInfo.InvariantCulture);
            // Share of the total. It is 0 when the total is 0, because decimal division by zero
            // throws. For example, 750 / 1000 * 100 = 75.00.
            decimal dPorcent = this.outDescOca.MtoTotalFacturas == 0 ? 0 : this.outDescOca.MtoFacturasVigentes / this.outDescOca.MtoTotalFacturas * 100;
            txtMtoFacturasVigentes.Text = String.Format("{0} ({1}%)", this.outDescOca.MtoFacturasVigentes.ToString("N2", CultureInfo.InvariantCulture), dPorcent.ToString("N2", CultureInfo.InvariantCulture));
            dPorcent = this.outDescOca.MtoTotalFacturas == 0 ? 0 : this.outDescOca.MtoFacturasVencidas / this.outDescOca.MtoTotalFacturas * 100;
            txtMtoFacturasVencidas.Text = String.Format("{0} ({1}%)", this.outDescOca.MtoFacturasVencidas.ToString("N2", CultureInfo.InvariantCulture), dPorcent.ToString("N2", CultureInfo.InvariantCulture));

            txtMtoTotalNC.Text = this.outDescOca.MtoTotalNC.ToString("N2", CultureInfo.InvariantCulture);
            txtMtoNcProporcionalVigente.Text = this.outDescOca.MtoNcProporcionalVigente.ToString("N2", CultureInfo.InvariantCulture);
            txtMtoNcProporcionalVencidas.Text = this.outDescOca.MtoNcProporcionalVencidas.ToString("N2", CultureInfo.InvariantCulture);

            // Credit is invoices minus their proportional credit notes. For example, 750 - 50 =
            // 700.00.
            var dCredsVig = (this.outDescOca.MtoFacturasVigentes - this.outDescOca.MtoNcProporcionalVigente);
            txtMtoCreditoVigente.Text = dCredsVig.ToString("N2", CultureInfo.InvariantCulture);
            var dCredsVenc = (this.outDescOca.MtoFacturasVencidas - this.outDescOca.MtoNcProporcionalVencidas);
            txtMtoCreditoVencido.Text = dCredsVenc.ToString("N2", CultureInfo.InvariantCulture);

            ReciboVM reciboActual = Globals.ReciboActual;
            // The total comes from the receipt, while the three breakdowns are summed per invoice.
            // The screen does not reconcile them.
            txtDescTotal.Text = reciboActual.Recibo.TotalDesc.ToString("N2", CultureInfo.InvariantCulture);
            var totalPromo = reciboActual.Facturas.Sum(x => x.Factura.MontoDescPromocion);
            var totalDescPP = reciboActual.Facturas.Sum(x => x.Factura.MontoDescEspecifico);
            var totalDescOca = reciboActual.Facturas.Sum(x => x.Factura.MontoDescOcasional);
            txtDescTotalOca.Text = totalDescOca.ToString("N2", CultureInfo.InvariantCulture);
            txtDescTotalPP.Text = totalDescPP.ToString("N2", CultureInfo.InvariantCulture);
            txtDescTotalPromociones.Text = totalPromo.ToString("N2", CultureInfo.InvariantCulture);

            //Inicializar el detalle de facturas con descuento de Pago Puntual
            this._adapter = new ReciboConsultaDescuentoDetalleAdapter(inflater, this.outDescPP.DetalleFacturas);
            listViewFacturas.Adapter = this._adapter;

            return view;
        }
        private ReciboConsultaDescuentoDetalleAdapter _adapter;
    }
}

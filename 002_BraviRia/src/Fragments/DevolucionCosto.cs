/*
 * Edits the seller-side amounts of the current return in Globals.DevolucionActual and shows them
 * next to the return's own amounts. When the return is applied immediately and its state is not
 * "ENVIADA", the promotion, administrative charge and Vineta amounts are highlighted and open a
 * numeric input dialog on tap. Each accepted value updates a working copy, recomputes the seller
 * total and seller charge, and redraws every field. The save menu copies the working values to the
 * return header, saves it and goes back; the header is not touched before that.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Android.Graphics;
using Android.Text;
using DorraNex.ViewModel;
using DorraNex;
using DorraNex.Database;
using DorraNex.BL;
using BraviRia.Adapters;
using BraviRia.Activities;

namespace BraviRia.Fragments
{
    public class DevolucionCosto : AndroidX.Fragment.App.Fragment, ISelridorFragment
    {
        /// <summary>
        /// Root view, kept so the TextViews can be found in OnCreateView.
        /// </summary>
        private Android.Views.View view;
        private DevolucionVM vm;

        /// <summary>
        /// Amounts of the return itself, shown read-only from vm.Devolucion.
        /// </summary>
        private TextView tvSubTotalCS;
        private TextView tvBonificacionCS;
        private TextView tvImpuestoCS;
        private TextView tvPromocionCS;
        private TextView tvCargoAdmCS;
        private TextView tvTotalCS;

        /// <summary>
        /// Seller-side amounts; promotion, administrative charge and Vineta can be edited, total
        /// and charge are computed.
        /// </summary>
        private TextView tvSubTotalVE;
        private TextView tvBonificacionVE;
        private TextView tvImpuestoVE;
        private TextView tvPromocionVE;
        private TextView tvCargoAdmVE;
        private TextView tvVinetaVE;
        private TextView tvTotalVE;
        private TextView tvCargoVE;

        /// <summary>
        /// Working copies of the seller amounts, loaded in OnCreateView and written to the return
        /// only in AplicarCambios.
        /// </summary>
        private decimal _mtoPromoVen;
        private decimal _mtoCargoAdmVen;
        private decimal _mtoVineta;
        private decimal _mtoTotalVen;
        private decimal _mtoCargoVen;

        /// <summary>
        /// Set by any accepted input dialog; Salvar does nothing while it is false.
        /// </summary>
        private bool _huboCambio;

        public bool RequiereAutenticacion => false;

        public bool RequiereConfig => true;

        public bool RequiereSyncro => true;

        public int TitleId => Resource.String.menu_editar_costo_Devolucion;

        /// <summary>
        /// vm has to be set here before OnCreateView, which reads vm.Devolucion at once.
        /// </summary>
        public async Task<bool> Inicializar()
        {
            await Task.Run(() =>
            {
                Thread.Sleep(1);
            });

            vm = Globals.DevolucionActual;

            return true;
        }

        public bool OnBackPressed()
        {
            return true;
        }

        private IMenu _menu;
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.devolucion_costo_menu, menu);
            _menu = menu;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.MenuItemGuardar)
            {
                Salvar();
                return true;
            }

            return false;
        }

        /// <summary>
        /// With no edited amount nothing is written and the screen stays open.
        /// </summary>
        private void Salvar()
        {
            if (!_huboCambio)
                return;

            AplicarCambios();
        }

        /// <summary>
        /// Copies all five working values, including the recomputed total and charge, so the saved
        /// header matches what is on screen.
        /// </summary>
        private void AplicarCambios()
        {
            var dev = vm.Devolucion;
            dev.MontoPromocionVen = _mtoPromoVen;
            dev.MontoCargoAdmVen = _mtoCargoAdmVen;
            dev.MontoVinieta = _mtoVineta;
            dev.TotalVen = _mtoTotalVen;
            dev.MontoCargoVendedor = _mtoCargoVen;

            // Guarda en base de datos y regresa a la pantalla anterior
            vm.SalvarEncabezado();
            MainActivity.Main.GoBack();
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.HasOptionsMenu = true;
            base.OnCreateView(inflater, container, savedInstanceState);

            view = inflater.Inflate(Resource.Layout.devolucion_editar_costo, null);

            var dev = vm.Devolucion;

            _mtoPromoVen = dev.MontoPromocionVen;
            _mtoCargoAdmVen = dev.MontoCargoAdmVen;
            _mtoVineta = dev.MontoVinieta;
            _mtoTotalVen = dev.TotalVen;
            _mtoCargoVen = dev.MontoCargoVendedor;

            tvSubTotalCS = view.FindViewById<TextView>(Resource.Id.devolucion_ec_cs_txt_subtotal);
            tvBonificacionCS = view.FindViewById<TextView>(Resource.Id.devolucion_ec_cs_txt_bonifacion);
            tvImpuestoCS = view.FindViewById<TextView>(Resource.Id.devolucion_ec_cs_txt_impuesto);
            tvPromocionCS = view.FindViewById<TextView>(Resource.Id.devolucion_ec_cs_txt_promocion);
            tvCargoAdmCS = view.FindViewById<TextView>(Resource.Id.devolucion_ec_cs_txt_cargoadm);
            tvTotalCS = view.FindViewById<TextView>(Resource.Id.devolucion_ec_cs_txt_total);

            tvSubTotalVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_subtotal);
            tvBonificacionVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_bonifacion);
            tvImpuestoVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_impuesto);
            tvPromocionVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_promocion);
            tvCargoAdmVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_cargoadm);
            tvVinetaVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_vineta);
            tvTotalVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_ve_txt_total);
            tvCargoVE = view.FindViewById<TextView>(Resource.Id.devolucion_ec_txt_cargovendedor);

            RecalcularTotales();

            MostrarCampos();

            // Return not applied immediately, or already sent: the amounts keep the plain subtotal
            // colors and get no click handlers, so they cannot be edited.
            if (!dev.AplicacionInmediata || dev.CodEstado == "ENVIADA")
            {
                tvPromocionVE.SetTextColor(tvSubTotalVE.TextColors);
                tvCargoAdmVE.SetTextColor(tvSubTotalVE.TextColors);
                tvVinetaVE.SetTextColor(tvSubTotalVE.TextColors);
            }
            else
            {
                // Resalta los montos que se pueden editar
                tvPromocionVE.SetBackgroundColor(Resources.GetColor(Resource.Color.selridor_naranja));
                tvPromocionVE.SetTextColor(Color.ParseColor("#ffffff"));

                tvCargoAdmVE.SetBackgroundColor(Resources.GetColor(Resource.Color.selridor_naranja));
                tvCargoAdmVE.SetTextColor(Color.ParseColor("#ffffff"));

                tvVinetaVE.SetBackgroundColor(Resources.GetColor(Resource.Color.selridor_naranja));
                tvVinetaVE.SetTextColor(Color.ParseColor("#ffffff"));

                // The handlers are attached only in this branch; this is what makes the three
                // amounts editable.
                tvPromocionVE.Click += TvPromocionVE_Click;
                tvCargoAdmVE.Click += TvCargoAdmVE_Click;
                tvVinetaVE.Click += TvVinetaVE_Click;
            }

            return view;
        }

        private void TvVinetaVE_Click(object sender, EventArgs e)
        {
            var ft = Activity.SupportFragmentManager.BeginTransaction();

            // The dialog accepts decimal numbers only and starts with the current working value.
            InputBoxDialog dialogo = new InputBoxDialog("Monto Viñeta", "Monto", _mtoVineta.ToString(), InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
            dialogo.OnAceptar += DialogVineta_OnAceptar;
            // Parse failures are rethrown as FormatException("Formato inválido."), and negative
            // amounts are rejected; zero is allowed.
            dialogo.Validador = (string valor) =>
            {
                decimal mto = 0.0M;
                try
                {
                    mto = Decimal.Parse(valor);
                }
                catch (Exception)
                {
                    throw new FormatException("Formato inválido.");
                }

                if (mto < 0.0M)
                    throw new FormatException("El monto debe ser mayor o igual a cero");

                return true;
            };

            dialogo.Show(ft, "dev_costo_vineta");
        }
        
        /// <summary>
        /// The tag "dev_costo_vineta" must match the one given to Show in TvVinetaVE_Click.
        /// </summary>
        private void DialogVineta_OnAceptar(string valor)
        {
            // remueve el diálogo del lugar donde lo coloco Android
            AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("dev_costo_vineta");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            _huboCambio = true;
            // Parses with the current culture, the same way the validator did.
            _mtoVineta = decimal.Parse(valor);
            // Recalculate before showing, because MostrarCampos only prints the working fields.
            RecalcularTotales();
            MostrarCampos();
        }

        /// <summary>
        /// Same flow as the Vineta amount, for the seller administrative charge, under the tag
        /// "dev_costo_cargo".
        /// </summary>
        private void TvCargoAdmVE_Click(object sender, EventArgs e)
        {
            var ft = Activity.SupportFragmentManager.BeginTransaction();

            InputBoxDialog dialogo = new InputBoxDialog("Cargo Administrativo", "Monto", _mtoCargoAdmVen.ToString(), InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
            dialogo.OnAceptar += DialogCargoAdm_OnAceptar;
            dialogo.Validador = (string valor) =>
            {
                decimal mto = 0.0M;
                try
                {
                    mto = Decimal.Parse(valor);
                }
                catch (Exception)
                {
                    throw new FormatException("Formato inválido.");
                }

                if (mto < 0.0M)
                    throw new FormatException("El monto debe ser mayor o igual a cero");

                return true;
            };

            dialogo.Show(ft, "dev_costo_cargo");
        }

        private void DialogCargoAdm_OnAceptar(string valor)
        {
            // remueve el diálogo del lugar donde lo coloco Android
            AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("dev_costo_cargo");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            _huboCambio = true;
            _mtoCargoAdmVen = decimal.Parse(valor);
            RecalcularTotales();
            MostrarCampos();
        }

        /// <summary>
        /// Same flow for the seller promotion amount, under the tag "dev_costo_promo"; the value is
        /// a money amount and has the same non-negative rule.
        /// </summary>
        private void TvPromocionVE_Click(object sender, EventArgs e)
        {
            var ft = Activity.SupportFragmentManager.BeginTransaction();

            InputBoxDialog dialogo = new InputBoxDialog("Monto Promoción", "Monto", _mtoPromoVen.ToString(), InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);
            dialogo.OnAceptar += DialogPromocion_OnAceptar;
            dialogo.Validador = (string valor) =>
            {
                decimal pct = 0.0M;
                try
                {
                    pct = Decimal.Parse(valor);
                }
                catch (Exception)
                {
                    throw new FormatException("Formato inválido.");
                }

                if (pct < 0.0M)
                    throw new FormatException("El monto debe ser mayor o igual a cero");

                return true;
            };

            dialogo.Show(ft, "dev_costo_promo");
        }

        private void DialogPromocion_OnAceptar(string valor)
        {
            // remueve el diálogo del lugar donde lo coloco Android
            AndroidX.Fragment.App.Fragment prev = Activity.SupportFragmentManager.FindFragmentByTag("dev_costo_promo");
            if (prev != null)
            {
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                ft.Remove(prev);
                ft.Commit();
            }

            _huboCambio = true;
            _mtoPromoVen = decimal.Parse(valor);
            RecalcularTotales();
            MostrarCampos();
        }



        /// <summary>
        /// Seller total = Subtotal - seller bonus + seller tax - promotion - administrative charge
        /// - Vineta, using the working values for the last three. Example: 100 - 10 + 15 - 5 - 0 -
        /// 0 = 100.
        /// </summary>
        private decimal GetNuevoTotal()
        {
            var dev = vm.Devolucion;

            decimal total = dev.Subtotal - dev.MontoBonifVen + dev.ImpuestoVen -
                            _mtoPromoVen - _mtoCargoAdmVen - _mtoVineta;

            return total;
        }

        // Recalcula el total y el cargo del vendedor dependiendo de las bonificaciones
        private void RecalcularTotales()
        {
            var dev = vm.Devolucion;

            decimal total = GetNuevoTotal();

            decimal cargo = 0.0M;
            // Example: a seller total of 100 against a Total of 90 gives a charge of 10; a seller
            // total of 90 or less gives 0.
            if (total > dev.Total)
            {
                cargo = total - dev.Total;
            }

            // Only the exact string "false" in the CargarBonificacionesAlVendedor parameter
            // applies this; with MontoBonif 12 and MontoBonifVen 10 a charge of 10 drops to 8.
            if (cargo > 0.0M && Globals.Params["CargarBonificacionesAlVendedor"].Valor == "false")
            {
                  cargo -= dev.MontoBonif - dev.MontoBonifVen;
            }

            // The bonus subtraction can go below zero, so the charge is clamped; for example a
            // charge of 1 minus a bonus difference of 3 becomes 0.
            if (cargo < 0.0M)
                cargo = 0.0M;

            _mtoTotalVen = total;
            _mtoCargoVen = cargo;
        }

        /// <summary>
        /// Redraws both columns with the invariant culture, so 1234.5 always shows as "1,234.50"
        /// whatever the device language is.
        /// </summary>
        private void MostrarCampos()
        {
            var dev = vm.Devolucion;

            tvSubTotalCS.Text = dev.Subtotal.ToString("N2", CultureInfo.InvariantCulture);
            tvBonificacionCS.Text = dev.MontoBonif.ToString("N2", CultureInfo.InvariantCulture);
            tvImpuestoCS.Text = dev.Impuesto.ToString("N2", CultureInfo.InvariantCulture);
            tvPromocionCS.Text = dev.MontoPromocion.ToString("N2", CultureInfo.InvariantCulture);
            tvCargoAdmCS.Text = dev.MontoCargoAdm.ToString("N2", CultureInfo.InvariantCulture);
            tvTotalCS.Text = dev.Total.ToString("N2", CultureInfo.InvariantCulture);

            tvSubTotalVE.Text = dev.Subtotal.ToString("N2", CultureInfo.InvariantCulture);
            tvBonificacionVE.Text = dev.MontoBonifVen.ToString("N2", CultureInfo.InvariantCulture);
            tvImpuestoVE.Text = dev.ImpuestoVen.ToString("N2", CultureInfo.InvariantCulture);
            // The editable and computed seller fields come from the working copies, not from the
            // return header, since those are saved only in AplicarCambios.
            tvPromocionVE.Text = _mtoPromoVen.ToString("N2", CultureInfo.InvariantCulture);
            tvCargoAdmVE.Text = _mtoCargoAdmVen.ToString("N2", CultureInfo.InvariantCulture);
            tvVinetaVE.Text = _mtoVineta.ToString("N2", CultureInfo.InvariantCulture);
            tvTotalVE.Text = _mtoTotalVen.ToString("N2", CultureInfo.InvariantCulture);
            tvCargoVE.Text = _mtoCargoVen.ToString("N2", CultureInfo.InvariantCulture);
        }
    }
}

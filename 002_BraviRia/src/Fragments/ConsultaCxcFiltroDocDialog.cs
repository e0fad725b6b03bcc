/*
 * A dialog that collects a start date, an end date and a pending-balance switch, then hands all
 * three to the callback given at construction. The constructor fills in a start date when none is
 * passed. OnCreateView shows the starting values, and each date row opens a DatePickerFragment
 * that updates the stored date and its label at once. The switch is read only when the accept icon
 * is tapped; the callback then runs and the dialog is dismissed.
 */
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using System;
using Android.Views;
using Android.Widget;
using DorraNex;
using DorraNex.BL;
using DorraNex.ViewModel;

namespace BraviRia.Fragments
{
    public class ConsultaCxcFiltroDocDialog : AndroidX.Fragment.App.DialogFragment
    {
		Switch switchConSaldoPendiente;
		TextView tvFechaDesde;
		TextView tvFechaHasta;
		ImageView imgAceptar;
		LinearLayout layFechaDesde;
		LinearLayout layFechaHasta;

		DateTime? _fechaIni;
		DateTime? _fechaFin;
		bool _conSaldoPendiente;

		Dialog dialog;
		Action<DateTime?, DateTime?, bool> _okAction;

		/// <summary>
		/// Leaves no callback, so accepting only closes the dialog; the start date still gets its
		/// default.
		/// </summary>
		public ConsultaCxcFiltroDocDialog() : this(null, null, false, null)
		{
		}

		/// <summary>
		/// A null fechaIni becomes midnight today minus one calendar month. fechaFin is kept as
		/// given and may stay null, in which case no end date is shown.
		/// </summary>
		public ConsultaCxcFiltroDocDialog(DateTime? fechaIni, DateTime? fechaFin, bool conSaldoPendiente, Action<DateTime?, DateTime?, bool> okAction)
		{
			_fechaFin = fechaFin;
			if (fechaIni != null)
			{
				_fechaIni = fechaIni;
			}
			else
			{
				_fechaIni = DateTime.Now.Date.AddMonths(-1);
			}
			_conSaldoPendiente = conSaldoPendiente;

			_okAction = okAction;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			dialog = base.OnCreateDialog(savedInstanceState);
			// RequestFeature only works before the window's content is set, so it is done here at
			// creation.
			dialog.Window.RequestFeature(WindowFeatures.NoTitle);
			return dialog;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			HasOptionsMenu = true;

			base.OnCreateView(inflater, container, savedInstanceState);
			var view = inflater.Inflate(Resource.Layout.consulta_cxc_filtros, container, false);

			switchConSaldoPendiente = view.FindViewById<Switch>(Resource.Id.switchFiltroConSaldo);
			tvFechaDesde = view.FindViewById<TextView>(Resource.Id.tvRecibosFacsDocFechaDesde);
			tvFechaHasta = view.FindViewById<TextView>(Resource.Id.tvRecibosFacsDocFechaHasta);
			layFechaDesde = view.FindViewById<LinearLayout>(Resource.Id.layRecibosFacsDocFechaDesde);
			layFechaHasta = view.FindViewById<LinearLayout>(Resource.Id.layRecibosFacsDocFechaHasta);

			// Seteos de valores previos
			switchConSaldoPendiente.Checked = _conSaldoPendiente;

			tvFechaDesde.Text = "";
			tvFechaHasta.Text = "";
			// A set date shows as dd/MM/yyyy and its row gets the azul_light background. An unset
			// date leaves its label empty.
			if (_fechaIni != null)
			{
				tvFechaDesde.Text = "Desde: " + _fechaIni.Value.ToString("dd/MM/yyyy"); ;
				layFechaDesde.SetBackgroundColor(Resources.GetColor(Resource.Color.azul_light));
			}
			if (_fechaFin != null)
			{
				tvFechaHasta.Text = "Hasta: " + _fechaFin.Value.ToString("dd/MM/yyyy");
				layFechaHasta.SetBackgroundColor(Resources.GetColor(Resource.Color.azul_light));
			}

			layFechaDesde.Click += (sender, e) =>
			{
				// The picked date is stored at once, but it reaches the callback only if accept is
				// tapped afterwards.
				var frag = DatePickerFragment.NewInstance(_fechaIni, delegate (DateTime time)
				{
					_fechaIni = time;
					tvFechaDesde.Text = "Desde: " + time.ToString("dd/MM/yyyy");
					layFechaDesde.SetBackgroundColor(Resources.GetColor(Resource.Color.azul_light));
				});
				frag.Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
			};

			layFechaHasta.Click += (sender, e) =>
			{
				var frag = DatePickerFragment.NewInstance(_fechaFin, delegate (DateTime time)
				{
					_fechaFin = time;
					tvFechaHasta.Text = "Hasta: " + time.ToString("dd/MM/yyyy");
					layFechaHasta.SetBackgroundColor(Resources.GetColor(Resource.Color.azul_light));
				});
				frag.Show(Activity.SupportFragmentManager, DatePickerFragment.TAG);
			};

			imgAceptar = view.FindViewById<ImageView>(Resource.Id.imgRecibosFacsDocAceptar);
			imgAceptar.Click += CmdAceptar_Click;

			return view;
		}

		/// <summary>
		/// With no callback, the switch value is not read. Hide and Dismiss run in both cases,
		/// after the callback.
		/// </summary>
		private void CmdAceptar_Click(object sender, EventArgs e)
		{
			if (_okAction != null)
			{
				_conSaldoPendiente = switchConSaldoPendiente.Checked;

				_okAction(_fechaIni, _fechaFin, _conSaldoPendiente);
			}

			dialog.Hide();
			dialog.Dismiss();
		}
	}
}

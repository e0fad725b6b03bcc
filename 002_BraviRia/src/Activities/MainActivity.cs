/*
 * Hosts the navigation drawer and one content frame in which feature fragments are swapped. Drawer
 * selections map menu ids to FragmentNumber values, and ListItemClicked turns each value into a
 * ShowFragment call whose result decides whether the menu item is checked. ShowFragment finds or
 * creates a fragment by a tag built from its type name, runs the configuration, sync and login
 * gates on new fragments, initialises them and replaces the frame content on the back stack. When
 * a login is needed, the fragment is parked in newFragment until the login dialog reports success.
 * Back presses and back-stack changes ask the fragment in the frame whether it may leave and which
 * title to show.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BraviRia.Helpers;
using BraviRia.Adapters;
using Fragment = AndroidX.Fragment.App.Fragment;
using NavigationView = Google.Android.Material.Navigation.NavigationView;
using DrawerLayout = AndroidX.DrawerLayout.Widget.DrawerLayout;
using BraviRia.Activities;
using DorraNex.BL;

namespace BraviRia.Activities
{
	/// <summary>
	/// Values handled by ListItemClicked; AcercaDe has no fragment there and Ninguna has no case,
	/// so both make it return false.
	/// </summary>
	public enum FragmentNumber
	{
		Ninguna = -1, Inicio = 0,
		Pedidos = 1, Recibos = 2, Devoluciones = 3, Depositos = 4,
		Clientes = 5,
		Productos = 6,
		Sincronizacion = 7, Configuracion = 8, Preferencias = 9,
		AcercaDe = 10
	}

	[Activity(Label = "Selridor", 
		Icon = "@drawable/ic_launcher",
		MainLauncher = false,
		LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
		ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation |
			Android.Content.PM.ConfigChanges.ScreenSize)]
	public class MainActivity : BaseActivity
	{
		/// <summary>
		/// Set to the running instance at the end of OnCreate; null before any MainActivity has
		/// been created.
		/// </summary>
		public static MainActivity Main = null;

		private DrawerLayout drawerLayout;
		private NavigationView navigationView;

		/// <summary>
		/// Fragment waiting for login: ShowFragment sets it before showing the login dialog, and
		/// DiagLogin_LoginDoneHandler shows it on success.
		/// </summary>
		private Fragment newFragment;

		public Fragment GetFragment<T>()
		{
			// Uses the same tag scheme as ShowFragment, e.g. T = Pedidos gives "fragPedidos";
			// returns null when no fragment with that tag is attached.
			string tag = "frag" + typeof(T).Name;
			var objFragment = SupportFragmentManager.FindFragmentByTag(tag);
			return objFragment;
		}

		public void RemoveFragment(string fragmentTag)
		{
			// Does nothing when no fragment has the tag.
			var objFragment = SupportFragmentManager.FindFragmentByTag(fragmentTag);
			if (objFragment != null)
			{
				var ft = SupportFragmentManager.BeginTransaction();
				ft.Remove(objFragment);
				ft.Commit();
			}
		}

		public async Task<Fragment> ShowFragment<T>() where T : Fragment, Fragments.ISelridorFragment, new()
		{
			string fragmentTag = "frag" + typeof(T).Name;

			var creando = false;
			// An existing fragment with this tag is reused and skips every gate and the
			// Inicializar call below.
			var fragment = SupportFragmentManager.FindFragmentByTag(fragmentTag);
			if (fragment == null)
			{
				fragment = new T();
				fragment.Arguments = new Android.OS.Bundle();
				creando = true;
			}

			var selridorFrag = (Fragments.ISelridorFragment)fragment;

			if (creando)
			{
				// Each gate shows its own dialog and returns null, so the caller leaves the menu
				// item unchecked.
				if (selridorFrag.RequiereConfig && !CheckConfig())
				{
					return null;
				}

				if (selridorFrag.RequiereSyncro && !CheckSincro())
				{
					return null;
				}

				if (selridorFrag.RequiereAutenticacion && !AutenticacionBL.EstaAutenticado)
				{
					var pd = new WaitDialog(this, "Comprobando Conexión", "Por favor espere...");
					pd.Show();
					try
					{
						// Only BusinessException is caught here; other exceptions propagate out of
						// ShowFragment after finally hides the wait dialog.
						await DorraNex.App.Srv.CheckServiceConnection();
					}
					catch (DorraNex.BusinessException ex)
					{
						Alert("Alerta", ex.Message);
						return null;
					}
					finally
					{
						pd.Hide();
					}

					var tTran = SupportFragmentManager.BeginTransaction();

					var dialog = new Fragments.LoginDialog();
					dialog.MustBeAdmin = false;
					dialog.LoginDoneHandler += DiagLogin_LoginDoneHandler;
					dialog.Show(tTran, "login_dialog");

					// The fragment is returned without being committed or initialised; it is shown
					// later from DiagLogin_LoginDoneHandler, although the non-null result already
					// marks the menu item as checked.
					newFragment = fragment;
					return fragment;
				}

				await selridorFrag.Inicializar();
			}
			
			// The tag lets later calls find this fragment again; AddToBackStack lets the back key
			// return to the previous content.
			var ft = SupportFragmentManager.BeginTransaction();

			ft.Replace(Resource.Id.content_frame, fragment, fragmentTag);
			ft.AddToBackStack(null);
			ft.Commit();

			return fragment;
		}

		/// <summary>
		/// Shows an instance built by the caller. It runs the config and sync gates but no login
		/// gate, and it commits the transaction before awaiting Inicializar, so the fragment can be
		/// visible while it is still initialising.
		/// </summary>
		public async Task<Fragment> ShowFragment<T>(T fragment) where T : Fragment, Fragments.ISelridorFragment
		{
			string fragmentTag = "frag" + typeof(T).Name;

			var selridorFrag = (Fragments.ISelridorFragment)fragment;

			if (selridorFrag.RequiereConfig && !CheckConfig())
			{
				return null;
			}

			if (selridorFrag.RequiereSyncro && !CheckSincro())
			{
				return null;
			}

			var ft = SupportFragmentManager.BeginTransaction();
			ft.Replace(Resource.Id.content_frame, (Fragment)fragment, fragmentTag);
			ft.AddToBackStack(null);
			ft.Commit();

			await selridorFrag.Inicializar();

			return fragment;
		}

		private async void DiagLogin_LoginDoneHandler(bool ok, string userName, string pwd)
		{
			// When ok is false nothing is shown and newFragment keeps its value.
			if (!ok)
			{
				return;
			}

			//Se cierra el diálogo de login.
			var fragment = SupportFragmentManager.FindFragmentByTag("login_dialog");
			// Removes the dialog by its login_dialog tag before the parked fragment replaces the
			// content.
			if (fragment != null)
			{
				var ftRemove = SupportFragmentManager.BeginTransaction();
				ftRemove.Remove(fragment);
				ftRemove.Commit();
			}

			// The runtime type name yields the same tag that ShowFragment would build.
			string fragmentTag = "frag" + newFragment.GetType().Name;

			var selridorFrag = (Fragments.ISelridorFragment)newFragment;
			var pd = new WaitDialog(this, "Cargando", "Por favor espere...");
			pd.Show();
			try
			{
				// Inicializar is awaited, so the wait dialog stays open and the fragment is shown
				// after initialisation finishes.
				await selridorFrag.Inicializar();
			}
			finally
			{
				pd.Hide();
			}

			// Commits only after Inicializar, in the same order as the parameterless ShowFragment.
			var ft = SupportFragmentManager.BeginTransaction();
			ft.Replace(Resource.Id.content_frame, newFragment, fragmentTag);
			ft.AddToBackStack(null);
			ft.Commit();
		}

		public bool GoBack()
		{
			// PopBackStackImmediate applies the pop before returning, so callers see the new top
			// fragment at once; an empty stack returns false.
			var count = this.SupportFragmentManager.BackStackEntryCount;
			if (count > 0)
			{
				this.SupportFragmentManager.PopBackStackImmediate();
				return true;
			}
			return false;
		}

		private void CerrarAplicacion(object sender, DialogClickEventArgs e)
		{
			this.FinishAffinity();
		}

		public override void OnBackPressed()
		{
			var count = this.SupportFragmentManager.BackStackEntryCount;
			// With an empty back stack, back asks for confirmation and CerrarAplicacion finishes
			// the whole task; cancelling only dismisses the dialog.
			if(count == 0)
			{
				this.Confirm("Salir", "¿Confirma que desea salir de la aplicación?", (sender, e) => CerrarAplicacion(sender, e), null);
				return;
			}
			else
			{
				var mfragment = this.SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);

				// ISelridorFragment
				if (mfragment is Fragments.ISelridorFragment)
				{
					// A fragment that returns false consumes the press, and nothing is popped.
					var back = ((Fragments.ISelridorFragment)mfragment).OnBackPressed();
					if (!back)
						return;
				}
			}

			if (count > 0)
			{
				if (GoBack())
					return;
			}

			// Reached only if GoBack finds the back stack empty.
			base.OnBackPressed();
		}

		void SupportFragmentManager_BackStackChanged(object sender, EventArgs e)
		{
			// The title follows the fragment now in content_frame; with an empty stack the title
			// is left unchanged.
			var count = this.SupportFragmentManager.BackStackEntryCount;
			if (count > 0)
			{
				var frag = this.SupportFragmentManager.FindFragmentById(Resource.Id.content_frame);

				if (frag is Fragments.ISelridorFragment)
				{
					SetTitle(((Fragments.ISelridorFragment)frag).TitleId);
				}
			}
		}

		protected override int LayoutResource
		{
			get
			{
				return Resource.Layout.activity_main;
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		/// <summary>
		/// Because this is async void, it returns at the first await of ListItemClicked, so the
		/// lifecycle can continue before the first fragment finishes initialising.
		/// </summary>
		protected async override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			drawerLayout = FindViewById<DrawerLayout>(Resource.Id.main_drawer_layout);

			// Subscribir para que al cambiar el transaction del back stack ...
			this.SupportFragmentManager.BackStackChanged += SupportFragmentManager_BackStackChanged;
			
			// Replaces the back arrow enabled by BaseActivity with a menu icon;
			// OnOptionsItemSelected opens the drawer when it is tapped.
			SupportActionBar.SetHomeAsUpIndicator(Resource.
				Drawable.ic_menu_white_botton_up);

			navigationView = FindViewById<NavigationView>(Resource.Id.navigation_view);
			navigationView.NavigationItemSelected += async delegate (object sender, NavigationView.NavigationItemSelectedEventArgs e)
			{
				var sel = false;
				// Menu ids that match no case fall back to Inicio.
				FragmentNumber fragPos = FragmentNumber.Inicio;
				switch (e.MenuItem.ItemId)
				{
					case Resource.Id.nav_inicio:
						fragPos = FragmentNumber.Inicio;
						break;
					case Resource.Id.nav_pedidos:
						fragPos = FragmentNumber.Pedidos;
						break;
					case Resource.Id.nav_recibos:
						fragPos = FragmentNumber.Recibos;
						break;
					case Resource.Id.nav_depositos:
						fragPos = FragmentNumber.Depositos;
						break;
					case Resource.Id.nav_devoluciones:
						fragPos = FragmentNumber.Devoluciones;
						break;
					case Resource.Id.nav_clientes:
						fragPos = FragmentNumber.Clientes;
						break;
					case Resource.Id.nav_productos:
						fragPos = FragmentNumber.Productos;
						break;
					case Resource.Id.nav_sincronizacion:
						fragPos = FragmentNumber.Sincronizacion;
						break;
					case Resource.Id.nav_configuracion:
						fragPos = FragmentNumber.Configuracion;
						break;
					case Resource.Id.nav_preferencias:
						fragPos = FragmentNumber.Preferencias;
						break;
					case Resource.Id.nav_acercaDe:
						fragPos = FragmentNumber.AcercaDe;
						break;
				}
				drawerLayout.CloseDrawers();
				sel = await ListItemClicked(fragPos);
				// The item is checked only when ListItemClicked reports a fragment.
				e.MenuItem.SetChecked(sel);
			};

			Main = this;
			
			// Skipped when restoring from saved state, so Inicio is not added on top of the
			// restored fragments.
			if (savedInstanceState == null)
			{
				await ListItemClicked(FragmentNumber.Inicio);
			}
		}

		public async Task<bool> ListItemClicked(FragmentNumber position)
		{
			Fragment objFragment = null;
			switch (position)
			{

				case FragmentNumber.Inicio:
					objFragment = await ShowFragment<Fragments.Inicio>();
					break;
				case FragmentNumber.Pedidos:
					objFragment = await ShowFragment<Fragments.Pedidos>();
					break;
				case FragmentNumber.Recibos:
					objFragment = await ShowFragment<Fragments.Recibos>();
					break;
				case FragmentNumber.Devoluciones:
					objFragment = await ShowFragment<Fragments.Devoluciones>();
					break;
				case FragmentNumber.Depositos:
					objFragment = await ShowFragment<Fragments.Depositos>();
					break;
				case FragmentNumber.Clientes:
					objFragment = await ShowFragment<Fragments.Clientes>();
					break;
				case FragmentNumber.Productos:
					objFragment = await ShowFragment<Fragments.Productos>();
					break;
				case FragmentNumber.Sincronizacion:
					objFragment = await ShowFragment<Fragments.Syncro>();
					break;
				case FragmentNumber.Configuracion:
					objFragment = await ShowFragment<Fragments.Config>();
					break;
				case FragmentNumber.Preferencias:
					objFragment = await ShowFragment<Fragments.Preferencias>();
					break;
				case FragmentNumber.AcercaDe:
					break;
				default:
					break;
			}

			// True whenever ShowFragment returned a fragment, including one parked behind the
			// login dialog; false for AcercaDe, unhandled values and any failed gate.
			return objFragment != null;
		}

		private bool CheckConfig()
		{
			// Only a missing settings object fails this check; its contents are not inspected.
			var set = SettingsBL.GetSettings();
			if (set == null)
			{
				// The dialog is built on the drawer view's context, and its button only dismisses
				// it.
				AndroidX.AppCompat.App.AlertDialog.Builder dialogSettings = new AndroidX.AppCompat.App.AlertDialog.Builder(this.navigationView.Context);
				dialogSettings.SetTitle("Alerta");
				dialogSettings.SetMessage("Por favor definir la configuración para poder acceder a esta opción.");
				dialogSettings.SetPositiveButton("ACEPTAR", delegate
				{
				});
				dialogSettings.Create().Show();
				return false;
			}
			return true;
		}

		private bool CheckSincro()
		{
			var set = SettingsBL.GetSettings();
			// A null UltFechaSync means catalogs have never been synchronised, which blocks the
			// option.
			if (set.UltFechaSync == null)
			{
				AndroidX.AppCompat.App.AlertDialog.Builder dialogSettings = new AndroidX.AppCompat.App.AlertDialog.Builder(this.navigationView.Context);
				dialogSettings.SetTitle("Alerta");
				dialogSettings.SetMessage("Debe realizar la sincronización de catálogos para usar esta opción.");
				dialogSettings.SetPositiveButton("ACEPTAR", delegate
				{
				});
				dialogSettings.Create().Show();
				return false;
			}
			return true;
		}

		public override bool OnOptionsItemSelected (Android.Views.IMenuItem item)
		{
			if(item.ItemId == Android.Resource.Id.Home)
			{
				drawerLayout.OpenDrawer(AndroidX.Core.View.GravityCompat.Start);
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		public void Alert(string titulo, string msg)
		{
			AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

			alert.SetTitle(titulo);
			alert.SetMessage(msg);
			alert.SetPositiveButton("ACEPTAR", (senderAlert, args) =>
			{
			});

			alert.Create().Show();
		}

		/// <summary>
		/// With cancelAction null, the CANCELAR button is still shown and simply dismisses the
		/// dialog.
		/// </summary>
		public void Confirm(string titulo, string msg, EventHandler<DialogClickEventArgs> okAction, EventHandler<DialogClickEventArgs> cancelAction = null)
		{
			AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

			alert.SetTitle(titulo);
			alert.SetMessage(msg);
			alert.SetPositiveButton("ACEPTAR", okAction);
			alert.SetNegativeButton("CANCELAR", cancelAction);

			alert.Create().Show();
		}
	}
}

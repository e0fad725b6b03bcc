// Stand-in for the AndroidX bindings (AppCompat, Fragment, DrawerLayout, CardView, Core), Google.Android.Material
// and OxyPlot.Xamarin.Android's PlotView: fragments with their lifecycle and back stack, run on the stand-in's UI
// thread; views are plain state, nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragmentos;

        public FragmentManager SupportFragmentManager => _fragmentos ??= new FragmentManager(this);

        public override void OnBackPressed()
        {
            if (!SupportFragmentManager.PopBackStackImmediate())
                base.OnBackPressed();
        }

        internal override void ReconstruirMenu()
        {
            base.ReconstruirMenu();
            foreach (var fragmento in SupportFragmentManager.Agregados.Where(f => f.HasOptionsMenu).ToList())
                fragmento.OnCreateOptionsMenu(MenuOpciones, new MenuInflater(this));
        }

        /// <summary>The activity first, then each fragment with an options menu, until one takes the item.</summary>
        internal void ElegirMenu(IMenuItem item)
        {
            if (OnOptionsItemSelected(item))
                return;
            foreach (var fragmento in SupportFragmentManager.Agregados.Where(f => f.HasOptionsMenu).ToList())
                if (fragmento.OnOptionsItemSelected(item))
                    return;
        }
    }

    public class Fragment : Java.Lang.Object
    {
        internal bool Creado, Agregado;
        internal int Contenedor;

        public FragmentActivity Activity { get; internal set; }

        public FragmentManager FragmentManager { get; internal set; }

        public Bundle Arguments { get; set; }

        public bool HasOptionsMenu { get; set; }

        public string Tag { get; internal set; }

        internal View View;

        // The texts of the view's EditTexts when it went to the back stack, put back on its next view as Android restores view state.
        Dictionary<int, string> _textos;

        public Resources Resources => Resources.Instancia;

        public virtual void OnCreate(Bundle savedInstanceState) { }

        // The stand-in keeps its process, so nothing saves or restores a fragment's state.
        public virtual void OnSaveInstanceState(Bundle outState) { }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }

        public virtual void OnResume() { }

        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Every permission is granted here, on a later loop turn, with no prompt; Android asks
            // the user and may report Denied.
            Android.Dispositivo.Publicar(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));
        }

        /// <summary>OnCreate (once) → OnCreateView → OnViewCreated → OnResume.</summary>
        internal virtual void Mostrar(ViewGroup contenedor)
        {
            if (!Creado)
            {
                Creado = true;
                OnCreate(null);
            }
            View = OnCreateView(new LayoutInflater(Activity), contenedor, null);
            if (View != null)
            {
                Colocar(contenedor);
                OnViewCreated(View, null);
            }
            foreach (var texto in _textos ?? new Dictionary<int, string>())
                if (View?.FindViewById(texto.Key) is EditText editText)
                    editText.Text = texto.Value;
            _textos = null;
            OnResume();
        }

        internal virtual void Colocar(ViewGroup contenedor)
        {
            contenedor?.AddView(View);
        }

        internal virtual void Retirar()
        {
            View?.Padre?.RemoveView(View);
            View = null;
        }

        internal void GuardarTextos(View vista)
        {
            _textos ??= new Dictionary<int, string>();
            if (vista is EditText editText && editText.Id != 0)
                _textos[editText.Id] = editText.Text;
            foreach (var hijo in (vista as ViewGroup)?.Hijos ?? new List<View>())
                GuardarTextos(hijo);
        }
    }

    public class DialogFragment : Fragment
    {
        public Android.App.Dialog Dialog { get; private set; }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public void Dismiss()
        {
            if (Dialog != null)
                Dialog.Dismiss();
            else
                Android.Dispositivo.Publicar(() => FragmentManager?.Quitar(this));
        }

        internal override void Mostrar(ViewGroup contenedor)
        {
            if (!Creado)
            {
                Creado = true;
                OnCreate(null);
            }
            Dialog = OnCreateDialog(null);
            Dialog.Fragmento = this;
            base.Mostrar(null);
            Dialog?.Show();
        }

        internal override void Colocar(ViewGroup contenedor)
        {
            Dialog.SetContentView(View);
        }

        internal override void Retirar()
        {
            var dialogo = Dialog;
            Dialog = null;
            if (dialogo != null)
            {
                dialogo.Fragmento = null;
                dialogo.Dismiss();
            }
            base.Retirar();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _actividad;
        internal readonly List<Fragment> Agregados = new List<Fragment>();
        readonly List<FragmentTransaction> _pila = new List<FragmentTransaction>();

        internal FragmentManager(FragmentActivity actividad)
        {
            _actividad = actividad;
        }

        public event EventHandler BackStackChanged;

        public int BackStackEntryCount => _pila.Count;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>Added fragments (dialogs too) and those the back stack holds.</summary>
        public Fragment FindFragmentByTag(string tag) =>
            Agregados.LastOrDefault(f => f.Tag == tag) ?? _pila.SelectMany(t => t.Quitados).LastOrDefault(f => f.Tag == tag);

        public Fragment FindFragmentById(int id) => Agregados.LastOrDefault(f => f.Contenedor == id && id != 0);

        public bool PopBackStackImmediate()
        {
            if (_pila.Count == 0)
                return false;
            var transaccion = _pila[_pila.Count - 1];
            _pila.RemoveAt(_pila.Count - 1);
            transaccion.Deshacer();
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            _actividad.ReconstruirMenu();
            return true;
        }

        internal void Agregar(Fragment fragmento, int contenedor, string tag)
        {
            // An already added fragment is skipped silently here; Android's FragmentManager throws
            // IllegalStateException for it.
            if (fragmento.Agregado)
                return;
            fragmento.Agregado = true;
            fragmento.Contenedor = contenedor;
            fragmento.Tag = tag ?? fragmento.Tag;
            fragmento.Activity = _actividad;
            fragmento.FragmentManager = this;
            Agregados.Add(fragmento);
            fragmento.Mostrar(contenedor == 0 ? null : _actividad.Contenido?.Buscar(contenedor) as ViewGroup);
        }

        internal void Quitar(Fragment fragmento, bool apilado = false)
        {
            if (!Agregados.Remove(fragmento))
                return;
            fragmento.Agregado = false;
            fragmento.Retirar();
            if (!apilado && !_pila.Any(t => t.Quitados.Contains(fragmento)))
            {
                fragmento.Activity = null;
                fragmento.FragmentManager = null;
            }
        }

        internal void Ejecutada(FragmentTransaction transaccion, bool apilar)
        {
            if (apilar)
            {
                _pila.Add(transaccion);
                BackStackChanged?.Invoke(this, EventArgs.Empty);
            }
            _actividad.ReconstruirMenu();
        }
    }

    /// <summary>Collects Add/Replace/Remove; Commit runs them on the next UI loop turn.</summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _operaciones = new List<Action>();
        internal readonly List<Fragment> Quitados = new List<Fragment>();
        readonly List<Fragment> _agregados = new List<Fragment>();
        bool _apilar;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _operaciones.Add(() => Poner(0, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _operaciones.Add(() => {
                foreach (var otro in _manager.Agregados.Where(f => f.Contenedor == containerViewId && f != fragment).ToList())
                {
                    if (_apilar)
                        otro.GuardarTextos(otro.View);
                    _manager.Quitar(otro, _apilar);
                    Quitados.Add(otro);
                }
                Poner(containerViewId, fragment, tag);
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _operaciones.Add(() => {
                if (fragment.Agregado)
                {
                    _manager.Quitar(fragment, _apilar);
                    Quitados.Add(fragment);
                }
            });
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            _apilar = true;
            return this;
        }

        public int Commit()
        {
            // Nothing stops a second Commit here, which runs the same operations again; Android
            // throws IllegalStateException on a second commit.
            Android.Dispositivo.Publicar(() => {
                foreach (var operacion in _operaciones)
                    operacion();
                _manager.Ejecutada(this, _apilar);
            });
            // Always 0 here; Android returns the back stack entry id after AddToBackStack and a
            // negative number otherwise.
            return 0;
        }

        void Poner(int contenedor, Fragment fragmento, string tag)
        {
            if (fragmento.Agregado)
                return;
            _manager.Agregar(fragmento, contenedor, tag);
            _agregados.Add(fragmento);
        }

        /// <summary>Pop: takes out what this transaction added and puts back what it removed (new views, no second OnCreate).</summary>
        internal void Deshacer()
        {
            foreach (var fragmento in Enumerable.Reverse(_agregados))
                _manager.Quitar(fragmento);
            foreach (var fragmento in Quitados)
                _manager.Agregar(fragmento, fragmento.Contenedor, fragmento.Tag);
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class ActionBar : Java.Lang.Object
    {
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }

        public void SetHomeButtonEnabled(bool enabled) { }

        public void SetHomeAsUpIndicator(int resId) { }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar();
        }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        internal AlertDialog(Context context) : base(context) { }

        public new class Builder : Java.Lang.Object
        {
            readonly AlertDialog _dialogo;

            public Builder(Context context)
            {
                _dialogo = new AlertDialog(context);
            }

            public Builder SetTitle(string title) { _dialogo.SetTitle(title); return this; }
            public Builder SetMessage(string message) { _dialogo.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialogo.PonerBoton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialogo.PonerBoton(-2, text, handler); return this; }
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, Manejador(listener));
            public AlertDialog Create() => _dialogo;
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }

        public void SetNavigationIcon(int resId) { }
    }
}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
    }
}

namespace AndroidX.Core.View
{
    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    /// <summary>Children with layout_gravity start/left are the drawer: shown only while it is open.</summary>
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }

        internal bool Abierto;

        /// <summary>
        /// The gravity is ignored in this stub; Android opens only the drawer with that gravity and
        /// throws if none matches.
        /// </summary>
        public void OpenDrawer(int gravity)
        {
            Abierto = true;
        }

        public void CloseDrawers()
        {
            Abierto = false;
        }

        internal static bool EsCajon(View vista) => vista.LayoutGravity is "start" or "left";
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        internal readonly global::Android.Views.Menu Elementos = new global::Android.Views.Menu();

        public NavigationView(Context context) : base(context) { }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        internal void Elegir(IMenuItem item)
        {
            NavigationItemSelected?.Invoke(this, new NavigationItemSelectedEventArgs(item));
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(IMenuItem menuItem)
            {
                MenuItem = menuItem;
            }

            public IMenuItem MenuItem { get; }
        }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }

        public string Hint { get; set; }
    }
}

namespace OxyPlot.Xamarin.Android
{
    public class PlotView : global::Android.Views.View
    {
        public PlotView(global::Android.Content.Context context) : base(context) { }

        public OxyPlot.PlotModel Model { get; set; }

        internal override string Estado() => Model == null ? null : Model.Title + " " + string.Join(", ",
            Model.Series.OfType<OxyPlot.Series.PieSeries>().SelectMany(s => s.Slices).Select(s => s.Label + "=" + s.Value));
    }
}

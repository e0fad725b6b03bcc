// Stand-in for Android.Views and Android.Views.InputMethods (Mono.Android): the view tree as plain state with
// its events, the layout and menu inflaters (reading the app's res/ XML), menus and windows. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { NoTitle = 1 }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float _x;

        internal MotionEvent(MotionEventActions action, float x)
        {
            Action = action;
            _x = x;
        }

        public MotionEventActions Action { get; }

        public float GetX() => _x;
    }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// Always true here; Android returns whether the feature is supported, and throws once
        /// content is set.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class View : Java.Lang.Object
    {
        internal string IdNombre;
        internal string LayoutGravity;
        internal ViewGroup Padre;
        ViewGroup.LayoutParams _parametros = new Android.Widget.LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Focusable { get; set; } = true;

        public Java.Lang.Object Tag { get; set; }

        public Drawable Background { get; set; }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => _parametros;
            // Null keeps the current params in this stub; Android's setLayoutParams throws on
            // null.
            set => _parametros = value ?? _parametros;
        }

        public IBinder WindowToken => null;

        public event EventHandler Click;

        public event EventHandler<TouchEventArgs> Touch;

        public void SetBackgroundColor(Color color) { }

        public bool RequestFocus() => true;

        public T FindViewById<T>(int id) where T : View => (T)Buscar(id);

        public View FindViewById(int id) => Buscar(id);

        internal virtual View Buscar(int id) => Id == id && id != 0 ? this : null;

        /// <summary>The state the console prints after the view's type and id, or null.</summary>
        internal virtual string Estado() => null;

        internal bool TieneClick => Click != null;

        internal bool TieneToque => Touch != null;

        internal bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>Sends a touch (Down then Up) the way a swipe does, moving <paramref name="dx"/> along x.</summary>
        internal void Deslizar(float dx)
        {
            Touch?.Invoke(this, new TouchEventArgs(false, new MotionEvent(MotionEventActions.Down, 200)));
            Touch?.Invoke(this, new TouchEventArgs(false, new MotionEvent(MotionEventActions.Up, 200 + dx)));
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Hijos = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public void AddView(View child)
        {
            // A child that already has a parent is moved here; Android throws
            // IllegalStateException and asks for removeView on the old parent first.
            child.Padre?.Hijos.Remove(child);
            child.Padre = this;
            Hijos.Add(child);
        }

        public void RemoveAllViews()
        {
            foreach (var hijo in Hijos)
                hijo.Padre = null;
            Hijos.Clear();
        }

        internal void RemoveView(View view)
        {
            if (Hijos.Remove(view))
                view.Padre = null;
        }

        internal override View Buscar(int id) => base.Buscar(id) ?? Hijos.Select(h => h.Buscar(id)).FirstOrDefault(v => v != null);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            /// <summary>
            /// The width is dropped here; Android keeps both width and height.
            /// </summary>
            public LayoutParams(int width, int height)
            {
                Height = height;
            }

            public int Height { get; set; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context _contexto;

        internal LayoutInflater(Context context)
        {
            _contexto = context;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) =>
            Dispositivo.Inflar(_contexto, resource, root, attachToRoot);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool @checked);
    }

    /// <summary>A menu: its items in XML order (items of groups and submenus flattened).</summary>
    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<ElementoMenu> Elementos = new List<ElementoMenu>();

        public IMenuItem FindItem(int id) => Elementos.FirstOrDefault(e => e.ItemId == id);

        internal void Clear() => Elementos.Clear();
    }

    internal sealed class ElementoMenu : Java.Lang.Object, IMenuItem
    {
        internal string IdNombre;
        internal string Titulo;

        public int ItemId { get; internal set; }
        public bool IsVisible { get; private set; } = true;

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }

        public IMenuItem SetChecked(bool @checked) => this;
    }

    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace _android = "http://schemas.android.com/apk/res/android";

        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            var destino = (Menu)menu;
            foreach (var e in Dispositivo.Recursos.Menu(menuRes).Descendants("item"))
            {
                string id = (string)e.Attribute(_android + "id");
                string nombre = id?.Substring(id.IndexOf('/') + 1);
                var elemento = new ElementoMenu {
                    IdNombre = nombre,
                    ItemId = nombre == null ? 0 : Dispositivo.Recursos.IdDe(nombre),
                    Titulo = Dispositivo.Recursos.Valor((string)e.Attribute(_android + "title"))
                };
                elemento.SetVisible((string)e.Attribute(_android + "visible") != "false" && (string)e.Parent.Attribute(_android + "visible") != "false");
                destino.Elementos.Add(elemento);
            }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool ShowSoftInput(View view, ShowFlags flags) => true;

        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => true;
    }
}

// Stand-in for Android's Android.Widget views (Mono.Android): plain state, no drawing. Setting Text or Checked
// raises the events Android raises; lists and spinners get their rows from the adapter's GetView.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength { Short = 0 }

    public class TextView : View
    {
        string _texto = "";

        public TextView(Context context) : base(context) { }

        public string Text
        {
            get => _texto;
            set
            {
                _texto = value ?? "";
                TextChanged?.Invoke(this, new TextChangedEventArgs());
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
            }
        }

        public string Hint { get; set; }

        internal string Error { get; private set; }

        bool _errorPuesto;

        public InputTypes InputType { get; set; }

        public PaintFlags PaintFlags { get; set; }

        public bool ShowSoftInputOnFocus { get; set; } = true;

        public ColorStateList TextColors { get; } = new ColorStateList();

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public void SetError(string error, Drawable icon)
        {
            Error = string.IsNullOrEmpty(error) ? null : error;
            _errorPuesto = true;
        }

        /// <summary>Text typed by the user: as on Android, it clears the field's error unless the app sets one meanwhile.</summary>
        internal void Teclear(string texto)
        {
            _errorPuesto = false;
            Text = texto;
            if (!_errorPuesto)
                Error = null;
        }

        /// <summary>
        /// No-op here, so TextColors never changes; Android replaces the view's text colours.
        /// </summary>
        public void SetTextColor(Color color) { }

        public void SetTextColor(ColorStateList colors) { }

        public void SetTypeface(Typeface tf, TypefaceStyle style) { }

        internal override string Estado()
        {
            string estado = _texto.Length > 0 || Hint == null ? _texto : "(" + Hint + ")";
            return Error == null ? estado : estado + "  !" + Error;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }

        public void SelectAll() { }

        internal override string Estado() => "\"" + Text + "\"" + (Text.Length == 0 && Hint != null ? " (" + Hint + ")" : "") + (Error == null ? "" : "  !" + Error);
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool _marcado;

        public CompoundButton(Context context) : base(context) { }

        public bool Checked
        {
            get => _marcado;
            set
            {
                if (_marcado == value)
                    return;
                _marcado = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal override string Estado() => (_marcado ? "[x] " : "[ ] ") + Text;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        string _imagen;

        public ImageView(Context context) : base(context) { }

        public void SetImageResource(int resId)
        {
            _imagen = Dispositivo.Recursos.Nombre(resId);
        }

        public void SetImageBitmap(Bitmap bm)
        {
            _imagen = bm == null ? null : "imagen " + bm.Width + "x" + bm.Height;
        }

        internal override string Estado() => _imagen == null ? null : "<" + _imagen + ">";
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public int Max { get; set; } = 100;

        public int Progress { get; set; }

        internal override string Estado() => Progress + "/" + Max;
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }

            public float Weight { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal readonly List<AdapterView> Vistas = new List<AdapterView>();

        public abstract int Count { get; }

        public abstract Java.Lang.Object GetItem(int position);

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged()
        {
            foreach (var vista in Vistas.ToList())
                vista.DatosCambiados();
        }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        internal readonly List<object> Elementos;
        readonly Context _contexto;

        public ArrayAdapter(Context context, int textViewResourceId, System.Collections.IEnumerable objects)
        {
            _contexto = context;
            Elementos = objects.Cast<object>().ToList();
        }

        public static ArrayAdapter CreateFromResource(Context context, int textArrayResId, int textViewResId) =>
            new ArrayAdapter(context, textViewResId, Dispositivo.Recursos.Arreglo(textArrayResId));

        public void SetDropDownViewResource(int resource) { }

        /// <summary>
        /// Items are matched by their ToString text in this stub; Android's getPosition compares
        /// the item itself with equals.
        /// </summary>
        public int GetPosition(Java.Lang.Object item) => Elementos.FindIndex(e => e?.ToString() == item?.ToString());

        public override int Count => Elementos.Count;

        /// <summary>
        /// The item's text comes back here rather than the item; Android returns the stored object.
        /// </summary>
        public override Java.Lang.Object GetItem(int position) => Elementos[position]?.ToString();

        public override long GetItemId(int position) => position;

        /// <summary>
        /// A fresh TextView on every call, ignoring convertView and the layout resource given to
        /// the constructor; Android inflates that resource and reuses convertView.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) =>
            new TextView(_contexto) { Text = Elementos[position]?.ToString() };
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects) : base(context, textViewResourceId, objects) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        BaseAdapter _adaptador;
        List<View> _filas;

        protected AdapterView(Context context) : base(context) { }

        public BaseAdapter Adapter
        {
            get => _adaptador;
            set
            {
                _adaptador?.Vistas.Remove(this);
                _adaptador = value;
                _adaptador?.Vistas.Add(this);
                AdaptadorCambiado();
            }
        }

        public int Count => _adaptador?.Count ?? 0;

        public Java.Lang.Object GetItemAtPosition(int position) => _adaptador?.GetItem(position);

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        internal virtual void AdaptadorCambiado()
        {
            _filas = null;
        }

        internal virtual void DatosCambiados()
        {
            _filas = null;
        }

        /// <summary>Row <paramref name="posicion"/>, from the adapter's GetView when first asked for after the data changed.</summary>
        internal View Fila(int posicion)
        {
            _filas ??= new List<View>();
            while (_filas.Count <= posicion)
                _filas.Add(null);
            if (_filas[posicion] == null)
            {
                _filas[posicion] = _adaptador.GetView(posicion, null, this);
                if (_filas[posicion] != null)
                    _filas[posicion].Padre = this;
            }
            return _filas[posicion];
        }

        internal void PulsarElemento(int posicion)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(posicion));
        }

        internal void PulsarLargoElemento(int posicion)
        {
            ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(Fila(posicion), posicion));
        }

        internal void Seleccionado(int posicion)
        {
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, posicion));
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(View view, int position)
            {
                View = view;
                Position = position;
            }

            public View View { get; }
            public int Position { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, int position)
            {
                Parent = parent;
                Position = position;
            }

            public AdapterView Parent { get; }
            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        internal override string Estado() => Count + " filas";
    }

    /// <summary>Raises ItemSelected on a later loop turn, after the adapter is set or the selection moves, as Android's layout pass does.</summary>
    public abstract class AbsSpinner : AdapterView
    {
        int _notificada = -1;
        bool _pendiente;

        protected AbsSpinner(Context context) : base(context) { }

        internal int SelectedItemPosition = -1;

        public void SetSelection(int position)
        {
            SelectedItemPosition = position;
            Avisar();
        }

        internal override void AdaptadorCambiado()
        {
            base.AdaptadorCambiado();
            _notificada = -1;
            SelectedItemPosition = Count > 0 ? 0 : -1;
            Avisar();
        }

        internal override void DatosCambiados()
        {
            base.DatosCambiados();
            if (SelectedItemPosition >= Count)
                SelectedItemPosition = Count - 1;
            if (SelectedItemPosition < 0 && Count > 0)
                SelectedItemPosition = 0;
            Avisar();
        }

        void Avisar()
        {
            if (_pendiente)
                return;
            _pendiente = true;
            Dispositivo.Publicar(() => {
                _pendiente = false;
                if (SelectedItemPosition >= 0 && SelectedItemPosition != _notificada)
                {
                    _notificada = SelectedItemPosition;
                    Seleccionado(SelectedItemPosition);
                }
            });
        }

        internal override string Estado()
        {
            if (SelectedItemPosition < 0 || SelectedItemPosition >= Count)
                return "(vacío, " + Count + " opciones)";
            var item = GetItemAtPosition(SelectedItemPosition);
            string texto = item is Java.Lang.String ? item.ToString() : Consola.Texto(Fila(SelectedItemPosition));
            return texto + " (" + (SelectedItemPosition + 1) + " de " + Count + ")";
        }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _texto;

        Toast(string texto)
        {
            _texto = texto;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Dispositivo.Registrar("toast: " + _texto);
        }
    }

    public class PopupMenu : Java.Lang.Object
    {
        readonly Context _contexto;
        internal readonly Android.Views.Menu Elementos = new Android.Views.Menu();

        public PopupMenu(Context context, View anchor)
        {
            _contexto = context;
        }

        public IMenu Menu => Elementos;

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public void Inflate(int menuRes)
        {
            new MenuInflater(_contexto).Inflate(menuRes, Elementos);
        }

        public void Show()
        {
            Dispositivo.Emergente = this;
        }

        internal void Elegir(IMenuItem item)
        {
            Dispositivo.Emergente = null;
            MenuItemClick?.Invoke(this, new MenuItemClickEventArgs(item));
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(IMenuItem item)
            {
                Item = item;
            }

            public IMenuItem Item { get; }
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassNumber = 2, NumberFlagDecimal = 0x2000 }

    public class TextChangedEventArgs : EventArgs { }

    public class AfterTextChangedEventArgs : EventArgs { }
}

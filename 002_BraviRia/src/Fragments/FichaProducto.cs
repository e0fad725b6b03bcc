/*
 * Shows the detail sheet of the product held in Globals.ProductoFichaActual. The sheet has a
 * header with the code, name, supplier and catalog descriptions, an optional thumbnail, and three
 * tabs (prices, bonuses, lots), each backed by its own ListView and adapter. Inicializar picks up
 * the product and calls CargarDetalles, and OnCreateView then reads it to fill every view, so
 * Inicializar must run before the view is created. Tabs change either by tapping a tab header or
 * by swiping sideways on any of the three lists. Both paths end in ShowPreciosTab, ShowBonifTab or
 * ShowLotesTab, which keep the indicator backgrounds, label colors and weights, visible layout and
 * currentTab in step.
 */
using System;

using AndroidX.Fragment.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Text;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using BraviRia;
using DorraNex;
using DorraNex.BL;
using DorraNex.ViewModel;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using BraviRia.Helpers;
using BraviRia.Adapters;
using BraviRia.Activities;

namespace BraviRia.Fragments {
  public class FichaProducto : Fragment, ISelridorFragment {
    ProductoFichaVM producto;

    LinearLayout tabPrecios;
    LinearLayout tabBonificaciones;
    LinearLayout tabLotes;

    LinearLayout indicadorPrecios;
    LinearLayout indicadorBonifs;
    LinearLayout indicadorLotes;

    LinearLayout layTabPrecios;
    LinearLayout layTabBonifs;
    LinearLayout layTabLotes;

    TextView txtLabelPrecios;
    TextView txtLabelBonif;
    TextView txtLabelLotes;

    TextView txtDescProducto;
    TextView txtProveedor;
    TextView txtGenerico;
    TextView txtForma;
    TextView txtAccion;
    TextView txtTipo;
    TextView txtCategoria;
    TextView txtEspecialidades;
    TextView txtBuscar;

    ImageView imgProducto;

    /// <summary>
    /// Holds the background of the active tab's indicator so it can be moved to whichever indicator
    /// becomes active; inactive indicators get a null background.
    /// </summary>
    private Drawable colorActivo;

    ListView listViewPrecios;
    ProductoPrecioAdapter adapterPrecios;

    ListView listViewBonifs;
    ProductoBonificacionAdapter adapterBonifs;

    ListView listViewLotes;
    ProductoLoteAdapter adapterLotes;

    /// <summary>
    /// Shared by all three list touch handlers: x1 is set on Down and x2 on Up of the same gesture.
    /// </summary>
    private float x1, x2;
    /// <summary>
    /// Compared against the difference of MotionEvent.GetX values, so it is in the same pixel
    /// units.
    /// </summary>
    static int MIN_DISTANCE = 150;

    /// <summary>
    /// Only ever "PRECIOS", "BONIF" or "LOTES"; it starts at "PRECIOS" to match the prices layout,
    /// the only one left visible by OnCreateView.
    /// </summary>
    private string currentTab = "PRECIOS";

    #region ISelridorFragment implementation
    public async Task<bool> Inicializar() {
      producto = Globals.ProductoFichaActual;
      // CargarDetalles runs here, so whatever it loads is already in place when OnCreateView reads
      // Precios, Bonificaciones and Lotes.
      producto.CargarDetalles();

      return true;
    }

    public int TitleId => Resource.String.ttl_fichaProducto;

    public bool RequiereConfig => true;

    public bool RequiereSyncro => true;

    public bool RequiereAutenticacion => false;

    public bool OnBackPressed() {
      return true;
    }
    #endregion

    public override void OnCreate(Bundle savedInstanceState) {
      base.OnCreate(savedInstanceState);
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState) {
      base.OnCreateView(inflater, container, savedInstanceState);

      View v = inflater.Inflate(Resource.Layout.lay_productos_ficha, null);

      tabPrecios = v.FindViewById<LinearLayout>(Resource.Id.tabPrecios);
      tabBonificaciones = v.FindViewById<LinearLayout>(Resource.Id.tabBonificaciones);
      tabLotes = v.FindViewById<LinearLayout>(Resource.Id.tabLotes);

      indicadorPrecios = v.FindViewById<LinearLayout>(Resource.Id.indicadorPrecios);
      indicadorBonifs = v.FindViewById<LinearLayout>(Resource.Id.indicadorBonifs);
      indicadorLotes = v.FindViewById<LinearLayout>(Resource.Id.indicadorLotes);

      layTabPrecios = v.FindViewById<LinearLayout>(Resource.Id.layTabPrecios);
      layTabBonifs = v.FindViewById<LinearLayout>(Resource.Id.layTabBonifs);
      layTabLotes = v.FindViewById<LinearLayout>(Resource.Id.layTabLotes);

      txtLabelPrecios = v.FindViewById<TextView>(Resource.Id.txtPrecios);
      txtLabelBonif = v.FindViewById<TextView>(Resource.Id.txtBonif);
      txtLabelLotes = v.FindViewById<TextView>(Resource.Id.txtLotes);

      txtDescProducto = v.FindViewById<TextView>(Resource.Id.txtDescProducto);
      txtProveedor = v.FindViewById<TextView>(Resource.Id.txtProveedor);
      txtGenerico = v.FindViewById<TextView>(Resource.Id.txtGenerico);
      txtForma = v.FindViewById<TextView>(Resource.Id.txtForma);
      txtAccion = v.FindViewById<TextView>(Resource.Id.txtAccion);
      txtTipo = v.FindViewById<TextView>(Resource.Id.txtTipo);
      txtCategoria = v.FindViewById<TextView>(Resource.Id.txtCategoria);
      txtEspecialidades = v.FindViewById<TextView>(Resource.Id.txtEspecialidades);

      imgProducto = v.FindViewById<ImageView>(Resource.Id.imgProducto);

      txtBuscar = v.FindViewById<TextView>(Resource.Id.txtBuscar);

      // Read from the prices indicator because prices is the tab shown first, so its background is
      // the active one at this point.
      colorActivo = indicadorPrecios.Background;

      layTabPrecios.LayoutParameters.Height = LinearLayout.LayoutParams.MatchParent;
      layTabBonifs.LayoutParameters.Height = LinearLayout.LayoutParams.MatchParent;
      layTabLotes.LayoutParameters.Height = LinearLayout.LayoutParams.MatchParent;

      // Desplegar sólo el primer tab de Inicio.
      layTabBonifs.Visibility = ViewStates.Gone;
      // Bonuses and lots start hidden; ShowBonifTab and ShowLotesTab make them visible later.
      layTabLotes.Visibility = ViewStates.Gone;

      tabPrecios.Click += TabPrecios_Click;
      tabBonificaciones.Click += TabBonificaciones_Click;
      tabLotes.Click += TabLotes_Click;

      // Asignar datos
      txtDescProducto.Text = $"{producto.Codigo} - {producto.NombreProducto}";
      txtProveedor.Text = producto.Proveedor;
      // A null, empty or whitespace-only generic name is shown as "No Definido".
      txtGenerico.Text =
        String.IsNullOrWhiteSpace(producto.Producto.NombreGenerico) ? "No Definido" : producto.Producto.NombreGenerico;
      // These four descriptions are looked up in the Globals tables by the product's form, action,
      // type and category IDs.
      txtForma.Text = Globals.Formas[producto.Producto.FormaID].Descripcion;
      txtAccion.Text = Globals.Accioness[producto.Producto.AccionID].Descripcion;
      txtTipo.Text = Globals.TiposProd[producto.Producto.TipoID].Descripcion;
      txtCategoria.Text = Globals.CategsProd[producto.Producto.CategoriaID].Descripcion;
      txtEspecialidades.Text = VentasBL.GetEspecialidadesProducto(producto.Id);

      // Instanciar y asignar los adaptadores a cada ListView.
      adapterPrecios = new ProductoPrecioAdapter(inflater, producto.Precios);
      listViewPrecios = v.FindViewById<ListView>(Resource.Id.listViewPrecios);
      listViewPrecios.Adapter = adapterPrecios;

      adapterBonifs = new ProductoBonificacionAdapter(inflater, producto.Bonificaciones);
      listViewBonifs = v.FindViewById<ListView>(Resource.Id.listViewBonificaciones);
      listViewBonifs.Adapter = adapterBonifs;

      adapterLotes = new ProductoLoteAdapter(inflater, producto.Lotes);
      listViewLotes = v.FindViewById<ListView>(Resource.Id.listViewLotes);
      listViewLotes.Adapter = adapterLotes;

      // Register the onTouch listener 
      listViewPrecios.Touch += LayTabPrecios_Touch;
      listViewBonifs.Touch += LayTabBonifs_Touch;
      listViewLotes.Touch += LayTabLotes_Touch;

      txtBuscar.TextChanged += TxtBuscar_TextChanged;

      // The thumbnail is shown only when the product reports an image and the lookup returns a
      // non-null string, and only then is the tap handler attached, so a product without a picture
      // has no tap action.
      var producroVM = producto as ProductoVM;
      if (producroVM.Producto.TieneImagen) {
        var strImg = VentasBL.GetImagenThumbnailProd(producroVM.Producto.Id);
        if (strImg != null) {
          // The stored string is turned into a 120×120 bitmap for the header thumbnail.
          imgProducto.SetImageBitmap(Helpers.Images.GetBitmapFromString(strImg, 120, 120, false));
          imgProducto.Click += ImgProducto_Click;
        }
      }

      return v;
    }

    /// <summary>
    /// Runs on every text change: the current text goes to BuscaLotes, then the lot adapter is
    /// given producto.Lotes again so the list shows whatever BuscaLotes left there.
    /// </summary>
    private void TxtBuscar_TextChanged(object sender, TextChangedEventArgs e) {
      producto.BuscaLotes(txtBuscar.Text);
      adapterLotes.SetLista(producto.Lotes);
    }

    /// <summary>
    /// Opens ImagenProducto, which reads the same Globals.ProductoFichaActual, so it shows the
    /// product on this sheet.
    /// </summary>
    private async void ImgProducto_Click(object sender, EventArgs e) {
      await MainActivity.Main.ShowFragment<ImagenProducto>();
    }

    #region Manejo de deslizamiento horizontal de los Tabs
    /// <summary>
    /// The three swipe handlers step through the tabs in a cycle Precios → Bonif → Lotes → Precios.
    /// A leftward swipe goes to the next tab and a rightward one to the previous tab. For example,
    /// Down at x=300 and Up at x=100 gives deltaX=-200; since 200 &gt; 150, this moves from prices
    /// to bonuses.
    /// </summary>
    private void LayTabPrecios_Touch(object sender, View.TouchEventArgs e) {
      if (e.Event.Action == MotionEventActions.Down) {
        // record the start action
        x1 = e.Event.GetX();
      } else if (e.Event.Action == MotionEventActions.Up) {
        // record the end
        x2 = e.Event.GetX();
        float deltaX = x2 - x1;
        if (Math.Abs(deltaX) > MIN_DISTANCE) {
          if (deltaX > 0)
            ShowLotesTab();
          else
            ShowBonifTab();

          // Only a swipe longer than MIN_DISTANCE consumes the Up event; every other event is left
          // unhandled so the ListView still scrolls and takes taps.
          e.Handled = true;
          return;
        }
      }

      e.Handled = false;
    }

    /// <summary>
    /// Here a rightward swipe returns to prices and a leftward one moves on to lots.
    /// </summary>
    private void LayTabBonifs_Touch(object sender, View.TouchEventArgs e) {
      if (e.Event.Action == MotionEventActions.Down) {
        // record the start action
        x1 = e.Event.GetX();
      } else if (e.Event.Action == MotionEventActions.Up) {
        // record the end
        x2 = e.Event.GetX();
        float deltaX = x2 - x1;
        if (Math.Abs(deltaX) > MIN_DISTANCE) {
          if (deltaX > 0)
            ShowPreciosTab();
          else
            ShowLotesTab();

          e.Handled = true;
          return;
        }
      }

      e.Handled = false;
    }

    /// <summary>
    /// Here a rightward swipe returns to bonuses and a leftward one wraps around to prices.
    /// </summary>
    private void LayTabLotes_Touch(object sender, View.TouchEventArgs e) {
      if (e.Event.Action == MotionEventActions.Down) {
        // record the start action
        x1 = e.Event.GetX();
      } else if (e.Event.Action == MotionEventActions.Up) {
        // record the end
        x2 = e.Event.GetX();
        float deltaX = x2 - x1;
        if (Math.Abs(deltaX) > MIN_DISTANCE) {
          if (deltaX > 0)
            ShowBonifTab();
          else
            ShowPreciosTab();

          e.Handled = true;
          return;
        }
      }

      e.Handled = false;
    }
    #endregion

    #region Manejo de Tabs
    // Método auxiliar para obtener el color que deben tener los títulos de los labels
    private ColorStateList getCurrentColor() {
      // Returns the colors of the label for currentTab, which holds the active-tab colors because
      // the last Show call gave them to it; any other value of currentTab yields null.
      if (currentTab == "PRECIOS")
        return txtLabelPrecios.TextColors;
      else if (currentTab == "BONIF")
        return txtLabelBonif.TextColors;
      else if (currentTab == "LOTES")
        return txtLabelLotes.TextColors;
      else
        return null;
    }

    /// <summary>
    /// The three Show methods swap colors instead of using fixed ones. The old tab's label holds
    /// the active colors and the target label still holds the inactive ones. With currentTab
    /// "BONIF", currentColor is the bonuses label's active colors and otherColor the prices label's
    /// inactive colors; prices then gets the active colors and both others the inactive ones.
    /// </summary>
    private void ShowPreciosTab() {
      // This early return matters: on the same tab, currentColor and otherColor would both be the
      // active colors, and every label would end up styled as active.
      if (currentTab == "PRECIOS")
        return;

      // Cambiar color de los fondos
      indicadorPrecios.Background = colorActivo;
      indicadorBonifs.Background = null;
      indicadorLotes.Background = null;

      // Cambiar el color del texto de los tabs
      var currentColor = getCurrentColor();
      // Taken before any SetTextColor call, while the target label still carries the inactive
      // colors.
      var otherColor = txtLabelPrecios.TextColors;

      // Precios
      txtLabelPrecios.SetTextColor(currentColor);
      txtLabelPrecios.SetTypeface(null, TypefaceStyle.Bold);

      // Bonifs
      txtLabelBonif.SetTextColor(otherColor);
      txtLabelBonif.SetTypeface(null, TypefaceStyle.Normal);

      // Lotes
      txtLabelLotes.SetTextColor(otherColor);
      txtLabelLotes.SetTypeface(null, TypefaceStyle.Normal);

      // Termínar ocultando y mostrando los layouts correspondientes
      layTabPrecios.Visibility = ViewStates.Visible;
      layTabBonifs.Visibility = ViewStates.Gone;
      layTabLotes.Visibility = ViewStates.Gone;

      // Updated last, because getCurrentColor above must still see the previous tab.
      currentTab = "PRECIOS";
    }

    private void ShowBonifTab() {
      if (currentTab == "BONIF")
        return;

      // Cambiar color de los fondos
      indicadorBonifs.Background = colorActivo;
      indicadorPrecios.Background = null;
      indicadorLotes.Background = null;

      // Cambiar el color del texto de los tabs
      var currentColor = getCurrentColor();
      // Read before the bonuses label is recolored, so it still holds the inactive colors.
      var otherColor = txtLabelBonif.TextColors;

      // Bonif
      txtLabelBonif.SetTextColor(currentColor);
      txtLabelBonif.SetTypeface(null, TypefaceStyle.Bold);

      // Precios
      txtLabelPrecios.SetTextColor(otherColor);
      txtLabelPrecios.SetTypeface(null, TypefaceStyle.Normal);

      // Lotes
      txtLabelLotes.SetTextColor(otherColor);
      txtLabelLotes.SetTypeface(null, TypefaceStyle.Normal);

      // Termínar ocultando y mostrando los layouts correspondientes
      layTabBonifs.Visibility = ViewStates.Visible;
      layTabPrecios.Visibility = ViewStates.Gone;
      layTabLotes.Visibility = ViewStates.Gone;

      // Set only after the recoloring, which still needed the previous tab name.
      currentTab = "BONIF";
    }

    private void ShowLotesTab() {
      if (currentTab == "LOTES")
        return;

      // Cambiar color de los fondos
      indicadorLotes.Background = colorActivo;
      indicadorPrecios.Background = null;
      indicadorBonifs.Background = null;

      // Cambiar el color del texto de los tabs
      var currentColor = getCurrentColor();
      // Read before the lots label is recolored, so it still holds the inactive colors.
      var otherColor = txtLabelLotes.TextColors;

      // Lotes
      txtLabelLotes.SetTextColor(currentColor);
      txtLabelLotes.SetTypeface(null, TypefaceStyle.Bold);

      // Precios
      txtLabelPrecios.SetTextColor(otherColor);
      txtLabelPrecios.SetTypeface(null, TypefaceStyle.Normal);

      // Bonif
      txtLabelBonif.SetTextColor(otherColor);
      txtLabelBonif.SetTypeface(null, TypefaceStyle.Normal);

      // Termínar ocultando y mostrando los layouts correspondientes
      layTabLotes.Visibility = ViewStates.Visible;
      layTabPrecios.Visibility = ViewStates.Gone;
      layTabBonifs.Visibility = ViewStates.Gone;

      // Set only after the recoloring, which still needed the previous tab name.
      currentTab = "LOTES";
    }

    /// <summary>
    /// Tapping a header goes through the same Show method as a swipe, so tapping the tab already
    /// shown does nothing.
    /// </summary>
    private void TabBonificaciones_Click(object sender, EventArgs e) {
      ShowBonifTab();
    }

    private void TabPrecios_Click(object sender, EventArgs e) {
      ShowPreciosTab();
    }

    private void TabLotes_Click(object sender, EventArgs e) {
      ShowLotesTab();
    }

    #endregion


  }
}

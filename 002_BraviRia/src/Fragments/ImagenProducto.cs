/*
 * Shows a large view of the product held in Globals.ProductoFichaActual: its code and name as a
 * heading and its full image. Inicializar only picks up the product, and OnCreateView reads it, so
 * Inicializar must run first.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using DorraNex;
using DorraNex.BL;
using DorraNex.ViewModel;
using System.Threading.Tasks;

namespace BraviRia.Fragments {
  public class ImagenProducto : AndroidX.Fragment.App.Fragment, ISelridorFragment {
    private ProductoFichaVM producto;

    TextView txtDescProducto;
    ImageView imgProducto;

    public bool RequiereAutenticacion => false;

    public bool RequiereConfig => true;

    public bool RequiereSyncro => true;

    public int TitleId => Resource.String.ttl_imgProd;

    public async Task<bool> Inicializar() {
      producto = Globals.ProductoFichaActual;
      return true;
    }

    public bool OnBackPressed() {
      return true;
    }

    public override void OnCreate(Bundle savedInstanceState) {
      base.OnCreate(savedInstanceState);
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
        Bundle savedInstanceState) {
      base.OnCreateView(inflater, container, savedInstanceState);

      View v = inflater.Inflate(Resource.Layout.lay_productos_foto, null);

      txtDescProducto = v.FindViewById<TextView>(Resource.Id.txtDescProducto);
      imgProducto = v.FindViewById<ImageView>(Resource.Id.imgProducto);

      // Asignar datos
      txtDescProducto.Text = $"{producto.Codigo} - {producto.NombreProducto}";

      // Uses GetImagenProd, which is separate from the thumbnail lookup on the detail sheet,
      // decoded at 1024×1024. The image view is made Visible only when a non-null string comes
      // back; otherwise it keeps the visibility set in the layout.
      var strImg = VentasBL.GetImagenProd(producto.Producto.Id);
      if (strImg != null) {
        imgProducto.SetImageBitmap(Helpers.Images.GetBitmapFromString(strImg, 1024, 1024, false));
        imgProducto.Visibility = ViewStates.Visible;
      }

      return v;
    }
  }
}

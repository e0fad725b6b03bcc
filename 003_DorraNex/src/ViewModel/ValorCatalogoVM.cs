using MobileDataModel;

namespace DorraNex.ViewModel
{
    /// <summary>
    /// A catalog entry offered in a selector: the data model's ValorCatalogo under the view model's
    /// name.
    /// </summary>
    public class ValorCatalogoVM : ValorCatalogo
    {
    }
}

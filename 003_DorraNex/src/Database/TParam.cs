/*
 * Subclass of Param with an empty body, adding no members.
 */
namespace DorraNex.Database
{
    using MobileDataModel;


    public class TParam : Param
    {

    }
}

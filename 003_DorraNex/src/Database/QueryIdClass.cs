/*
 * Two single-property holders, one carrying a long Id and the other a string value.
 */
namespace DorraNex.Database
{
    public class QueryIdClass
    {
        public long Id { get; set; }
    }

    public class QueryStringClass
    {
        public string CharString { get; set; }
    }
}

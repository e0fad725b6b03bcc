// Stands in for RestSharp.Portable (the REST client package), which is not served: the request side
// of what the service's partial files SelridorService.*.cs call (RestRequest(resource[, Method]), AddBody, Method).
namespace RestSharp.Portable
{
    public enum Method
    {
        GET,
        POST
    }

    public interface IRestRequest
    {
        string Resource { get; }
        Method Method { get; }
        object Body { get; }
        IRestRequest AddBody(object obj);
    }

    public interface IRestResponse<T>
    {
        T Data { get; }
    }

    public class RestRequest : IRestRequest
    {
        public RestRequest(string resource) : this(resource, Method.GET)
        {
        }

        public RestRequest(string resource, Method method)
        {
            Resource = resource;
            Method = method;
        }

        public string Resource { get; }
        public Method Method { get; }
        public object Body { get; private set; }

        public IRestRequest AddBody(object obj)
        {
            Body = obj;
            return this;
        }
    }
}

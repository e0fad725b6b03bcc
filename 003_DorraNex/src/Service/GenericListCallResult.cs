using System.Collections.Generic;
using DorraNex.Sof;
using MobileDataModel.CallContracts;
using Ninject;

namespace DorraNex.Service
{
    /// <summary>
    /// Call reply carrying the decoded list.
    /// </summary>
    public class GenericListCallResult<T> : CallResultBase
    {
        public List<T> Lista { get; set; }
    }

    public static class CallResultExtensions
    {
        /// <summary>
        /// Decodes Data with ISof into Lista, keeping the status fields; an empty Data gives an
        /// empty list.
        /// </summary>
        public static GenericListCallResult<T> ToGeneric<T>(this CallResult result)
        {
            return new GenericListCallResult<T>
            {
                Ok = result.Ok,
                IsUnexpectedError = result.IsUnexpectedError,
                Message = result.Message,
                Lista = string.IsNullOrEmpty(result.Data) ? new List<T>() : App.Container.Get<ISof>().Decode<T>(result.Data, result.IsDataCompressed)
            };
        }
    }
}

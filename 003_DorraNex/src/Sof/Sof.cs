using System;
using System.Collections.Generic;
using DorraNex.Zip;
using Newtonsoft.Json;
using Ninject;

namespace DorraNex.Sof
{
    /// <summary>
    /// Lists travel as JSON text; when compressed, through the bound IZipHelper.
    /// </summary>
    public class Sof : ISof
    {
        /// <summary>
        /// Decode must get the same compress flag that Encode used. Compressed text read as plain
        /// JSON does not parse.
        /// </summary>
        public String Encode<T>(IEnumerable<T> lista, Boolean compress)
        {
            var json = JsonConvert.SerializeObject(lista);
            return compress ? App.Container.Get<IZipHelper>().Zip(json) : json;
        }

        /// <summary>
        /// Always a list, even for a single record, which callers index with [0].
        /// </summary>
        public List<T> Decode<T>(String data, Boolean isCompressed)
        {
            if (isCompressed)
                data = App.Container.Get<IZipHelper>().UnZip(data);
            return JsonConvert.DeserializeObject<List<T>>(data);
        }
    }
}

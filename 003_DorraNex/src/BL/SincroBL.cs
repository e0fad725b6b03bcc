/*
 * Data types for synchronization steps: one holds a step's outcome, and the other pairs a
 * SincroMethod with its descriptions, catalog type and list of types.
 */
using System;
using System.Collections.Generic;
using DorraNex.Database;
using DorraNex;

namespace DorraNex.BL
{
    public class SincroMethodResult
    {
        public SincroMethodResult()
        {
            // A new result counts as successful until code sets Ok to false.
            Ok = true;
        }
        public bool Ok { get; set; }
        public int Count { get; set; }
        public string Mensage { get; set; }
                
    }

    public class SincroMethodInfo
    {
        public SincroMethod Method { get; set; }

        public string DescripcionInicioEjecucion { get; set; }
        public string DescripcionCatalogo { get; set; }

        public TipoCatalogo Tipo { get; set; }
        public List<Type> CatTypes { get; set; }
    }

}

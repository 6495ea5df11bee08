using System.Collections.Generic;
using entities = ralmelio.entities;
using data = ralmelio.data;

namespace ralmelio.analytics
{
    /// <summary>
    /// The ungrouped form the analytics classes call (a total over the filtered rows, no grouping
    /// and no ordering) of the data layer's grouping queries.
    /// </summary>
    internal static class DataExtensions
    {
        public static List<Dictionary<string, object>> GroupAll(this data.ItemVendaVarejo self, entities.ItemVendaVarejo filtro, entities.ItemVendaVarejo filtroDe, entities.ItemVendaVarejo filtroAte, string[] expressoes)
        {
            return self.GroupAll(filtro, filtroDe, filtroAte, expressoes, null, null);
        }
    }
}

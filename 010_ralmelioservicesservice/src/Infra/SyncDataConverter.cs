using ralmelio.entities;
using System.Collections.Generic;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    ///     Especifica um conversor de dados entre o fonte e o destino.
    /// </summary>
    public abstract class SyncDataConverter<TSource, TDest> where TSource : class where TDest : class
    {
        /// <summary>
        /// Converts one change; the list overload calls this once for each item. Where source and
        /// destination are one type the change passes as it is.
        /// </summary>
        public virtual ItemChange<TDest> Convert(ItemChange<TSource> source) => (ItemChange<TDest>)(object)source;

        /// <summary>
        ///     Converte uma lista de dados do formato fonte para o destino.
        /// </summary>
        /// <param name="sourceList">Lista de dados do formato fonte.</param>
        /// <returns>Dados no formato destino.</returns>
        public virtual IEnumerable<ItemChange<TDest>> Convert(IEnumerable<ItemChange<TSource>> sourceList)
        {
            // Lazy: nothing is converted until the result is enumerated, and it is converted again
            // on each enumeration.
            foreach (var sourceItem in sourceList)
                yield return Convert(sourceItem);
        }
    }
}

using System.Collections.Generic;
using ralmelio.entities;

namespace ralmelio.services.service.Infra
{
    /// <summary>
    ///     Especifica um provedor de sincronização.
    /// </summary>
    public abstract class SyncProvider<TEntity> where TEntity : class
    {
        /// <summary>
        ///     Obtém os itens que foram alterados.
        /// </summary>
        public abstract IEnumerable<ItemChange<TEntity>> GetChanges();

        /// <summary>
        ///     Efetua o salvamento dos dados do destino.
        /// </summary>
        /// <param name="items">Dados que serão salvos no destino.</param>
        public abstract SaveResult SaveListChanges(IEnumerable<ItemChange<TEntity>> items);

        /// <summary>
        ///     Efetua o salvamento dos dados do destino.
        /// </summary>
        /// <param name="items">Dados que serão salvos no destino.</param>
        public abstract SaveResult SaveChanges(IEnumerable<ItemChange<TEntity>> items);
    }
}

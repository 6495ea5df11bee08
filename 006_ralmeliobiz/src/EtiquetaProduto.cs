/*
 * Business layer for EtiquetaProduto rows that works through the EtiquetaProduto member of a
 * ralmelio.data.PlanoImpressaoEtiqueta object rather than a data class of its own.
 */
namespace ralmelio.biz
{
    public class EtiquetaProduto : Base
    {
        private ralmelio.data.PlanoImpressaoEtiqueta _data;

        public EtiquetaProduto(ralmelio.data.PlanoImpressaoEtiqueta data)
        {
            _data = data;
        }

        public EtiquetaProduto()
            : this(new ralmelio.data.PlanoImpressaoEtiqueta())
        {
        }

        public System.Collections.Generic.List<ralmelio.entities.EtiquetaProduto> GetAll(string chaves, ralmelio.entities.EtiquetaProduto filtro)
        {
            // The third filter argument is always passed as null.
            var itens = _data.EtiquetaProduto.GetAll(chaves, filtro, null);
            return itens;
        }

        public ralmelio.entities.EtiquetaProduto Prepare(ralmelio.entities.EtiquetaProduto item)
        {
            return item;
        }

        public ralmelio.entities.EtiquetaProduto Save(ralmelio.entities.EtiquetaProduto item)
        {
            item = Prepare(item);
            // Saves with no null check and no reload; the item returned is whatever the data layer
            // returns.
            item = _data.EtiquetaProduto.Save(item);
            return item;
        }

        public void Delete(System.Guid id)
        {
            _data.EtiquetaProduto.Delete(id);
        }
    }
}

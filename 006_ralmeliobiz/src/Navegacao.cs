/*
 * Business-layer façade for navigation items: each method builds a fresh ralmelio.data.Navegacao,
 * gives it this object's Credentials, forwards the call and returns the data layer's result
 * unchanged. PrepareNew, Prepare (and therefore Save) and Delete throw UnauthorizedAccessException
 * unless Credentials equals Security.DefaultCredentials.Sistema. Save runs Prepare first, and
 * Prepare asks the Rota business class whether the item's route code exists, so an item is saved
 * here only against a route that Count already finds. Reads, Duplicate and GenerateUpdate pass the
 * caller's credentials through with no check of their own.
 */
namespace ralmelio.biz
{
    public class Navegacao : Base
    {
        public ralmelio.entities.Navegacao Get(System.Guid id)
        {
            ralmelio.entities.Navegacao result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.Get(id);
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Navegacao> GetAll()
        {
            System.Collections.Generic.List<ralmelio.entities.Navegacao> result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.GetAll();
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Navegacao> GetAll(string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.Navegacao> result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.GetAll(sortExpression, skip, take);
            return result;
        }

        public int Count()
        {
            int result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.Count();
            return result;
        }

        /// <summary>
        /// Filtered listing: chave and filtro go to the data layer untouched, and their matching
        /// rules live there. Count(chave, filtro) takes the same pair, so a pager can report the
        /// total for the same filter.
        /// </summary>
        public System.Collections.Generic.List<ralmelio.entities.Navegacao> GetAll(string chave, ralmelio.entities.Navegacao filtro)
        {
            System.Collections.Generic.List<ralmelio.entities.Navegacao> result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.GetAll(chave, filtro);
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Navegacao> GetAll(string chave, ralmelio.entities.Navegacao filtro, string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.Navegacao> result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.GetAll(chave, filtro, sortExpression, skip, take);
            return result;
        }

        public int Count(string chave, ralmelio.entities.Navegacao filtro)
        {
            int result;
            result = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.Count(chave, filtro);
            return result;
        }

        /// <summary>
        /// Returns an unsaved template with Guid.Empty as its ID and writes nothing. Callers
        /// without Sistema credentials get UnauthorizedAccessException.
        /// </summary>
        public ralmelio.entities.Navegacao PrepareNew()
        {
            if (this.Credentials != Security.DefaultCredentials.Sistema)
                throw new System.UnauthorizedAccessException("Acesso negado.");

            ralmelio.entities.Navegacao result;
            // The route code starts as the bare "state-" prefix that Rota.Prepare demands of every
            // route code. Prepare here still rejects it unless a route with exactly that code is
            // counted.
            result = new ralmelio.entities.Navegacao()
            {
                ID = System.Guid.Empty,
                Rota = new ralmelio.entities.Rota() { Codigo = "state-" },
                Nome = "Novo item de navegação",
                Descricao = "",
                MaterialIcon = "dashboard",
                Modulo = "Operação",
                ModuloPrincipal = "Operação",
                Tipo = "Secundário",
                Grupo = "Sem grupo",
                SequenciaEstruturada = "z.z",
                Ativo = true

            };
            return result;
        }

        /// <summary>
        /// Validates without changing the entity and returns the same instance. The checks run in
        /// order: Sistema credentials, a non-blank Rota.Codigo, then an existing route. For
        /// example, Codigo "state-home" passes only if Rota.Count(null, filter with that Codigo) is
        /// above zero.
        /// </summary>
        public ralmelio.entities.Navegacao Prepare(ralmelio.entities.Navegacao entity)
        {
            if (this.Credentials != Security.DefaultCredentials.Sistema)
                throw new System.UnauthorizedAccessException("Acesso negado.");

            // The null-conditional makes a missing Rota object fail here as a BusinessException,
            // not as a NullReferenceException on the next line.
            if (string.IsNullOrWhiteSpace(entity.Rota?.Codigo))
                throw new System.BusinessException("Rota não definida pelo state.");

            var rotaCount = new ralmelio.biz.Rota().Count(null, new ralmelio.entities.Rota() { Codigo = entity.Rota.Codigo });
            if (rotaCount == 0)
                throw new System.BusinessException("A rota '" + entity.Rota?.Codigo + "' não pôde ser encontrada.");

            return entity;
        }

        /// <summary>
        /// Mutates and returns the given instance with a new random ID and " (CÓPIA)" appended to
        /// Nome, so "Painel" becomes "Painel (CÓPIA)". Nothing is stored until Save is called with
        /// it.
        /// </summary>
        public ralmelio.entities.Navegacao Duplicate(ralmelio.entities.Navegacao entity)
        {
            entity.ID = System.Guid.NewGuid();
            entity.Nome += " (CÓPIA)";
            return entity;
        }

        public ralmelio.entities.Navegacao Save(ralmelio.entities.Navegacao entity)
        {
            // Called only for its checks, which throw before the data layer is reached if the
            // credentials or the route are invalid.
            this.Prepare(entity);

            entity = new ralmelio.data.Navegacao() { Credentials = this.Credentials }.Save(entity);

            return entity;
        }

        /// <summary>
        /// Only Sistema credentials may delete; the ID then goes straight to the data layer.
        /// </summary>
        public void Delete(System.Guid id)
        {
            if (this.Credentials != Security.DefaultCredentials.Sistema)
                throw new System.UnauthorizedAccessException("Acesso negado.");

            new ralmelio.data.Navegacao() { Credentials = this.Credentials }.Delete(id);
        }

        /// <summary>
        /// Forwards with the caller's credentials and no check here; what gets generated is decided
        /// by the data layer.
        /// </summary>
        public void GenerateUpdate()
        {
            new ralmelio.data.Navegacao() { Credentials = this.Credentials }.GenerateUpdate();
        }
    }
}

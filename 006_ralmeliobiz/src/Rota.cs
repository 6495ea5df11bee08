/*
 * Business-layer façade for routes: each method creates a new ralmelio.data.Rota, copies this
 * object's Credentials into it and forwards the call. PrepareNew, Prepare (and so Save) and Delete
 * throw UnauthorizedAccessException for anything but the Sistema credentials. Prepare is where
 * route data is normalised and validated, and Save always passes through it. Every route saved
 * through this class therefore has a lower-case code starting with "state-", a lower-case Url and
 * UrlTemplate starting with "/", and a controller name ending in "Controller". Navegacao.Prepare
 * uses Count(chave, filtro) here to confirm a navigation item's route exists.
 */
namespace ralmelio.biz
{
    public class Rota : Base
    {
        public ralmelio.entities.Rota Get(System.Guid id)
        {
            ralmelio.entities.Rota result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.Get(id);
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Rota> GetAll()
        {
            System.Collections.Generic.List<ralmelio.entities.Rota> result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.GetAll();
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Rota> GetAll(string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.Rota> result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.GetAll(sortExpression, skip, take);
            return result;
        }

        public int Count()
        {
            int result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.Count();
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Rota> GetAll(string chave, ralmelio.entities.Rota filtro)
        {
            System.Collections.Generic.List<ralmelio.entities.Rota> result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.GetAll(chave, filtro);
            return result;
        }

        public System.Collections.Generic.List<ralmelio.entities.Rota> GetAll(string chave, ralmelio.entities.Rota filtro, string sortExpression, int skip, int take)
        {
            System.Collections.Generic.List<ralmelio.entities.Rota> result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.GetAll(chave, filtro, sortExpression, skip, take);
            return result;
        }

        public int Count(string chave, ralmelio.entities.Rota filtro)
        {
            int result;
            result = new ralmelio.data.Rota() { Credentials = this.Credentials }.Count(chave, filtro);
            return result;
        }

        public ralmelio.entities.Rota PrepareNew()
        {
            if (this.Credentials != Security.DefaultCredentials.Sistema)
                throw new System.UnauthorizedAccessException("Acesso negado.");

            ralmelio.entities.Rota result;
            result = new ralmelio.entities.Rota()
            {
                ID = System.Guid.Empty,
                Codigo = "state-*",
                Url = "/*",
                UrlTemplate = "/*",
                Controlador = "*Controller"
            };

            return result;
        }

        /// <summary>
        /// Normalises, then validates, mutating and returning the same instance. The first failing
        /// rule throws, and later rules are not checked.
        /// </summary>
        public ralmelio.entities.Rota Prepare(ralmelio.entities.Rota entity)
        {
            if (this.Credentials != Security.DefaultCredentials.Sistema)
                throw new System.UnauthorizedAccessException("Acesso negado.");

            // The blank checks come before any ToLower or StartsWith call, which would throw
            // NullReferenceException on a null field. The message text goes into
            // ArgumentNullException's parameter-name argument.
            if (string.IsNullOrWhiteSpace(entity.Codigo))
                throw new System.ArgumentNullException("O código da rota deve ser preenchido.");

            if (string.IsNullOrWhiteSpace(entity.Url))
                throw new System.ArgumentNullException("A Url da rota deve ser preenchida.");

            if (string.IsNullOrWhiteSpace(entity.UrlTemplate))
                throw new System.ArgumentNullException("A template da rota deve ser preenchida.");

            if (string.IsNullOrWhiteSpace(entity.Controlador))
                throw new System.ArgumentNullException("O controlador/controller da rota deve ser preenchido.");

            // Lowercasing comes before the prefix checks, so "State-Home" becomes "state-home" and
            // passes. Controlador is left as typed.
            entity.Codigo = entity.Codigo.ToLower();
            entity.Url = entity.Url.ToLower();
            entity.UrlTemplate = entity.UrlTemplate.ToLower();

            // Because Codigo is lower-case by now, the prefix must be written as "state-", the
            // same prefix Navegacao.PrepareNew uses for its placeholder route.
            if (!entity.Codigo.StartsWith("state-"))
                throw new System.ArgumentException("O código da rota deve obrigatóriamente começar com 'state-'.");

            if (!entity.Url.StartsWith("/"))
                throw new System.ArgumentException("A Url da rota deve obrigatoriamente começar com '/'.");

            if (!entity.UrlTemplate.StartsWith("/"))
                throw new System.ArgumentException("A template da rota deve obrigatoriamente começar com '/'.");

            // Controlador was not lowercased and this EndsWith is case-sensitive, so
            // "HomeController" passes while "homecontroller" fails.
            if (!entity.Controlador.EndsWith("Controller"))
                throw new System.ArgumentException("O controlador/controller da rota deve obrigatoriamente terminal com 'Controller'.");

            return entity;
        }

        /// <summary>
        /// Mutates and returns the given route with a new random ID and " (CÓPIA)" appended to
        /// Codigo. For example, "state-home" becomes "state-home (CÓPIA)", which Prepare in Save
        /// then lowercases to "state-home (cópia)". Nothing is stored here.
        /// </summary>
        public ralmelio.entities.Rota Duplicate(ralmelio.entities.Rota entity)
        {
            entity.ID = System.Guid.NewGuid();
            entity.Codigo += " (CÓPIA)";

            return entity;
        }

        /// <summary>
        /// Stores the normalised entity that Prepare returns, so any validation failure aborts
        /// before the data layer is called.
        /// </summary>
        public ralmelio.entities.Rota Save(ralmelio.entities.Rota entity)
        {
            entity = this.Prepare(entity);

            return new ralmelio.data.Rota() { Credentials = this.Credentials }.Save(entity);
        }

        /// <summary>
        /// Only Sistema credentials may delete.
        /// </summary>
        public void Delete(System.Guid id)
        {
            if (this.Credentials != Security.DefaultCredentials.Sistema)
                throw new System.UnauthorizedAccessException("Acesso negado.");

            new ralmelio.data.Rota() { Credentials = this.Credentials }.Delete(id);
        }
    }
}

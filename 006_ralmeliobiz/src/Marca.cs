namespace ralmelio.biz
{
    using System;
    using System.Collections.Generic;
    using BusinessException = System.BusinessException;

    /// <summary>
    /// Each call creates its own data object with the caller's Credentials. No state is held
    /// between calls, so one instance can serve many requests.
    /// </summary>
    public class Marca : ralmelio.biz.Base
    {
        /// <summary>
        /// Retorna o registro com o identificador informado como parâmetro
        /// </summary>
        /// <param name="id">Identificador do registro a ser retornado</param>
        /// <returns>Registro encontrado ou nulo, caso não seja encontrado</returns>
        public ralmelio.entities.Marca Get(Guid id)
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var item = data.Get(id);
            return item;
        }

        /// <summary>
        /// Retorna todos os registro salvos
        /// </summary>
        /// <returns>Registros encontrados</returns>
        public List<ralmelio.entities.Marca> GetAll()
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var lista = data.GetAll();
            return lista;
        }

        /// <summary>
        /// Retorna todos os registro salvos
        /// </summary>
        /// <param name="sortExpression">Expressão de ordenação. Ex: Nome ASC</param>
        /// <param name="skip">Qtde de registros iniciais que serão pulados / omitidos</param>
        /// <param name="take">Qtde de registros máximo que será retornado</param>
        /// <returns>Registros encontrados</returns>
        public List<ralmelio.entities.Marca> GetAll(String sortExpression, Int32 skip, Int32 take)
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var lista = data.GetAll(sortExpression, skip, take);
            return lista;
        }

        /// <summary>
        /// Retorna a quantidade de registros
        /// </summary>
        /// <returns>Quantidade de registros</returns>
        public Int32 Count()
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var lista = data.Count();
            return lista;
        }

        /// <summary>
        /// Retorna todos os registros que se aproximam dos parâmetros de pesquisa informados
        /// </summary>
        /// <param name="chave">Texto a ser consultado nos campos do registro</param>
        /// <param name="ativo">Status ativo do registro</param>
        /// <returns>Registros encontrados</returns>
        public List<ralmelio.entities.Marca> GetAll(String chave, Nullable<Boolean> ativo)
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var lista = data.GetAll(chave, ativo);
            return lista;
        }

        /// <summary>
        /// Retorna todos os registros que se aproximam dos parâmetros de pesquisa informados
        /// </summary>
        /// <param name="chave">Texto a ser consultado nos campos do registro</param>
        /// <param name="ativo">Status ativo do registro</param>
        /// <param name="sortExpression">Expressão de ordenação. Ex: Nome ASC</param>
        /// <param name="skip">Qtde de registros iniciais que serão pulados / omitidos</param>
        /// <param name="take">Qtde de registros máximo que será retornado</param>
        /// <returns>Registros encontrados</returns>
        public List<ralmelio.entities.Marca> GetAll(String chave, Nullable<Boolean> ativo, String sortExpression, Int32 skip, Int32 take)
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var lista = data.GetAll(chave, ativo, sortExpression, skip, take);
            return lista;
        }

        /// <summary>
        /// Retorna a quantidade de registros que se aproximam dos parâmetros de pesquisa informados
        /// </summary>
        /// <param name="chave">Texto a ser consultado nos campos do registro</param>
        /// <param name="ativo">Status ativo do registro</param>
        /// <returns>Quantidade de registros</returns>
        public Int32 Count(String chave, Nullable<Boolean> ativo)
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            var lista = data.Count(chave, ativo);
            return lista;
        }

        /// <summary>
        /// Trata os dados do registro
        /// </summary>
        /// <param name="item">Registro a ser tratado</param>
        /// <returns>Registro tratado</returns>
        public ralmelio.entities.Marca Prepare(ralmelio.entities.Marca item)
        {
            // A null or empty Nome is rejected with BusinessException before anything else
            // happens. A name made only of spaces is not empty, so it passes this check.
            if (String.IsNullOrEmpty(item.Nome)) throw new BusinessException("O nome da marca deve ser preenchido.");
            
            return item;
        }

        /// <summary>
        /// Salva o item no repositório de dados
        /// </summary>
        /// <param name="item">Registro para ser salvo</param>
        /// <returns>Registro salvo</returns>
        public ralmelio.entities.Marca Save(ralmelio.entities.Marca item)
        {
            item = this.Prepare(item);
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            item = data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Marca() { Credentials = this.Credentials };
            data.Delete(id);
        }
    }
}

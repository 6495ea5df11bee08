/*
 * Exposes entities.Estoque records and their entities.PosicaoEstoque entries, with Estoque and
 * PosicaoEstoque sharing one data.Estoque object. The Estoque constructor hands its data object to
 * a new PosicaoEstoque, and Estoque.Get uses that nested object to attach Posicoes to the loaded
 * record. Both classes route Credentials into the data object rather than keeping a field. Setting
 * it on Estoque writes both the record and position credentials, so the nested PosicaoEstoque sees
 * the change too. The shorter GetAll, Count and GroupAll overloads pass null for the range and
 * list filters and call the full versions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class Estoque : Base
    {
        /// <summary>
        /// The only data object for this class, and through the constructor also the one its
        /// PosicaoEstoque uses.
        /// </summary>
        private data.Estoque _data;

        public override Guid Credentials
        {
            get { return _data.Credentials; }
            // Both credential slots are written because PosicaoEstoque reads its Credentials from
            // _data.PosicaoEstoque; writing only _data.Credentials would leave position queries on
            // the old value. The getter reports only the record-level value.
            set { _data.Credentials = value; _data.PosicaoEstoque.Credentials = value; }
        }

        /// <summary>
        /// A null data object is not rejected here; the first member that reads _data will then
        /// throw NullReferenceException.
        /// </summary>
        public Estoque(data.Estoque data)
        {
            _data = data;
            this.PosicaoEstoque = new PosicaoEstoque(_data);
        }

        /// <summary>
        /// The parameterless form builds its own data.Estoque, so Estoque and its PosicaoEstoque
        /// still share a single instance.
        /// </summary>
        public Estoque() : this(new data.Estoque())
        {
            
        }

        public entities.Estoque Get(Guid id)
        {
            entities.Estoque result = _data.Get(id);
            // Positions are fetched only when the record exists. The filter is a new
            // PosicaoEstoque whose Estoque carries just the loaded ID, so no other field is set on
            // it here.
            if (result != null)
                result.Posicoes = PosicaoEstoque.GetAll(new entities.PosicaoEstoque { Estoque = new entities.Estoque { ID = result.ID } });
            return result;
        }

        #region GetAll Count Region

        /// <summary>
        /// The full query. chaves and filtro are passed as given, filtroDe and filtroAte carry
        /// range values (the obsolete overloads fill only their Quantidade), and filtroEm is a list
        /// of records. The shorter overloads pass null for the last three.
        /// </summary>
        public List<entities.Estoque> GetAll(string chaves, entities.Estoque filtro
            , entities.Estoque filtroDe, entities.Estoque filtroAte, List<entities.Estoque> filtroEm)
        {
            List<entities.Estoque> result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            
            return result;
        }

        public List<entities.Estoque> GetAll(string chaves, entities.Estoque filtro
            , entities.Estoque filtroDe, entities.Estoque filtroAte, List<entities.Estoque> filtroEm
            , string sortExpression, int skip, int take)
        {
            List<entities.Estoque> result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            
            return result;
        }

        /// <summary>
        /// Takes the same five filter arguments as the full GetAll, so a count can be taken for
        /// exactly the filter used in a listing.
        /// </summary>
        public int Count(string chaves, entities.Estoque filtro
            , entities.Estoque filtroDe, entities.Estoque filtroAte, List<entities.Estoque> filtroEm)
        {
            int result = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            
            return result;
        }

        public List<entities.Estoque> GetAll(string chaves, entities.Estoque filtro)
        {
            List<entities.Estoque> result = GetAll(chaves, filtro, null, null, null);
            
            return result;
        }

        /// <summary>
        /// The sort and paging values go through unchanged, while filtroDe, filtroAte and filtroEm
        /// are passed as null.
        /// </summary>
        public List<entities.Estoque> GetAll(string chaves, entities.Estoque filtro
            , string sortExpression, int skip, int take)
        {
            List<entities.Estoque> result = GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
            
            return result;
        }

        public int Count(string chaves, entities.Estoque filtro)
        {
            int result = Count(chaves, filtro, null, null, null);
            
            return result;
        }

        /// <summary>
        /// Marked Obsolete with error set to false, so existing callers still build. The
        /// FaixaQuantidades pair becomes two records holding only Quantidade: De 10 and Ate 50
        /// become filtroDe.Quantidade 10 and filtroAte.Quantidade 50. A null faixaQuantidades
        /// throws NullReferenceException before any query runs.
        /// </summary>
        [Obsolete("Método deve ser descontinuado por estar em um padrão antigo", false)]
        public List<entities.Estoque> GetAll(string chaves, entities.Estoque filtro, entities.FaixaQuantidades faixaQuantidades)
        {
            entities.Estoque filtroDe = new entities.Estoque { Quantidade = faixaQuantidades.De };
            entities.Estoque filtroAte = new entities.Estoque { Quantidade = faixaQuantidades.Ate };
            List<entities.Estoque> result = GetAll(chaves, filtro, filtroDe, filtroAte, null);
            
            return result;
        }
        
        /// <summary>
        /// Same conversion of De and Ate into Quantidade-only range records as above, followed by
        /// the sorted and paged query.
        /// </summary>
        [Obsolete("Método deve ser descontinuado por estar em um padrão antigo", false)]
        public List<entities.Estoque> GetAll(string chaves, entities.Estoque filtro
            , entities.FaixaQuantidades faixaQuantidades, string sortExpression, int skip, int take)
        {
            entities.Estoque filtroDe = new entities.Estoque { Quantidade = faixaQuantidades.De };
            entities.Estoque filtroAte = new entities.Estoque { Quantidade = faixaQuantidades.Ate };
            List<entities.Estoque> result = GetAll(chaves, filtro, filtroDe, filtroAte, null, sortExpression, skip, take);
            
            return result;
        }

        /// <summary>
        /// Builds the same two Quantidade-only range records, so its count matches the obsolete
        /// GetAll given the same arguments.
        /// </summary>
        [Obsolete("Método deve ser descontinuado por estar em um padrão antigo", false)]
        public int Count(string chaves, entities.Estoque filtro, entities.FaixaQuantidades faixaQuantidades)
        {
            entities.Estoque filtroDe = new entities.Estoque { Quantidade = faixaQuantidades.De };
            entities.Estoque filtroAte = new entities.Estoque { Quantidade = faixaQuantidades.Ate };
            int result = Count(chaves, filtro, filtroDe, filtroAte, null);
            
            return result;
        }

        #endregion

        /// <summary>
        /// Returns the data layer's item in place of the argument.
        /// </summary>
        public entities.Estoque Save(entities.Estoque item)
        {
            item = _data.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            _data.Delete(id);
        }

        /// <summary>
        /// Set in the constructor to a PosicaoEstoque over the same _data. The public setter lets
        /// callers swap it, after which Get fills Posicoes through the replacement.
        /// </summary>
        public PosicaoEstoque PosicaoEstoque { get; set; }
    }

    /// <summary>
    /// Every member goes through _data.PosicaoEstoque, so the data.Estoque it holds must expose
    /// that object before any call.
    /// </summary>
    public class PosicaoEstoque : Base
    {
        private data.Estoque _data;

        public override Guid Credentials
        {
            // Reads and writes only the position-level credentials and leaves _data.Credentials
            // untouched; the Estoque setter is what keeps both in step.
            get { return _data.PosicaoEstoque.Credentials; }
            set { _data.PosicaoEstoque.Credentials = value; }
        }

        /// <summary>
        /// Normally receives the same data.Estoque as its owning Estoque; when built standalone it
        /// is the only user of its data object.
        /// </summary>
        public PosicaoEstoque(data.Estoque data)
        {
            _data = data;
        }

        public PosicaoEstoque() : this(new data.Estoque())
        {
            
        }

        public entities.PosicaoEstoque Get(Guid id)
        {
            entities.PosicaoEstoque result = _data.PosicaoEstoque.Get(id);
            
            return result;
        }

        #region GetAll Count Region

        public List<entities.PosicaoEstoque> GetAll(entities.PosicaoEstoque filtro
            , entities.PosicaoEstoque filtroDe, entities.PosicaoEstoque filtroAte, List<entities.PosicaoEstoque> filtroEm)
        {
            List<entities.PosicaoEstoque> result = _data.PosicaoEstoque.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            
            return result;
        }

        public List<entities.PosicaoEstoque> GetAll(entities.PosicaoEstoque filtro
            , entities.PosicaoEstoque filtroDe, entities.PosicaoEstoque filtroAte, List<entities.PosicaoEstoque> filtroEm
            , string sortExpression, int skip, int take)
        {
            List<entities.PosicaoEstoque> result = _data.PosicaoEstoque.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            
            return result;
        }

        public int Count(entities.PosicaoEstoque filtro
            , entities.PosicaoEstoque filtroDe, entities.PosicaoEstoque filtroAte, List<entities.PosicaoEstoque> filtroEm)
        {
            int result = _data.PosicaoEstoque.Count(filtro, filtroDe, filtroAte, filtroEm);
            
            return result;
        }

        public List<entities.PosicaoEstoque> GetAll(entities.PosicaoEstoque filtro)
        {
            List<entities.PosicaoEstoque> result = GetAll(filtro, null, null, null);
            
            return result;
        }

        public List<entities.PosicaoEstoque> GetAll(entities.PosicaoEstoque filtro
            , string sortExpression, int skip, int take)
        {
            List<entities.PosicaoEstoque> result = GetAll(filtro, null, null, null, sortExpression, skip, take);
            
            return result;
        }

        public int Count(entities.PosicaoEstoque filtro)
        {
            int result = Count(filtro, null, null, null);

            return result;
        }

        /// <summary>
        /// Returns rows as name-to-value dictionaries instead of entities. expressoes,
        /// agrupamentos, ordem and contendo are string arrays handed unchanged to the data layer,
        /// which decides how they shape the grouped query.
        /// </summary>
        public List<Dictionary<String, Object>> GroupAll(entities.PosicaoEstoque filtro
            , entities.PosicaoEstoque filtroDe, entities.PosicaoEstoque filtroAte, List<entities.PosicaoEstoque> filtroEm
            , String[] expressoes, String[] agrupamentos, String[] ordem, string[] contendo)
        {
            List<Dictionary<String, Object>> result = _data.PosicaoEstoque.GroupAll(filtro, filtroDe, filtroAte, filtroEm
                , expressoes, agrupamentos, ordem, contendo);

            return result;
        }

        /// <summary>
        /// Grouping without range or list filters: filtroDe, filtroAte and filtroEm are passed as
        /// null.
        /// </summary>
        public List<Dictionary<String, Object>> GroupAll(entities.PosicaoEstoque filtro
            , String[] expressoes, String[] agrupamentos, String[] ordem, string[] contendo)
        {
            List<Dictionary<String, Object>> result = GroupAll(filtro, null, null, null
                , expressoes, agrupamentos, ordem, contendo);

            return result;
        }
        #endregion

        /// <summary>
        /// Returns the data layer's item in place of the argument, so callers should use the return
        /// value.
        /// </summary>
        public entities.PosicaoEstoque Save(entities.PosicaoEstoque item)
        {
            item = _data.PosicaoEstoque.Save(item);
            
            return item;
        }
 
        public void Delete(Guid id)
        {
            _data.PosicaoEstoque.Delete(id);
        }
    }
}

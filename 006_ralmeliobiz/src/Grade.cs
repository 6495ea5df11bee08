/*
 * Business-layer wrappers for grades and their positions. Each Grade call builds a fresh
 * data-layer Grade carrying this object's Credentials, forwards its arguments and returns the
 * result unchanged. Get is the exception on reads: it also loads the grade's positions and orders
 * them. Save is the exception on writes: it validates and fills defaults through Prepare before
 * storing. Posicao handles single positions through one data object kept in a field; when Grade
 * builds it, that object is the Grade's own. PrepareNew appends a blank position to a grade in
 * memory without storing anything.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ralmelio.biz
{
    public class Grade : Base
    {
        /// <summary>
        /// Data object passed in at construction and handed on to the Posicao helper, so both hold
        /// the same instance.
        /// </summary>
        ralmelio.data.Grade _data;

        public Grade(ralmelio.data.Grade data)
        {
            _data = data;
            // Posicao shares _data, so position calls made through Grade.Posicao go through this
            // instance's Posicao member.
            Posicao = new Posicao(_data);
        }

        /// <summary>
        /// Chains to the main constructor with a newly created data-layer Grade.
        /// </summary>
        public Grade() : this(new ralmelio.data.Grade()) { }

        public ralmelio.entities.Grade Get(Guid id)
        {
            // A new data object per call picks up Credentials as they are at call time.
            var data = new ralmelio.data.Grade() { Credentials = this.Credentials };
            var result = data.Get(id);
            // Positions are loaded only when the grade exists; an unknown id returns null with no
            // second query.
            if (result != null)
            {
                // The filter is a Posicao whose Grade holds only this grade's ID, and the three
                // nulls leave the other filters off. Positions are then sorted by the integer that
                // ToInt32(0) gives for Codigo, not by the text of Codigo.
                result.Posicoes = data.Posicao.GetAll(new entities.Posicao() { Grade = new entities.Grade() { ID = result.ID } }, null, null, null).OrderBy(a => a.Codigo.ToInt32(0)).ToList();
            }
            return result;
        }

        public List<ralmelio.entities.Grade> GetAll(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm)
        {
            var data = new ralmelio.data.Grade() { Credentials = this.Credentials };
            var result = data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<ralmelio.entities.Grade> GetAll(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.Grade() { Credentials = this.Credentials };
            var result = data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.Grade filtro, ralmelio.entities.Grade filtroDe, ralmelio.entities.Grade filtroAte, List<ralmelio.entities.Grade> filtroEm)
        {
            var data = new ralmelio.data.Grade() { Credentials = this.Credentials };
            var result = data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        /// <summary>
        /// Passes null for filtroDe, filtroAte and filtroEm to the full overload.
        /// </summary>
        public List<ralmelio.entities.Grade> GetAll(string chaves, ralmelio.entities.Grade filtro)
        {
            return GetAll(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// Same as above, but keeps sortExpression, skip and take.
        /// </summary>
        public List<ralmelio.entities.Grade> GetAll(string chaves, ralmelio.entities.Grade filtro, string sortExpression, int skip, int take)
        {
            return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Counts with the same null extra filters as the short GetAll.
        /// </summary>
        public int Count(string chaves, ralmelio.entities.Grade filtro)
        {
            return Count(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// Validates and normalizes the item in place and returns the same reference. A blank Nome
        /// throws BusinessException, a null Ativo becomes true, and null Posicoes becomes an empty
        /// list. Positions are checked only when the list already existed, and one blank position
        /// name rejects the whole grade.
        /// </summary>
        public ralmelio.entities.Grade Prepare(ralmelio.entities.Grade item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome da grade deve ser preenchido.");

            if (!item.Ativo.HasValue)
                item.Ativo = true;

            if (item.Posicoes == null)
                item.Posicoes = new List<ralmelio.entities.Posicao>();
            else
            {
                foreach (var posicao in item.Posicoes)
                {
                    if (string.IsNullOrWhiteSpace(posicao.Nome))
                        throw new BusinessException("É necessário inserir o nome em todas as posições.");
                }
            }

            return item;
        }

        public ralmelio.entities.Grade Save(ralmelio.entities.Grade item)
        {
            var data = new ralmelio.data.Grade() { Credentials = this.Credentials };
            // Prepare runs first, so a grade that fails validation throws before the data layer is
            // reached.
            item = Prepare(item);
            item = data.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            var data = new ralmelio.data.Grade() { Credentials = this.Credentials };
            data.Delete(id);
        }

        /// <summary>
        /// The constructors set this to a Posicao that shares _data; the public setter lets callers
        /// replace it.
        /// </summary>
        public Posicao Posicao { get; set; }
    }

    public class Posicao : Base
    {
        /// <summary>
        /// Every position call below goes through the Posicao member of this one data object.
        /// </summary>
        ralmelio.data.Grade _data;

        public Posicao(ralmelio.data.Grade data)
        {
            _data = data;
        }

        public Posicao() : this(new ralmelio.data.Grade()) { }

        public ralmelio.entities.Posicao Get(Guid id)
        {
            var result = _data.Posicao.Get(id);
            return result;
        }

        public List<ralmelio.entities.Posicao> GetAll(ralmelio.entities.Posicao filtro, ralmelio.entities.Posicao filtroDe, ralmelio.entities.Posicao filtroAte, List<ralmelio.entities.Posicao> filtroEm)
        {
            var result = _data.Posicao.GetAll(filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<ralmelio.entities.Posicao> GetAll(ralmelio.entities.Posicao filtro, ralmelio.entities.Posicao filtroDe, ralmelio.entities.Posicao filtroAte, List<ralmelio.entities.Posicao> filtroEm, string sortExpression, int skip, int take)
        {
            var result = _data.Posicao.GetAll(filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }

        public int Count(ralmelio.entities.Posicao filtro, ralmelio.entities.Posicao filtroDe, ralmelio.entities.Posicao filtroAte, List<ralmelio.entities.Posicao> filtroEm)
        {
            var result = _data.Posicao.Count(filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<ralmelio.entities.Posicao> GetAll(ralmelio.entities.Posicao filtro)
        {
            return GetAll(filtro, null, null, null);
        }

        public List<ralmelio.entities.Posicao> GetAll(ralmelio.entities.Posicao filtro, string sortExpression, int skip, int take)
        {
            return GetAll(filtro, null, null, null, sortExpression, skip, take);
        }

        public int Count(ralmelio.entities.Posicao filtro)
        {
            return Count(filtro, null, null, null);
        }

        /// <summary>
        /// Adds an unsaved blank position to the grade in memory and returns the same grade. Codigo
        /// is the list size before the add plus one, so with three positions the new one gets "4".
        /// The new position also gets a fresh ID, an empty Nome, Ativa true and a Grade reference
        /// holding only item.ID. Its empty Nome fails Grade.Prepare until it is filled in.
        /// </summary>
        public ralmelio.entities.Grade PrepareNew(ralmelio.entities.Grade item)
        {
            if (item.Posicoes == null)
                item.Posicoes = new List<ralmelio.entities.Posicao>();

            item.Posicoes.Add(new ralmelio.entities.Posicao()
            {
                ID = Guid.NewGuid(),
                Codigo = (item.Posicoes.Count() + 1).ToString(),
                Nome = "",
                Grade = new ralmelio.entities.Grade { ID = item.ID },
                Ativa = true,
                Deleted = false,
            });
            return item;
        }

        /// <summary>
        /// Returns the item unchanged; Save still routes every position through it before storing.
        /// </summary>
        public ralmelio.entities.Posicao Prepare(ralmelio.entities.Posicao item)
        {
            return item;
        }

        public ralmelio.entities.Posicao Save(ralmelio.entities.Posicao item)
        {
            item = Prepare(item);
            item = _data.Posicao.Save(item);
            return item;
        }

        public void Delete(Guid id)
        {
            _data.Posicao.Delete(id);
        }
    }
}

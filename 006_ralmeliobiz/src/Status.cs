/*
 * Looks up classes and manages their statuses. Classe reads through static members of data.Classe
 * and searches with a case-insensitive substring test over several text fields. Its Status
 * property is a ClasseStatus built on the same data.Classe instance, which passes status reads,
 * counts, saves and deletes to that instance's Status store. Save runs Prepare before storing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;
using ralmelio.entities;

namespace ralmelio.biz
{
    public class Classe : Base
    {
        #region Data Members

        private data.Classe _data;

        #endregion

        #region Constructors

        public Classe(data.Classe data)
        {
            _data = data;
            // The status object shares this instance's data object instead of creating its own.
            Status = new ClasseStatus(_data);
        }

        public Classe()
            : this(new data.Classe())
        {
        }

        #endregion

        #region Data Access Methods

        /// <summary>
        /// Reads through the static data.Classe.Get, not through _data.
        /// </summary>
        public entities.Classe Get(Guid id)
        {
            var entity = data.Classe.Get(id);
            return entity;
        }
        /// <summary>
        /// Resolves a class name to its ID through the static data.Classe.Get overload.
        /// </summary>
        public Guid Get(string nome)
        {
            return data.Classe.Get(nome);
        }

        public List<entities.Classe> GetAll(string chaves, entities.Classe filtro)
        {
            // A null search becomes empty, and every string contains the empty string, so a null
            // or empty search returns all classes.
            chaves = chaves ?? string.Empty;
            // The four fields are joined without a separator before the test, so a match may span
            // two fields, and null fields count as empty in the join. Example: 'MAT' matches a
            // Nome of 'Matematica'.
            var entities = data.Classe.All.Where(a =>
                                            (a.Nome + a.NomeCompleto + a.Titulo + a.Descricao).ToLower()
                                            .Contains(chaves.ToLower()))
                                            .ToList();
            return entities;
        }

        #endregion

        public ClasseStatus Status
        {
            get; set;
        }
    }

    public class ClasseStatus : Base
    {
        #region Data Members

        private data.Classe _data;

        #endregion

        #region Constructors

        public ClasseStatus(data.Classe data)
        {
            _data = data;
        }

        public ClasseStatus()
            : this(new data.Classe())
        {
        }

        #endregion

        #region Data Access Methods

        public entities.ClasseStatus Get(Guid id)
        {
            var entity = _data.Status.Get(id);
            return entity;
        }

        public List<entities.ClasseStatus> GetAll(string chaves, entities.ClasseStatus filtro)
        {
            var entities = _data.Status.GetAll(chaves, filtro);
            return entities;
        }

        public List<entities.ClasseStatus> GetAll(string chaves, entities.ClasseStatus filtro, string sortExpression, int skip, int take)
        {
            var entities = _data.Status.GetAll(chaves, filtro, sortExpression, skip, take);
            return entities;
        }

        public int Count(string chaves, entities.ClasseStatus filtro)
        {
            var count = _data.Status.Count(chaves, filtro);
            return count;
        }

        #endregion

        public entities.Classe PrepareNew(entities.Classe classe)
        {
            var novo = new entities.ClasseStatus
            {
                ID = Guid.NewGuid(),
                Classe = new entities.Classe { ID = classe.ID, Nome = classe.Nome },
                PrevisaoConclusao = 0,
                StatusMestre = default(ClasseStatusMestre),
                Deleted = false
            };
            return classe;
        }

        public entities.ClasseStatus Prepare(entities.ClasseStatus item)
        {
            return item;
        }

        /// <summary>
        /// Routes the status through Prepare, which returns it unchanged, then returns the data
        /// layer's result rather than the argument.
        /// </summary>
        public entities.ClasseStatus Save(entities.ClasseStatus item)
        {
            item = Prepare(item);
            item = _data.Status.Save(item);

            return item;
        }

        public void Delete(Guid id)
        {
            _data.Status.Delete(id);
        }
    }
}

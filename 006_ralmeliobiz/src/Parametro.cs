/*
 * Business facade for named parameters. Every call is forwarded to the Parametro member of a
 * data-layer Config. When the instance is built by the Config business object it shares that
 * object's data instance. Parameters can be read and written as entities or by name, and each name
 * can also hold a separate extended property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.data;

namespace ralmelio.biz
{
    public class Parametro : Base
    {
        private ralmelio.data.Config _data;

        public Parametro(ralmelio.data.Config data)
        {
            _data = data;
        }

        public Parametro()
            : this(new ralmelio.data.Config())
        {
        }

        public List<ralmelio.entities.Parametro> GetAll(string chaves, ralmelio.entities.Parametro filtro)
        {
            return _data.Parametro.GetAll(chaves, filtro);
        }

        public List<ralmelio.entities.Parametro> GetAll(string chaves, ralmelio.entities.Parametro filtro, string sortExpression, int skip, int take)
        {
            return _data.Parametro.GetAll(chaves, filtro, sortExpression, skip, take);
        }

        public int Count (string chaves, ralmelio.entities.Parametro filtro)
        {
            return _data.Parametro.Count(chaves, filtro);
        }

        /// <summary>
        /// The value comes back as object, so the caller must convert it to the expected type.
        /// </summary>
        public object GetValor(string nome)
        {
            return _data.Parametro.GetValor(nome);
        }

        public string GetExtendedProperty(string nome)
        {
            return _data.Parametro.GetExtendedProperty(nome);
        }

        /// <summary>
        /// Forwarded without arguments or a result to the data layer's CheckAll.
        /// </summary>
        public void CheckAll()
        {
            _data.Parametro.CheckAll();
        }

        /// <summary>
        /// Saves a whole parameter entity and returns what the data layer gives back.
        /// </summary>
        public ralmelio.entities.Parametro Save(ralmelio.entities.Parametro item)
        {
            item = _data.Parametro.Save(item);

            return item;
        }

        /// <summary>
        /// Writes a single value by parameter name and returns nothing, unlike the entity overload.
        /// </summary>
        public void Save(string nome, object valor)
        {
            _data.Parametro.Save(nome, valor);
        }

        /// <summary>
        /// Writes the extended property for the named parameter, which is stored apart from its
        /// value.
        /// </summary>
        public void SetExtendedProperty(string nome, object valor)
        {
            _data.Parametro.SetExtendedProperty(nome, valor);
        }
    }
}

/*
 * Business access to store parameters (ParametroLoja) through a data-layer ParametroLoja that the
 * constructor always creates. There is no constructor that takes an existing data object, so
 * nothing is shared with other business objects.
 */
using System;
using System.Collections.Generic;

namespace ralmelio.biz
{
    public class ParametroLoja : Base
    {
        private ralmelio.data.ParametroLoja _data;

        public ParametroLoja()
        {
            _data = new ralmelio.data.ParametroLoja();
        }

        public List<ralmelio.entities.ParametroLoja> GetAll(string chaves, ralmelio.entities.ParametroLoja filtro)
        {
            return _data.GetAll(chaves, filtro);
        }
        /// <summary>
        /// Reads through the data layer's GetConfigLoja rather than GetAll.
        /// </summary>
        public List <ralmelio.entities.ParametroLoja> GetAllLoja(string chaves, ralmelio.entities.ParametroLoja filtro)
        {
            return _data.GetConfigLoja(chaves, filtro);
        }

        /// <summary>
        /// Saves a value keyed by the parameter's Guid rather than by its name.
        /// </summary>
        public void Save(Guid parameterID, object valor)
        {
            _data.Save(parameterID, valor);
        }
    }
}

using System.Collections.Generic;

namespace ralmelio.biz
{
    /// <summary>
    /// Estados (unidades da federação); somente consulta.
    /// </summary>
    public class Estado : ralmelio.biz.Base
    {
        public List<ralmelio.entities.Estado> GetAll(string chaves, ralmelio.entities.Estado filtro)
        {
            var data = new ralmelio.data.Estado() { Credentials = this.Credentials };
            var lista = data.GetAll(chaves, filtro);
            return lista;
        }
    }
}

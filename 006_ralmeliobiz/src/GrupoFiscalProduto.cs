/*
 * Business access to fiscal product groups. Only the full-filter GetAll and Count overloads build
 * a fresh data-layer object with this object's Credentials; they forward every argument to it. The
 * shorter overloads call those with null for filtroDe, filtroAte and filtroEm. No method here
 * writes, so there is no Save, Delete or Prepare.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ralmelio.biz
{
    public class GrupoFiscalProduto : Base
    {
        public ralmelio.entities.GrupoFiscalProduto Get(Guid id)
        {
            // Returns whatever the data layer gives for the id, including null, unchanged.
            var data = new ralmelio.data.GrupoFiscalProduto() { Credentials = this.Credentials };
            var result = data.Get(id);
            return result;
        }

        public List<ralmelio.entities.GrupoFiscalProduto> GetAll(string chaves, ralmelio.entities.GrupoFiscalProduto filtro)
        {
            // Fills the three extra filters with null and delegates to the five-argument overload
            // below.
            var result = GetAll(chaves, filtro, null, null, null);
            return result;
        }

        public List<ralmelio.entities.GrupoFiscalProduto> GetAll(string chaves, ralmelio.entities.GrupoFiscalProduto filtro, string sortExpression, int skip, int take)
        {
            // Same null filling, passing sortExpression, skip and take through to the
            // eight-argument overload.
            var result = GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.GrupoFiscalProduto filtro)
        {
            // Counts with filtroDe, filtroAte and filtroEm set to null, matching the short GetAll.
            var result = Count(chaves, filtro, null, null, null);
            return result;
        }

        public List<ralmelio.entities.GrupoFiscalProduto> GetAll(string chaves, ralmelio.entities.GrupoFiscalProduto filtro, ralmelio.entities.GrupoFiscalProduto filtroDe, ralmelio.entities.GrupoFiscalProduto filtroAte, List<ralmelio.entities.GrupoFiscalProduto> filtroEm)
        {
            // Only here and in the two overloads below does a data object get created; the shorter
            // overloads reach the data layer through them.
            var data = new ralmelio.data.GrupoFiscalProduto() { Credentials = this.Credentials };
            var result = data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }

        public List<ralmelio.entities.GrupoFiscalProduto> GetAll(string chaves, ralmelio.entities.GrupoFiscalProduto filtro, ralmelio.entities.GrupoFiscalProduto filtroDe, ralmelio.entities.GrupoFiscalProduto filtroAte, List<ralmelio.entities.GrupoFiscalProduto> filtroEm, string sortExpression, int skip, int take)
        {
            var data = new ralmelio.data.GrupoFiscalProduto() { Credentials = this.Credentials };
            var result = data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);
            return result;
        }

        public int Count(string chaves, ralmelio.entities.GrupoFiscalProduto filtro, ralmelio.entities.GrupoFiscalProduto filtroDe, ralmelio.entities.GrupoFiscalProduto filtroAte, List<ralmelio.entities.GrupoFiscalProduto> filtroEm)
        {
            // Accepts the same filters as GetAll, without sortExpression, skip and take.
            var data = new ralmelio.data.GrupoFiscalProduto() { Credentials = this.Credentials };
            var result = data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);
            return result;
        }
    }
}

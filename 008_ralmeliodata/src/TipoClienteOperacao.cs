using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Links a sale operation (OperacaoVenda) to a customer type (TipoCliente) with a discount
    /// percentage. Reads come from COperacaoVendaTipoClientePermitido, and saves use the name
    /// passed to base.
    /// </summary>
    public class TipoClienteOperacao : Base<entities.TipoClienteOperacao>
    {
        public TipoClienteOperacao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("SalePresetCustomerTypeAllowed", commandBuilder, syncTaskProvider)
        {
        }

        public TipoClienteOperacao()
            : base("SalePresetCustomerTypeAllowed")
        {
        }

        protected override string GetQuery()
        {
            // The nolock hint reads without taking shared locks, so results may include
            // uncommitted rows.
            string query = "\r\n                select * \r\n                    from [COperacaoVendaTipoClientePermitido] a (nolock)\r\n                    ";
            return query;
        }

        protected override List<entities.TipoClienteOperacao> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.TipoClienteOperacao> result = (from item in data
                                                            select new entities.TipoClienteOperacao()
                                                            {
                                                                // The Dictionary indexer throws KeyNotFoundException
                                                                // if the result set lacks the column. Calling
                                                                // ToString on a null value throws, so every column
                                                                // read this way must be present and non-null.
                                                                ID = item["ID"].ToGuid(),
                                                                OperacaoVenda = new entities.OperacaoVenda()
                                                                {
                                                                    ID = item["OperacaoVenda.ID"].ToGuid(),
                                                                    Codigo = item["OperacaoVenda.Codigo"].ToString(),
                                                                    Nome = item["OperacaoVenda.Nome"].ToString(),
                                                                },
                                                                TipoCliente = new entities.TipoCliente
                                                                {
                                                                    ID = item["TipoCliente.ID"].ToGuid(),
                                                                    Codigo = item["TipoCliente.Codigo"].ToString(),
                                                                    Nome = item["TipoCliente.Nome"].ToString(),
                                                                },
                                                                PercentualDesconto = item.GetValue("PercentualDesconto").ToSingle()
                                                            }).ToList();
            return result;
        }

        public string QueryAll(entities.TipoClienteOperacao filtro, entities.TipoClienteOperacao filtroDe, entities.TipoClienteOperacao filtroAte, List<entities.TipoClienteOperacao> filtroEm)
        {
            string query = this.Query;
            string filter = string.Empty;
            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    filter += string.Format(" and ID = '{0}'", filtro.ID);
                if (filtro.OperacaoVenda != null)
                {
                    if (filtro.OperacaoVenda.ID.ToHasValue())
                        filter += string.Format(" and [OperacaoVenda.ID] = '{0}'", filtro.OperacaoVenda.ID);
                    // There is no wildcard here, so Codigo matches exactly unless the caller puts
                    // wildcards in it. Nome below gets a trailing % and so matches by prefix.
                    if (filtro.OperacaoVenda.Codigo.ToHasValue())
                        filter = filter + " and [OperacaoVenda.Codigo] like '" + filtro.OperacaoVenda.Codigo.ToSqlString() + "'";
                    if (filtro.OperacaoVenda.Nome.ToHasValue())
                        filter = filter + " and [OperacaoVenda.Nome] like '" + filtro.OperacaoVenda.Nome.ToSqlString() + "%'";
                }
                if (filtro.TipoCliente != null)
                {
                    if (filtro.TipoCliente.ID.ToHasValue())
                        filter += string.Format(" and [TipoCliente.ID] = '{0}'", filtro.TipoCliente.ID);
                    if (filtro.TipoCliente.Codigo.ToHasValue())
                        filter = filter + " and [TipoCliente.Codigo] like '" + filtro.TipoCliente.Codigo.ToSqlString() + "'";
                    if (filtro.TipoCliente.Nome.ToHasValue())
                        filter = filter + " and [TipoCliente.Nome] like '" + filtro.TipoCliente.Nome.ToSqlString() + "%'";
                }
            }
            if (filtroDe != null)
            {
            }
            if (filtroAte != null)
            {
            }
            if (filtroEm != null)
            {
            }
            // The base query is wrapped as a subquery, so the filters name its output columns,
            // including the dotted ones such as [OperacaoVenda.ID]. When no filter is set, the
            // base query is returned unchanged.
            if (filter.ToHasValue())
                query = "select * from (" + query + ") sw where " + filter.Substring(5);
            return query;
        }

        public virtual List<entities.TipoClienteOperacao> GetAll(entities.TipoClienteOperacao filtro, entities.TipoClienteOperacao filtroDe, entities.TipoClienteOperacao filtroAte, List<entities.TipoClienteOperacao> filtroEm)
        {
            string query = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(query);
            var result = this.ConvertData(data);
            return result;
        }

        public virtual List<entities.TipoClienteOperacao> GetAll(entities.TipoClienteOperacao filtro, entities.TipoClienteOperacao filtroDe, entities.TipoClienteOperacao filtroAte, List<entities.TipoClienteOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            string query = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            // Sorting, skip and take are applied by ExecuteReader on top of the filtered query.
            // Filters are always built before paging.
            var data = this.Command.ExecuteReader(query, sortExpression, skip, take);
            var result = this.ConvertData(data);
            return result;
        }

        public virtual int Count(entities.TipoClienteOperacao filtro, entities.TipoClienteOperacao filtroDe, entities.TipoClienteOperacao filtroAte, List<entities.TipoClienteOperacao> filtroEm)
        {
            // The count runs over the same filtered query that GetAll uses, so paging totals agree
            // with the rows returned.
            string query = "select count(0) from (" + this.QueryAll(filtro, filtroDe, filtroAte, filtroEm) + ") sc";
            var result = this.Command.ExecuteScalar(query).ToInt32();
            return result;
        }

        public override entities.TipoClienteOperacao Save(entities.TipoClienteOperacao item)
        {
            return base.Save(item);
        }

        public override void BuildSaveCommand(entities.TipoClienteOperacao entity)
        {
            // The base class runs first, then this table fragment is added under TableName with
            // the current ChangeKind.
            base.BuildSaveCommand(entity);
            TableCommandFragmentGenerator table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            // A null discount is written as 0, not NULL.
            table.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto.GetValueOrDefault());
            // When OperacaoVenda is null, SalePresetID is left out of the command entirely instead
            // of being set.
            if (entity.OperacaoVenda != null)
            {
                table.DataQuery.AddColumnItem("SalePresetID", entity.OperacaoVenda.ID.ToNullIfEmpty());
            }
            // When TipoCliente is null, CustomerTypeID is left out of the command.
            if (entity.TipoCliente != null)
            {
                table.DataQuery.AddColumnItem("CustomerTypeID", entity.TipoCliente.ID.ToNullIfEmpty());
            }
            // The where item pins the command to the single row with this ID, the same value
            // marked as the primary key above.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }

    /// <summary>
    /// Links a sale operation to a branch (Filial, identified through its Empresa) with a discount
    /// percentage. Reads come from COperacaoVendaFilialPermitida.
    /// </summary>
    public class FilialOperacao : Base<entities.FilialOperacao>
    {
        public FilialOperacao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base("SalePresetBusinessUnitAllowed", commandBuilder, syncTaskProvider)
        {
        }

        public FilialOperacao()
            : base("SalePresetBusinessUnitAllowed")
        {
        }

        protected override string GetQuery()
        {
            // The nolock hint reads without taking shared locks, so results may include
            // uncommitted rows.
            string query = "\r\n                select * \r\n                    from [COperacaoVendaFilialPermitida] a (nolock)\r\n                    ";
            return query;
        }

        protected override List<entities.FilialOperacao> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.FilialOperacao> result = (from item in data
                                                            select new entities.FilialOperacao()
                                                            {
                                                                ID = item.GetValue("ID").ToGuid(),
                                                                OperacaoVenda = new entities.OperacaoVenda()
                                                                {
                                                                    ID = item.GetValue("OperacaoVenda.ID").ToGuid(),
                                                                    Codigo = item.GetValue("OperacaoVenda.Codigo").ToString(),
                                                                    Nome = item.GetValue("OperacaoVenda.Nome").ToString(),
                                                                },
                                                                Filial = new entities.Filial()
                                                                {
                                                                    Empresa = new entities.Empresa()
                                                                    {
                                                                        ID = item.GetValue("Filial.Empresa.ID").ToGuid(),
                                                                        Codigo = item.GetValue("Filial.Empresa.Codigo").ToString(),
                                                                        Nome = item.GetValue("Filial.Empresa.Nome").ToString(),
                                                                        CNPJ = item.GetValue("Filial.Empresa.CNPJ").ToString(),
                                                                    },
                                                                    CodigoLoja = item.GetValue("Filial.CodigoLoja").ToString(),
                                                                },
                                                                PercentualDesconto = item.GetValue("PercentualDesconto").ToSingle()
                                                            }).ToList();
            return result;
        }

        public string QueryAll(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm)
        {
            string query = this.Query;
            string filter = string.Empty;
            if (filtro != null)
            {
                if (filtro.ID.ToHasValue())
                    filter += string.Format(" and ID = '{0}'", filtro.ID);
                if (filtro.OperacaoVenda != null)
                {
                    if (filtro.OperacaoVenda.ID.ToHasValue())
                        filter += string.Format(" and [OperacaoVenda.ID] = '{0}'", filtro.OperacaoVenda.ID);
                    // Codigo, CNPJ and CodigoLoja compare without an added wildcard. Only the Nome
                    // fields get a trailing % for prefix matching.
                    if (filtro.OperacaoVenda.Codigo.ToHasValue())
                        filter = filter + " and [OperacaoVenda.Codigo] like '" + filtro.OperacaoVenda.Codigo.ToSqlString() + "'";
                    if (filtro.OperacaoVenda.Nome.ToHasValue())
                        filter = filter + " and [OperacaoVenda.Nome] like '" + filtro.OperacaoVenda.Nome.ToSqlString() + "%'";
                }
                if (filtro.Filial != null)
                {
                    if (filtro.Filial.Empresa != null)
                    { 
                        if (filtro.Filial.Empresa.ID.ToHasValue())
                            filter += string.Format(" and [Filial.Empresa.ID] = '{0}'", filtro.Filial.Empresa.ID);
                        if (filtro.Filial.Empresa.Codigo.ToHasValue())
                            filter = filter + " and [Filial.Empresa.Codigo] like '" + filtro.Filial.Empresa.Codigo.ToSqlString() + "'";
                        if (filtro.Filial.Empresa.Nome.ToHasValue())
                            filter = filter + " and [Filial.Empresa.Nome] like '" + filtro.Filial.Empresa.Nome.ToSqlString() + "%'";
                        if (filtro.Filial.Empresa.CNPJ.ToHasValue())
                            filter = filter + " and [Filial.Empresa.CNPJ] like '" + filtro.Filial.Empresa.CNPJ.ToSqlString() + "'";
                    }
                    if (filtro.Filial.CodigoLoja.ToHasValue())
                        filter = filter + " and [Filial.CodigoLoja] like '" + filtro.Filial.CodigoLoja.ToSqlString() + "'";
                }
            }
            if (filtroDe != null)
            {
            }
            if (filtroAte != null)
            {
            }
            if (filtroEm != null)
            {
            }
            if (filter.ToHasValue())
                query = "select * from (" + query + ") sw where " + filter.Substring(5);
            return query;
        }

        public virtual List<entities.FilialOperacao> GetAll(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm)
        {
            string query = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(query);
            var result = this.ConvertData(data);
            return result;
        }

        public virtual List<entities.FilialOperacao> GetAll(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm, string sortExpression, int skip, int take)
        {
            string query = this.QueryAll(filtro, filtroDe, filtroAte, filtroEm);
            var data = this.Command.ExecuteReader(query, sortExpression, skip, take);
            var result = this.ConvertData(data);
            return result;
        }

        public virtual int Count(entities.FilialOperacao filtro, entities.FilialOperacao filtroDe, entities.FilialOperacao filtroAte, List<entities.FilialOperacao> filtroEm)
        {
            string query = "select count(0) from (" + this.QueryAll(filtro, filtroDe, filtroAte, filtroEm) + ") sc";
            var result = this.Command.ExecuteScalar(query).ToInt32();
            return result;
        }

        public override entities.FilialOperacao Save(entities.FilialOperacao item)
        {
            return base.Save(item);
        }

        public override void BuildSaveCommand(entities.FilialOperacao entity)
        {
            base.BuildSaveCommand(entity);
            TableCommandFragmentGenerator table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            table.DataQuery.AddColumnItem("DiscountRate", entity.PercentualDesconto.GetValueOrDefault());
            if (entity.OperacaoVenda != null)
            {
                table.DataQuery.AddColumnItem("SalePresetID", entity.OperacaoVenda.ID.ToNullIfEmpty());
            }
            // The ?. operator covers both a null Filial and a null Empresa. In either case
            // BusinessUnitID is omitted, and CodigoLoja is never written.
            if (entity.Filial?.Empresa != null)
            {
                table.DataQuery.AddColumnItem("BusinessUnitID", entity.Filial.Empresa.ID.ToNullIfEmpty());
            }
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
    }

    /// <summary>
    /// Fiscal document series (EspecieSerie). It is filtered by a free-text key and by the Ativo
    /// flag, and reads are scoped by Credentials.
    /// </summary>
    public class EspecieSerie : BaseObject<entities.EspecieSerie>
    {
        public EspecieSerie(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.EspecieSerie)
        {
        }

        public EspecieSerie()
            : base(Classe.Default.EspecieSerie)
        {
        }

        protected override string GetQuery()
        {
            // Only rows whose ID appears in dbo.GetItem's result for this.Credentials are
            // returned. Every query built on this.Query inherits that restriction.
            string query = string.Format(@"
                select a.*
                    from [CEspecieSerie] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", this.Credentials);
            return query;
        }

        protected override List<entities.EspecieSerie> ConvertData(List<Dictionary<string, object>> data)
        {
            List<entities.EspecieSerie> result = (from item in data
                                                      select new entities.EspecieSerie()
                                                      {
                                                          // The nullable text columns use ?. so a null value
                                                          // stays null. ID, Ativo and the date columns are
                                                          // converted directly.
                                                          ID = item["ID"].ToGuid(),
                                                          Codigo = item["Codigo"]?.ToString(),
                                                          Nome = item["Nome"]?.ToString(),
                                                          Descricao = item["Descricao"]?.ToString(),
                                                          Ativo = item["Ativo"].ToBoolean(),
                                                          CriadoEm = item["CriadoEm"].ToDateTime(),
                                                          CriadoPor = new entities.Usuario()
                                                          {
                                                              ID = item["CriadoPor.ID"].ToGuid()
                                                          },
                                                          ModificadoEm = item["ModificadoEm"].ToDateTime(),
                                                          ModificadoPor = new entities.Usuario()
                                                          {
                                                              ID = item["ModificadoPor.ID"].ToGuid()
                                                          },
                                                          NumeroModeloFiscal = item["NumeroModeloFiscal"]?.ToString(),
                                                          ChaveExterna = item["ChaveExterna"].ToString()
                                                      }).ToList();
            return result;
        }

        public string QueryAll(string chaves, bool? ativo)
        {
            string query = this.Query;
            string filter = string.Empty;
            // A null, empty or whitespace-only search adds no condition.
            if (!string.IsNullOrWhiteSpace(chaves))
                filter += string.Format(" and (Codigo + Nome + isnull(Descricao, '') + isnull(NumeroModeloFiscal, '') like '{0}')", chaves.ToSqlSearchKey());
            if (ativo.HasValue)
                filter += string.Format(" and Ativo = '{0}'", ativo);
            if (!string.IsNullOrWhiteSpace(filter))
                query = string.Format("select * from ({0}) as sw where {1}", query, filter.Substring(5));
            return query;
        }

        public override List<entities.EspecieSerie> GetAll(string sortExpression, int skip, int take)
        {
            // "ModificadoEm desc" is passed through ToDefault as the fallback order for the
            // unfiltered listing.
            return base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
        }

        public List<entities.EspecieSerie> GetAll(string chaves, bool? ativo)
        {
            string query = this.QueryAll(chaves, ativo);
            var data = this.Command.ExecuteReader(query);
            var result = this.ConvertData(data);
            return result;
        }

        public List<entities.EspecieSerie> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            string query = this.QueryAll(chaves, ativo);
            // This uses the same fallback order as the unfiltered GetAll, so filtered and
            // unfiltered pages sort alike.
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var result = this.ConvertData(data);
            return result;
        }

        public int Count(string chaves, bool? ativo)
        {
            string query = string.Format("select count(0) from ({0}) sc", this.QueryAll(chaves, ativo));
            var result = this.Command.ExecuteScalar(query).ToInt32();
            return result;
        }

        public override void BuildSaveCommand(entities.EspecieSerie entity)
        {
            base.BuildSaveCommand(entity);
            TableCommandFragmentGenerator table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, isPrimaryKey: true);
            // This table fragment carries only ID and ModelNumber. The other mapped fields are
            // read in ConvertData but not written here.
            table.DataQuery.AddColumnItem("ModelNumber", entity.NumeroModeloFiscal);
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }
	}
}

using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for entry/exit types in [CTipoEntradaSaida]. Reads are limited by Credentials,
    /// and saves add the type's own columns to the shared command builder.
    /// </summary>
    public class TipoEntradaSaida : BaseObject<entities.TipoEntradaSaida>
    {
        public TipoEntradaSaida(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.TipoEntradaSaida)
        {
        }

        public TipoEntradaSaida()
            : base(Classe.Default.TipoEntradaSaida)
        {
        }

        /// <summary>
        /// The inner join keeps only rows whose ID is returned by dbo.GetItem for the current
        /// Credentials. Every query built on this one, counts included, is limited the same way.
        /// </summary>
        protected override string GetQuery()
        {
            return string.Format(@"select a.*
                        from [CTipoEntradaSaida] a
                            join dbo.GetItem('{0}') ai on a.ID = ai.ID
                    ", Credentials);
        }

        /// <summary>
        /// TipoMovimentacao is read from the "Indicador" column. CriadoPor and ModificadoPor carry
        /// only their ID.
        /// </summary>
        protected override List<entities.TipoEntradaSaida> ConvertData(List<Dictionary<string, object>> data)
        {
            var l = data
                    .Select(item =>
                        new entities.TipoEntradaSaida()
                        {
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
                            NaturezaOperacaoEstadual = new entities.NaturezaOperacao()
                            {
                                Codigo = item["NaturezaOperacaoEstadual.Codigo"]?.ToString(),
                                ID = item["NaturezaOperacaoEstadual.ID"].ToGuid(),
                                Nome = item["NaturezaOperacaoEstadual.Nome"]?.ToString()
                            },
                            NaturezaOperacaoInterEstadual = new entities.NaturezaOperacao()
                            {
                                Codigo = item["NaturezaOperacaoInterEstadual.Codigo"]?.ToString(),
                                ID = item["NaturezaOperacaoInterEstadual.ID"].ToGuid(),
                                Nome = item["NaturezaOperacaoInterEstadual.Nome"]?.ToString()
                            },
                            TipoMovimentacao = item["Indicador"].ToEnum<IndicadorTipoMovimentacao>(),
                        })
                    .ToList();

            return l;
        }

        /// <summary>
        /// Only two filters are offered. A null ativo returns active and inactive rows alike.
        /// </summary>
        public string QueryAll(string chaves, bool? ativo)
        {
            var q = this.Query;

            var where = string.Empty;

            if (!string.IsNullOrWhiteSpace(chaves))
                where += string.Format(@" and (Codigo + Nome + isnull(Descricao, '') like '{0}')", chaves.ToSqlSearchKey());

            // The bool is written into the SQL as 'True' or 'False'.
            if (ativo.HasValue)
                where += string.Format(@" and Ativo = '{0}'", ativo);

            // Substring(5) removes the leading " and " of the first clause, so every clause added
            // above must start with it.
            if (!string.IsNullOrWhiteSpace(where))
                q = string.Format(@"select * from ({0}) as sw where {1}", q, where.Substring(5));

            return q;
        }

        public override List<entities.TipoEntradaSaida> GetAll(string sortExpression, int skip, int take)
        {
            // With no sort given, the most recently modified rows come first.
            return base.GetAll(sortExpression.ToDefault(@"ModificadoEm desc"), skip, take);
        }

        public List<entities.TipoEntradaSaida> GetAll(string chaves, bool? ativo)
        {
            var query = QueryAll(chaves, ativo);
            var data = this.Command.ExecuteReader(query);
            var l = ConvertData(data);
            return l;
        }

        public List<entities.TipoEntradaSaida> GetAll(string chaves, bool? ativo, string sortExpression, int skip, int take)
        {
            var query = QueryAll(chaves, ativo);
            var data = this.Command.ExecuteReader(query, sortExpression.ToDefault(@"ModificadoEm desc"), skip, take);
            var l = ConvertData(data);
            return l;
        }

        public int Count(string chaves, bool? ativo)
        {
            var query = string.Format(@"select count(0) from ({0}) sc", QueryAll(chaves, ativo));
            var count = this.Command.ExecuteScalar(query).ToInt32(0);
            return count;
        }

        /// <summary>
        /// The base call runs first. This method then adds this table's columns to the same command
        /// builder.
        /// </summary>
        public override void BuildSaveCommand(entities.TipoEntradaSaida entity)
        {
            base.BuildSaveCommand(entity);

            var fragTable = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            fragTable.DataQuery.AddColumnItem(@"ID", entity.ID, true);
            fragTable.DataQuery.AddColumnItem(@"Indicator", (int)entity.TipoMovimentacao);
            // An empty ID and a missing NaturezaOperacao both store NULL. A null object yields a
            // null ID, which is not equal to Guid.Empty and so passes through unchanged.
            fragTable.DataQuery.AddColumnItem(@"statetaxoperationid", entity.NaturezaOperacaoEstadual?.ID == Guid.Empty ? null : entity.NaturezaOperacaoEstadual?.ID);
            fragTable.DataQuery.AddColumnItem(@"InterstateTaxOperationID", entity.NaturezaOperacaoInterEstadual?.ID == Guid.Empty ? null : entity.NaturezaOperacaoInterEstadual?.ID);

            // The ID condition limits the write to this entity's own row.
            fragTable.DataQuery.AddWhereItem(new PairColumnValue(@"ID", entity.ID), Conditional.Equal);
        }
    }
}

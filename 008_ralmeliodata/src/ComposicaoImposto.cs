using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ralmelio.entities;
using static ralmelio.data.Classe;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for ComposticaoImposto. Rows are read from CComposicaoImposto, and saves write
    /// to TableName plus one TaxCompositionItem row per item.
    /// </summary>
    public class ComposicaoImposto : BaseObject<ComposticaoImposto>
    {
        private ItemComposicaoImposto _item;
        /// <summary>
        /// The item accessor is built from this object's CommandBuilder and SyncTaskProvider, which
        /// are read after the base constructor has run.
        /// </summary>
        public ComposicaoImposto(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Default.ComposicaoImposto)
        {
            _item = new ItemComposicaoImposto(CommandBuilder, SyncTaskProvider);
        }
        /// <summary>
        /// Same as above, but the CommandBuilder and SyncTaskProvider are whatever the base
        /// constructor with only the default set up.
        /// </summary>
        public ComposicaoImposto() : base(Default.ComposicaoImposto)
        {
            _item = new data.ItemComposicaoImposto(CommandBuilder, SyncTaskProvider);
        }
        /// <summary>
        /// Rows are limited to the IDs that dbo.GetItem returns for the current Credentials.
        /// QueryAll wraps this text, so its select list provides the dotted column names that the
        /// filters and ConvertData use.
        /// </summary>
        protected override string GetQuery()
        {
            return
                $@"
                select a.*
                    from [CComposicaoImposto] a 
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                ";
        }

        /// <summary>
        /// Builds one entity per row. Each dictionary key is the dotted path of the property it
        /// fills, and a missing key throws. The IBS/CBS classification reads the same Codigo and
        /// Descricao columns twice: once into Codigo/Descricao and once into
        /// ClassificacaoTributaria/DescricaoClassificacaoTributaria. BuildSaveCommand writes
        /// ClassificacaoTributaria back, so a loaded entity saves the same code. Itens is not
        /// filled here.
        /// </summary>
        protected override List<ComposticaoImposto> ConvertData(List<Dictionary<string, object>> data)
        {
            var itens = data.Select(item => new ComposticaoImposto
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },
                Vigencia = new Periodo()
                {
                    Inicio = item["Vigencia.Inicio"].ToDateTimeNullable(),
                    Termino = item["Vigencia.Termino"].ToDateTimeNullable()
                },
                Criterios = new ComposticaoImpostoCriterios()
                {
                    NaturezaOperacao = new entities.NaturezaOperacao()
                    {
                        ID = item["Criterios.NaturezaOperacao.ID"].ToGuid(),
                        GrupoFiscalOperacao = new entities.GrupoFiscalOperacao()
                        {
                            TipoMovimentacao = item["Criterios.NaturezaOperacao.GrupoFiscalOperacao.TipoMovimentacao"].ToEnum<IndicadorTipoMovimentacao>()
                        },
                        Codigo = item["Criterios.NaturezaOperacao.Codigo"].ToString(),
                        Nome =  item["Criterios.NaturezaOperacao.Nome"].ToString()
                    },
                    Filial = new Filial()
                    {
                        Empresa = new entities.Empresa()
                        {
                            ID = item["Criterios.Filial.Empresa.ID"].ToGuid(),
                            Codigo = item["Criterios.Filial.Empresa.Codigo"].ToString(),
                            Nome = item["Criterios.Filial.Empresa.Nome"].ToString()
                        }
                    },
                    CodigoFiscalOperacao = new entities.CodigoFiscalOperacao
                    {
                        ID = item["Criterios.CodigoFiscalOperacao.ID"].ToGuid(),
                        Codigo = item["Criterios.CodigoFiscalOperacao.Codigo"].ToString(),
                        Nome = item["Criterios.CodigoFiscalOperacao.Nome"].ToString()
                    },
                    GrupoFiscalProduto = new entities.GrupoFiscalProduto
                    {
                        ID = item["Criterios.GrupoFiscalProduto.ID"].ToGuid(),
                        Codigo = item["Criterios.GrupoFiscalProduto.Codigo"].ToString(),
                        Nome = item["Criterios.GrupoFiscalProduto.Nome"].ToString()
                    },
                    GrupoFiscalEmpresa = new entities.GrupoFiscalEmpresa
                    {
                        ID = item["Criterios.GrupoFiscalEmpresa.ID"].ToGuid(),
                        Codigo = item["Criterios.GrupoFiscalEmpresa.Codigo"].ToString(),
                        Nome = item["Criterios.GrupoFiscalEmpresa.Nome"].ToString(),
                    },
                    EstadoEmpresa = new entities.Estado
                    {
                        Sigla = item["Criterios.EstadoEmpresa.Sigla"].ToString()
                    },
                    EstadoFilial = new entities.Estado
                    {
                        Sigla = item["Criterios.EstadoFilial.Sigla"].ToString()
                    },
                    OrigemTributo = new entities.OrigemTributo
                    {
                        ID = item["Criterios.OrigemTributo.ID"].ToGuid(),
                        Codigo = item["Criterios.OrigemTributo.Codigo"].ToString(),
                        Nome = item["Criterios.OrigemTributo.Nome"].ToString()
                    },
                    Empresa = new entities.Empresa
                    {
                        ID = item["Criterios.Empresa.ID"].ToGuid(),
                        Codigo = item["Criterios.Empresa.Codigo"].ToString(),
                        Nome = item["Criterios.Empresa.Nome"].ToString()
                    },
                    Produto = new entities.Produto
                    {
                        ID = item["Criterios.Produto.ID"].ToGuid(),
                        Codigo = item["Criterios.Produto.Codigo"].ToString(),
                        Nome = item["Criterios.Produto.Nome"].ToString()
                    },
                    FaixaNCM = new FaixaCodigos
                    {
                        De = item["Criterios.FaixaNCM.De"].ToString(),
                        Ate = item["Criterios.FaixaNCM.Ate"].ToString()
                    },
                    GrupoComposicaoImposto = new entities.GrupoComposicaoImposto
                    {
                        ID = item["Criterios.GrupoComposicaoImposto.ID"].ToGuid(),
                        Codigo = item["Criterios.GrupoComposicaoImposto.Codigo"].ToString(),
                        Nome = item["Criterios.GrupoComposicaoImposto.Nome"].ToString()
                    }
                },
                Alteracao = new ComposicaoImpostoAlteracao
                {
                    SituacaoTributaria = new entities.SituacaoTributaria
                    {
                        ID = item["Alteracao.SituacaoTributaria.ID"].ToGuid(),
                        Codigo = item["Alteracao.SituacaoTributaria.Codigo"].ToString(),
                        Nome = item["Alteracao.SituacaoTributaria.Nome"].ToString()
                    },
                    CodigoFiscalOperacao = new entities.CodigoFiscalOperacao
                    {
                        ID = item["Alteracao.CodigoFiscalOperacao.ID"].ToGuid(),
                        Codigo = item["Alteracao.CodigoFiscalOperacao.Codigo"].ToString(),
                        Nome = item["Alteracao.CodigoFiscalOperacao.Nome"].ToString()
                    },
                    SituacaoTributariaIBSCBS = new entities.ClassificacaoTributariaIBSCBS
                    {
                        ID = item["Alteracao.SituacaoTributariaIBSCBS.ID"].ToGuid(),
                        Codigo = item["Alteracao.SituacaoTributariaIBSCBS.Codigo"].ToString(),
                        Descricao = item["Alteracao.SituacaoTributariaIBSCBS.Descricao"].ToString()
                    },
                    ClassificacaoTributariaIBSCBS = new entities.ClassificacaoTributariaIBSCBS
                    {
                        ID = item["Alteracao.ClassificacaoTributariaIBSCBS.ID"].ToGuid(),
                        Codigo = item["Alteracao.ClassificacaoTributariaIBSCBS.Codigo"].ToString(),
                        Descricao = item["Alteracao.ClassificacaoTributariaIBSCBS.Descricao"].ToString(),
                        ClassificacaoTributaria = item["Alteracao.ClassificacaoTributariaIBSCBS.Codigo"].ToString(),
                        DescricaoClassificacaoTributaria = item["Alteracao.ClassificacaoTributariaIBSCBS.Descricao"].ToString()
                    }
                }
            }).ToList();
            return itens;
        }
        /// <summary>
        /// Returns SQL text without running it. If chaves is blank and filtro is null, or nothing
        /// in filtro is set, the result is Query unchanged.
        /// </summary>
        public string QueryAll(string chaves, ComposticaoImposto filtro)
        {
            string query = Query;
            string filtroQuery = string.Empty;

            // The coalesce matters because Codigo + Nome + NULL gives NULL in SQL Server, so a row
            // with no Descricao could never match the search.
            if (!string.IsNullOrWhiteSpace(chaves)) filtroQuery += $" and (Codigo + Nome + coalesce(Descricao, '') like '{ chaves.ToSqlSearchKey() }')";

            if (filtro != null)
            {
                // The bool is formatted as 'True' or 'False', and SQL Server converts those
                // strings when comparing with a bit column.
                if (filtro.Ativo.HasValue) filtroQuery += string.Format(" and Ativo = '{0}'", filtro.Ativo.Value);
                if (filtro.Criterios != null)
                {
                    if (filtro.Criterios.NaturezaOperacao != null)
                    {
                        // An empty Guid means no ID filter. Codigo and Nome below are prefix
                        // matches (trailing %), and their quotes are doubled by EscapeSql.
                        if (filtro.Criterios.NaturezaOperacao.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.NaturezaOperacao.ID] = '{0}'", filtro.Criterios.NaturezaOperacao.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.NaturezaOperacao.Codigo)) filtroQuery += $" and [Criterios.NaturezaOperacao.Codigo] like '{ EscapeSql(filtro.Criterios.NaturezaOperacao.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.NaturezaOperacao.Nome)) filtroQuery += $" and [Criterios.NaturezaOperacao.Nome] like '{ EscapeSql(filtro.Criterios.NaturezaOperacao.Nome) }%'";
                    }
                    if (filtro.Criterios.Filial?.Empresa != null)
                    {
                        if (filtro.Criterios.Filial.Empresa.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.Filial.Empresa.ID] = '{0}'", filtro.Criterios.Filial.Empresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.Filial.Empresa.Codigo)) filtroQuery += $" and [Criterios.Filial.Empresa.Codigo] like '{ EscapeSql(filtro.Criterios.Filial.Empresa.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.Filial.Empresa.Nome)) filtroQuery += $" and [Criterios.Filial.Empresa.Nome] like '{ EscapeSql(filtro.Criterios.Filial.Empresa.Nome) }%'";
                    }
                    if (filtro.Criterios?.CodigoFiscalOperacao != null)
                    {
                        if (filtro.Criterios.CodigoFiscalOperacao.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.CodigoFiscalOperacao.ID] = '{0}'", filtro.Criterios.CodigoFiscalOperacao.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.CodigoFiscalOperacao.Codigo)) filtroQuery += $" and [Criterios.CodigoFiscalOperacao.Codigo] like '{ EscapeSql(filtro.Criterios.CodigoFiscalOperacao.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.CodigoFiscalOperacao.Nome)) filtroQuery += $" and [Criterios.CodigoFiscalOperacao.Nome] like '{ EscapeSql(filtro.Criterios.CodigoFiscalOperacao.Nome) }%'";
                    }
                    if (filtro.Criterios.GrupoFiscalProduto != null)
                    {
                        if (filtro.Criterios.GrupoFiscalProduto.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.GrupoFiscalProduto.ID] = '{0}'", filtro.Criterios.GrupoFiscalProduto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.GrupoFiscalProduto.Codigo)) filtroQuery += $" and [Criterios.GrupoFiscalProduto.Codigo] like '{ EscapeSql(filtro.Criterios.GrupoFiscalProduto.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.GrupoFiscalProduto.Nome)) filtroQuery += $" and [Criterios.GrupoFiscalProduto.Nome] like '{ EscapeSql(filtro.Criterios.GrupoFiscalProduto.Nome) }%'";
                    }
                    if (filtro.Criterios.GrupoFiscalEmpresa != null)
                    {
                        if (filtro.Criterios.GrupoFiscalEmpresa.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.GrupoFiscalEmpresa.ID] = '{0}'", filtro.Criterios.GrupoFiscalEmpresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.GrupoFiscalEmpresa.Codigo)) filtroQuery += $" and [Criterios.GrupoFiscalEmpresa.Codigo] like '{ EscapeSql(filtro.Criterios.GrupoFiscalEmpresa.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.GrupoFiscalEmpresa.Nome)) filtroQuery += $" and [Criterios.GrupoFiscalEmpresa.Nome] like '{ EscapeSql(filtro.Criterios.GrupoFiscalEmpresa.Nome) }%'";
                    }
                    // The state abbreviations are compared for equality, not by prefix.
                    if (!string.IsNullOrWhiteSpace(filtro.Criterios?.EstadoEmpresa?.Sigla)) filtroQuery += $" and [Criterios.EstadoEmpresa.Sigla] = '{ EscapeSql(filtro.Criterios.EstadoEmpresa.Sigla) }'";
                    if (!string.IsNullOrWhiteSpace(filtro.Criterios?.EstadoFilial?.Sigla)) filtroQuery += $" and [Criterios.EstadoFilial.Sigla] = '{ EscapeSql(filtro.Criterios.EstadoFilial.Sigla) }'";
                    if (filtro.Criterios.OrigemTributo != null)
                    {
                        if (filtro.Criterios.OrigemTributo.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.OrigemTributo.ID] = '{0}'", filtro.Criterios.OrigemTributo.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.OrigemTributo.Codigo)) filtroQuery += $" and [Criterios.OrigemTributo.Codigo] like '{ EscapeSql(filtro.Criterios.OrigemTributo.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.OrigemTributo.Nome)) filtroQuery += $" and [Criterios.OrigemTributo.Nome] like '{ EscapeSql(filtro.Criterios.OrigemTributo.Nome) }%'";
                    }
                    if (filtro.Criterios.Empresa != null)
                    {
                        if (filtro.Criterios.Empresa.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.Empresa.ID] = '{0}'", filtro.Criterios.Empresa.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.Empresa.Codigo)) filtroQuery += $" and [Criterios.Empresa.Codigo] like '{ EscapeSql(filtro.Criterios.Empresa.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.Empresa.Nome)) filtroQuery += $" and [Criterios.Empresa.Nome] like '{ EscapeSql(filtro.Criterios.Empresa.Nome) }%'";
                    }
                    if (filtro.Criterios.Produto != null)
                    {
                        if (filtro.Criterios.Produto.ID != Guid.Empty) filtroQuery += string.Format(" and [Criterios.Produto.ID] = '{0}'", filtro.Criterios.Produto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios?.Produto?.Codigo)) filtroQuery += $" and [Criterios.Produto.Codigo] like '{ EscapeSql(filtro.Criterios.Produto.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Criterios.Produto.Nome)) filtroQuery += $" and [Criterios.Produto.Nome] like '{ EscapeSql(filtro.Criterios.Produto.Nome) }%'";
                    }
                    // Both NCM bounds are compared for exact equality against the stored bounds.
                    // This is not a range test.
                    if (!string.IsNullOrWhiteSpace(filtro.Criterios?.FaixaNCM?.De)) filtroQuery += $" and [Criterios.FaixaNCM.De] = '{ EscapeSql(filtro.Criterios.FaixaNCM.De) }'";
                    if (!string.IsNullOrWhiteSpace(filtro.Criterios?.FaixaNCM?.Ate)) filtroQuery += $" and [Criterios.FaixaNCM.Ate] = '{ EscapeSql(filtro.Criterios.FaixaNCM.Ate) }'";
                // The Alteracao filters sit inside the Criterios block, so they only apply when
                // filtro.Criterios is not null.
                if (filtro.Alteracao?.SituacaoTributaria != null)
                    {
                        if (filtro.Alteracao.SituacaoTributaria.ID != Guid.Empty) filtroQuery += string.Format(" and [Alteracao.SituacaoTributaria.ID] = '{0}'", filtro.Alteracao.SituacaoTributaria.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Alteracao.SituacaoTributaria.Codigo)) filtroQuery += $" and [Alteracao.SituacaoTributaria.Codigo] like '{ EscapeSql(filtro.Alteracao.SituacaoTributaria.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Alteracao.SituacaoTributaria.Nome)) filtroQuery += $" and [Alteracao.SituacaoTributaria.Nome] like '{ EscapeSql(filtro.Alteracao.SituacaoTributaria.Nome) }%'";
                    }
                    if (filtro.Alteracao?.CodigoFiscalOperacao != null)
                    {
                        if (filtro.Alteracao.CodigoFiscalOperacao.ID != Guid.Empty) filtroQuery += string.Format(" and [Alteracao.CodigoFiscalOperacao.ID] = '{0}'", filtro.Alteracao.CodigoFiscalOperacao.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Alteracao.CodigoFiscalOperacao.Codigo)) filtroQuery += $" and [Alteracao.CodigoFiscalOperacao.Codigo] like '{ EscapeSql(filtro.Alteracao.CodigoFiscalOperacao.Codigo) }%'";
                        if (!string.IsNullOrWhiteSpace(filtro.Alteracao.CodigoFiscalOperacao.Nome)) filtroQuery += $" and [Alteracao.CodigoFiscalOperacao.Nome] like '{ EscapeSql(filtro.Alteracao.CodigoFiscalOperacao.Nome) }%'";
                    }
                }
            }

            // Every fragment starts with " and " (5 characters), so Substring(5) removes the first
            // one. For example, " and Ativo = 'True' and [Criterios.Empresa.ID] = '…'" becomes
            // "Ativo = 'True' and …". The base query is wrapped as a derived table so the
            // bracketed dotted column names can be used in the where clause.
            if (!string.IsNullOrWhiteSpace(filtroQuery)) query = $"select * from (" + query + ") as sw where " + filtroQuery.Substring(5);
            return query;
        }
        public override List<ComposticaoImposto> GetAll(string sortExpression, int skip, int take)
        {
            // The default sort left-pads Codigo to 8 characters so numeric codes order as numbers.
            // For example, "12" becomes "00000012" and sorts before "100" ("00000100"). A code
            // longer than 8 characters keeps only its last 8 for sorting.
            return base.GetAll(sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
        }
        /// <summary>
        /// Unpaged and unsorted; returns every row that matches the filter.
        /// </summary>
        public List<ComposticaoImposto> GetAll(string chaves, ComposticaoImposto filtro)
        {
            var query = QueryAll(chaves, filtro);
            var dataReader = Command.ExecuteReader(query);
            var itens = ConvertData(dataReader);
            return itens;
        }
        /// <summary>
        /// Same filtering as QueryAll, with the same default sort as the paged GetAll above.
        /// </summary>
        public List<ComposticaoImposto> GetAll(string chaves, ComposticaoImposto filtro, string sortExpression, int skip, int take)
        {
            var sql = QueryAll(chaves, filtro);
            var dataReader = Command.ExecuteReader(sql, sortExpression.ToDefault("right('00000000' + Codigo, 8)"), skip, take);
            var itens = ConvertData(dataReader);
            return itens;
        }
        /// <summary>
        /// Counts over the same QueryAll text, so the total agrees with the paged GetAll for the
        /// same chaves and filtro.
        /// </summary>
        public int Count(string chaves, ComposticaoImposto filtro)
        {
            var query = QueryAll(chaves, filtro);
            query = $"select count(0) from ({query}) sc";
            int total = Command.ExecuteScalar(query).ToInt32();
            return total;
        }
        /// <summary>
        /// Adds the composition's table fragment and then one TaxCompositionItem fragment per item
        /// to the shared CommandBuilder. It changes the entity in place: the CFOP code may be
        /// cleared, and items get IDs.
        /// </summary>
        override public void BuildSaveCommand(ComposticaoImposto entity)
        {
            base.BuildSaveCommand(entity);

            // ChangeKind is read after the base call has run.
            var commandTable = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            commandTable.DataQuery.AddColumnItem("ID", entity.ID, true);
            if (entity.Vigencia != null)
            {
                commandTable.DataQuery.AddColumnItem("StartedDate", entity.Vigencia?.Inicio);
                commandTable.DataQuery.AddColumnItem("FinishedDate", entity.Vigencia?.Termino);
            }

            if (entity.Criterios != null)
            {
                // Most criteria are written only when their object is present. An empty ID is
                // stored as null through ToNullIfEmpty.
                if (entity.Criterios?.NaturezaOperacao != null) commandTable.DataQuery.AddColumnItem("CriteriaTaxOperationID", entity.Criterios?.NaturezaOperacao?.ID.ToNullIfEmpty());
                if (entity.Criterios?.Filial?.Empresa != null) commandTable.DataQuery.AddColumnItem("CriteriaBusinessUnitID", entity.Criterios?.Filial?.Empresa?.ID.ToNullIfEmpty());
                if (entity.Criterios?.CodigoFiscalOperacao != null)
                {
                    // With no CFOP selected (empty ID), the code is set to "" before writing, so
                    // the stored code never outlives its ID. This also changes the caller's
                    // entity.
                    if (entity.Criterios?.CodigoFiscalOperacao?.ID == Guid.Empty) entity.Criterios.CodigoFiscalOperacao.Codigo = "";
                    commandTable.DataQuery.AddColumnItem("CriteriaTaxCodeOperationCode", entity.Criterios?.CodigoFiscalOperacao?.Codigo);
                }
                if (entity.Criterios?.GrupoFiscalProduto != null) commandTable.DataQuery.AddColumnItem("CriteriaTaxGroupOfProductID", entity.Criterios?.GrupoFiscalProduto?.ID.ToNullIfEmpty());
                if (entity.Criterios?.GrupoFiscalEmpresa != null) commandTable.DataQuery.AddColumnItem("CriteriaTaxGroupOfPartnerID", entity.Criterios?.GrupoFiscalEmpresa?.ID.ToNullIfEmpty());
                if (entity.Criterios?.GrupoComposicaoImposto != null) commandTable.DataQuery.AddColumnItem("CriteriaTaxCompositionGroupID", entity.Criterios?.GrupoComposicaoImposto?.ID.ToNullIfEmpty());
                // Unlike most other criteria, both state columns are always written while
                // Criterios is set. A null Sigla is stored as "", not left out.
                if (entity.Criterios?.EstadoEmpresa?.Sigla != null) commandTable.DataQuery.AddColumnItem("CriteriaBusinessPartnerStateShortName", entity.Criterios?.EstadoEmpresa?.Sigla); else commandTable.DataQuery.AddColumnItem("CriteriaBusinessPartnerStateShortName", "");
                if (entity.Criterios?.EstadoFilial?.Sigla != null) commandTable.DataQuery.AddColumnItem("CriteriaBusinessUnitStateShortName", entity.Criterios?.EstadoFilial?.Sigla); else commandTable.DataQuery.AddColumnItem("CriteriaBusinessUnitStateShortName", "");
                // Tax origin is stored by Codigo, not by ID, and only when Codigo is not null.
                if (entity.Criterios?.OrigemTributo?.Codigo != null) commandTable.DataQuery.AddColumnItem("CriteriaTaxOriginCode", entity.Criterios?.OrigemTributo?.Codigo);
                if (entity.Criterios?.Empresa != null) commandTable.DataQuery.AddColumnItem("CriteriaBusinessPartnerID", entity.Criterios?.Empresa?.ID.ToNullIfEmpty());
                if (entity.Criterios?.Produto != null) commandTable.DataQuery.AddColumnItem("CriteriaProductID", entity.Criterios?.Produto?.ID.ToNullIfEmpty());
                if (entity.Criterios?.FaixaNCM != null)
                {
                    commandTable.DataQuery.AddColumnItem("CriteriaTaxClassificationStartedCode", entity.Criterios?.FaixaNCM?.De);
                    commandTable.DataQuery.AddColumnItem("CriteriaTaxClassificationFinishedCode", entity.Criterios?.FaixaNCM?.Ate);
                }
            }
            if (entity.Alteracao != null)
            {
                if (entity.Alteracao.SituacaoTributaria != null) commandTable.DataQuery.AddColumnItem("ReplaceTaxSituationCode", entity.Alteracao.SituacaoTributaria?.Codigo);
                if (entity.Alteracao.CodigoFiscalOperacao != null) commandTable.DataQuery.AddColumnItem("ReplaceTaxCodeOperationCode", entity.Alteracao.CodigoFiscalOperacao?.Codigo);
                if (entity.Alteracao.SituacaoTributariaIBSCBS != null) commandTable.DataQuery.AddColumnItem("ReplaceTaxSituationIBSCBSCode", entity.Alteracao.SituacaoTributariaIBSCBS?.Codigo);
                // Writes ClassificacaoTributaria, which ConvertData fills from the same Codigo
                // column it reads into Codigo.
                if (entity.Alteracao.ClassificacaoTributariaIBSCBS != null) commandTable.DataQuery.AddColumnItem("ReplaceClassificationIBSCBSCode", entity.Alteracao.ClassificacaoTributariaIBSCBS?.ClassificacaoTributaria);
            }

            // Matches the row by the same ID added as the first column.
            commandTable.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // A null or empty Itens adds no item fragments. Only the items in the list get a
            // fragment.
            if (entity.Itens?.Count() > 0)
            {
                foreach (var item in entity.Itens)
                {
                    // A new item gets its Guid before GetChangeKindFor runs, so the change kind,
                    // the ID column and the where clause all see the same ID. The new ID stays on
                    // the caller's item.
                    item.ID = item.ID == Guid.Empty ? Guid.NewGuid() : item.ID;
                    var changKind = GetChangeKindFor("TaxCompositionItem", item);
                    var commandTableItem = CommandBuilder.AddTableFragment("TaxCompositionItem", changKind);
                    commandTableItem.DataQuery.AddColumnItem("ID", item.ID, true);
                    commandTableItem.DataQuery.AddColumnItem("TaxCompositionID", entity.ID);
                    commandTableItem.DataQuery.AddColumnItem("TaxID", item.Imposto?.ID.ToNullIfEmpty());
                    commandTableItem.DataQuery.AddColumnItem("BaseReduction", item.PercentualReducaoBase);
                    commandTableItem.DataQuery.AddColumnItem("Rate", item.Aliquota);
                    commandTableItem.DataQuery.AddColumnItem("RateReduction", item.PercentualReducaoAliquota);
                    commandTableItem.DataQuery.AddColumnItem("LegalNotes", item.TextoLegal);
                    commandTableItem.DataQuery.AddColumnItem("CodigoBeneficiario", item.CodigoBeneficiario);
                    commandTableItem.DataQuery.AddColumnItem("AddAfterDiscounts", item.AgregarAposDescontos);
                    commandTableItem.DataQuery.AddColumnItem("AddAfterCharges", item.AgregarAposEncargos);
                    // A null Incidencia is stored as 0.
                    commandTableItem.DataQuery.AddColumnItem("IncidenceCode", item.Incidencia == null ? 0 : (int)item.Incidencia);
                    // Left out when there is no SituacaoTributaria. An empty code is stored as
                    // null.
                    if (item.SituacaoTributaria != null) commandTableItem.DataQuery.AddColumnItem("TaxSituationCode", item.SituacaoTributaria.Codigo.ToNullIfEmpty());
                    commandTableItem.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }
        }
        /// <summary>
        /// Items are loaded through the separate item accessor. ConvertData does not load them.
        /// </summary>
        public List<entities.ItemComposicaoImposto> GetAllItemComposicaoImposto(entities.ItemComposicaoImposto filtro)
        {
            var itens = _item.GetAll(filtro);
            return itens;
        }
        /// <summary>
        /// Doubles single quotes so a value stays inside its SQL literal. For example, O'Brien
        /// becomes O''Brien. Null comes back as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}

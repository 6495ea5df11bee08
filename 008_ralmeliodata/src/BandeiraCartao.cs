/*
 * Reads and writes card-brand records. Reads start from GetQuery, which limits the CBandeiraCartao
 * view to the IDs that dbo.GetItem returns for the current Credentials. QueryAll wraps that query
 * in an outer select filtered by search keys and by the exact, lower-bound and upper-bound filter
 * entities, and GetAll, Count and GroupAll all run that same text. ConvertData turns each returned
 * row dictionary into an entity. Saves and the child delete add fragments to the SQLCommandBuilder
 * rather than running SQL here, and a save also queues one fragment per installment through the
 * nested ParcelamentoBandeiraCartao helper, which shares the same builder.
 */
namespace ralmelio.data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    
    using ralmelio.entities;

    public class BandeiraCartao : BaseObject<ralmelio.entities.BandeiraCartao>
    {
        /// <summary>
        /// Hands the helper the same builder and sync provider, so installment fragments join the
        /// same batch as the brand's own fragment.
        /// </summary>
        public BandeiraCartao(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) 
            : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.BandeiraCartao)
        {
            ParcelamentoBandeiraCartao = new ParcelamentoBandeiraCartao(commandBuilder, syncTaskProvider);
        }

        /// <summary>
        /// CommandBuilder and SyncTaskProvider are read after the base constructor has run, so the
        /// helper again shares whatever the base set up.
        /// </summary>
        public BandeiraCartao()
            : base(ralmelio.data.Classe.Default.BandeiraCartao)
        {
            ParcelamentoBandeiraCartao = new ParcelamentoBandeiraCartao(CommandBuilder, SyncTaskProvider);
        }

        
        protected override string GetQuery()
        {
            // Credentials fills the {0} placeholder, so which rows are visible depends on what
            // dbo.GetItem returns for them; this is the unfiltered query that QueryAll wraps.
            return String.Format(@"
                select a.*
                    from [CBandeiraCartao] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID
                ", Credentials);
        }

        protected override List<ralmelio.entities.BandeiraCartao> ConvertData(List<Dictionary<string, object>> data)
        {
                // Keys such as CriadoPor.ID are flattened column names, and the related users and
                // class get only their ID. The arguments to ToInt32, ToFloat and ToEnum are passed
                // as defaults: DiaAcerto 1, DiasEntreParcelas 30, PercentualTaxa 0, NivelAvaliacao
                // 0, TipoOperacao CreditoDebito. NumeroMaximoParcelas uses the nullable conversion
                // instead.
                var entityData = (from item in data
                                  select new ralmelio.entities.BandeiraCartao
                                        {
                                            ID = item.GetValue("ID").ToGuid(),
                                            Codigo = item.GetValue("Codigo").ToString(),
                                            Nome = item.GetValue("Nome").ToString(),
                                            Descricao = item.GetValue("Descricao").ToString(),
                                            Ativo = item.GetValue("Ativo").ToBoolean(),
                                            CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                                            CriadoPor = new ralmelio.entities.Usuario ()
                                            {
                                                ID = item.GetValue("CriadoPor.ID").ToGuid(),
                                            },
                                            ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                                            ModificadoPor = new ralmelio.entities.Usuario ()
                                            {
                                                ID = item.GetValue("ModificadoPor.ID").ToGuid(),
                                            },
                                            Classe = new ralmelio.entities.Classe ()
                                            {
                                                ID = item.GetValue("Classe.ID").ToGuid(),
                                            },
                                            ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                                            CodigoAfiliacao = item.GetValue("CodigoAfiliacao").ToString(),
                                            CodigoFilial = item.GetValue("CodigoFilial").ToString(),
                                            DiaAcerto = item.GetValue("DiaAcerto").ToInt32(1),
                                            DiasEntreParcelas = item.GetValue("DiasEntreParcelas").ToInt32(30),
                                            PercentualTaxa = item.GetValue("PercentualTaxa").ToFloat(0f),
                                            PermiteParcelamento = item.GetValue("PermiteParcelamento").ToBoolean(),
                                            NumeroMaximoParcelas = item.GetValue("NumeroMaximoParcelas").ToInt32Nullable(),
                                            TipoOperacao = item.GetValue("TipoOperacao").ToEnum(BandeiraCartaoTipoOperacao.CreditoDebito),
                                            NivelAvaliacao = item.GetValue("NivelAvaliacao").ToInt32(0),
                                        }).ToList();

                return entityData;
        }

        public string QueryAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm)
        {
            var qry = Query;
            // The base builder supplies the common conditions. Every clause appended here begins
            // with " and ", which the final Substring(5) relies on.
            var partialWhere = BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm != null ? filtroEm.Select(a => (ralmelio.entities.Base)a).ToList() : null);
            
            // Free-text search concatenates the four text columns, turning nulls into empty
            // strings so one null column does not null the whole sum. It then matches the result
            // with a single LIKE against the pattern from ToSqlSearchKey.
            if (chaves.ToHasValue())
                partialWhere += " and (isnull(Codigo, '') + isnull(Nome, '') + isnull(Descricao, '') + isnull(CodigoAfiliacao, '') like '" + chaves.ToSqlSearchKey() + "')";

            if (filtro != null)
            {
                if (filtro.CodigoAfiliacao.ToHasValue())
                    partialWhere += " and [CodigoAfiliacao] like '" + filtro.CodigoAfiliacao.ToSqlString(true) + "'";
                // The enum is written as its integer value; a TipoOperacao whose underlying value
                // is 2 gives [TipoOperacao] = '2'.
                if (filtro.TipoOperacao != null)
                    partialWhere += string.Format(" and [TipoOperacao] = '{0}'", (int)filtro.TipoOperacao.Value);
                if (filtro.CodigoFilial.ToHasValue())
                    partialWhere += " and [CodigoFilial] like '" + filtro.CodigoFilial.ToSqlString(true) + "'";
            }

            // filtroDe holds inclusive lower bounds and filtroAte inclusive upper bounds. Setting
            // both on one field gives a range: DiaAcerto 5 in filtroDe and 10 in filtroAte keeps
            // days 5 through 10.
            if (filtroDe != null)
            {
                if (filtroDe.PercentualTaxa != null)
                    partialWhere += " and [PercentualTaxa] >= '" + filtroDe.PercentualTaxa.Value.ToSqlString() + "'";
                if (filtroDe.DiasEntreParcelas != null)
                    partialWhere += " and [DiasEntreParcelas] >= '" + filtroDe.DiasEntreParcelas.ToSqlString() + "'";
                if (filtroDe.DiaAcerto != null)
                    partialWhere += " and [DiaAcerto] >= '" + filtroDe.DiaAcerto.ToSqlString() + "'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.PercentualTaxa != null)
                    partialWhere += " and [PercentualTaxa] <= '" + filtroAte.PercentualTaxa.Value.ToSqlString() + "'";
                if (filtroAte.DiasEntreParcelas != null)
                    partialWhere += " and [DiasEntreParcelas] <= '" + filtroAte.DiasEntreParcelas.ToSqlString() + "'";
                if (filtroAte.DiaAcerto != null)
                    partialWhere += " and [DiaAcerto] <= '" + filtroAte.DiaAcerto.ToSqlString() + "'";
            }

            if (filtroEm != null)
            {
            }
            
            // The base query is wrapped as derived table sw only when a condition exists.
            // Substring(5) drops the leading " and ", so " and [A] = 1 and [B] = 2" becomes "[A] =
            // 1 and [B] = 2".
            if (partialWhere.ToHasValue()) qry = "select * from (" + qry + ") as sw where " + partialWhere.Substring(5);

            return qry;
        }

        public virtual List<ralmelio.entities.BandeiraCartao> GetAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm)
        {
            // Returns every matching row, without paging or an explicit order.
            var qry = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
                
            var data = Command.ExecuteReader(qry);
            var entityData = ConvertData(data);                
            
            return entityData;
        }

        public virtual List<ralmelio.entities.BandeiraCartao> GetAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm, string sortExpression, int skip, int take)
        {
            var qry = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
                
            // When sortExpression has no value, rows come newest-modified first. Skip and take
            // then select the page from that order.
            var data = Command.ExecuteReader(qry, sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            var entityData = ConvertData(data);
                
            return entityData;
        }

        public virtual int Count(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm)
        {
            // Counts over the same filtered text that GetAll runs, so the total agrees with the
            // rows that paging walks through.
            var qry = "select count(0) from (" + QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm) + ") sc";

            var count = Command.ExecuteScalar(qry).ToInt32(0);

            return count;
        }

        public List<Dictionary<string, object>> GroupAll(string chaves, ralmelio.entities.BandeiraCartao filtro, ralmelio.entities.BandeiraCartao filtroDe, ralmelio.entities.BandeiraCartao filtroAte, List<ralmelio.entities.BandeiraCartao> filtroEm, string[] expressoes, string[] agrupamentos, string[] ordem, string[] contendo)
        {
            var qry = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // Passes the filtered query text to the base GroupAll overload, together with the
            // expressions, groupings, ordering and having-style conditions.
            var result = GroupAll(qry, expressoes, agrupamentos, ordem, contendo);
            return result;
        }

        public override void BuildSaveCommand(ralmelio.entities.BandeiraCartao entity)
        {
            // The base call runs before this table's fragment is added, so any fragments it adds
            // come first in the builder.
            base.BuildSaveCommand(entity);

            var command = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            command.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Table column names differ from the view's, for example TipoOperacao is stored as
            // TypeCode. A null type is saved as CreditoDebito, and a null PermiteParcelamento or
            // DiasEntreParcelas is saved as false or 0.
            command.DataQuery.AddColumnItem("TypeCode", (int)entity.TipoOperacao.GetValueOrDefault(BandeiraCartaoTipoOperacao.CreditoDebito));
            command.DataQuery.AddColumnItem("TaxRate", entity.PercentualTaxa);
            command.DataQuery.AddColumnItem("AllowInstallment", entity.PermiteParcelamento.GetValueOrDefault());
            command.DataQuery.AddColumnItem("DaysBetweenDues", entity.DiasEntreParcelas.GetValueOrDefault());
            // A missing DiaAcerto is saved as 1, the same default that ConvertData uses when
            // reading.
            command.DataQuery.AddColumnItem("DueDay", entity.DiaAcerto.HasValue 
                ? entity.DiaAcerto.GetValueOrDefault() 
                : 1);
            command.DataQuery.AddColumnItem("AffiliateCode", entity.CodigoAfiliacao);
            command.DataQuery.AddColumnItem("StoreCode", entity.CodigoFilial);
            command.DataQuery.AddColumnItem("NumeroMaximoParcelas", entity.NumeroMaximoParcelas);
            // NSUType is written as the constant 0 on every save.
            command.DataQuery.AddColumnItem("NSUType", 0);
            // The ID fills the key column and also restricts the fragment to that row. Afterwards
            // each installment in Parcelamento is pointed at this brand's ID and queued through
            // the shared helper; a null list queues nothing.
            command.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            (entity.Parcelamento ?? new List<ralmelio.entities.ParcelamentoBandeiraCartao>()).ForEach(q => { q.BandeiraCartao = new ralmelio.entities.BandeiraCartao { ID = entity.ID }; ParcelamentoBandeiraCartao.BuildSaveCommand(q); });
        }
        
        ParcelamentoBandeiraCartao _parcelamentoBandeiraCartao;
        /// <summary>
        /// Created by both constructors. Replacing it through the setter changes which builder
        /// receives installment fragments on save.
        /// </summary>
        public ParcelamentoBandeiraCartao ParcelamentoBandeiraCartao { get { return _parcelamentoBandeiraCartao; } set { _parcelamentoBandeiraCartao = value; } }

        public override void Delete(Guid id)
        {
            // Get is called only to check that the record exists. When it does, a delete of its
            // CardSettings rows, the installment table keyed by CardBrandID, is queued before
            // base.Delete, so the child rows come ahead of the brand in the builder.
            var entityBase = Get(id);
            if (entityBase != null)
            {
                var sql = string.Format("delete from cardsettings where CardBrandID = '{0}'", id);
                CommandBuilder.AddConstantFragment(sql);
            }

            base.Delete(id);
        }
    }
}

/*
 * Reads and writes system parameters (named, typed values) in the Parameter table, and also reads
 * and writes database-level extended properties. QueryAll builds a filtered select over the
 * CParametro view. GetAll and Count run that text, and ConvertData maps the rows. The name-based
 * GetValor and Save read or update one value directly. BaseParametro holds the default set of
 * parameters, and CheckAll inserts any whose name is missing in the database, leaving values
 * already stored untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Parameter is the table name given to the base class; reads go through the CParametro view
    /// instead.
    /// </summary>
    public class Parametro : Base<ralmelio.entities.Parametro>
    {
        public Parametro(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("Parameter", commandBuilder, syncTaskProvider)
        {
        }

        public Parametro()
            : base("Parameter")
        {
        }

        protected override string GetQuery()
        {
            return @"select a.* 
                    from [CParametro] a
                ";
        }

        protected override List<ralmelio.entities.Parametro> ConvertData(List<Dictionary<string, object>> data)
        {
            List<ralmelio.entities.Parametro> lista = (from item in data
                                                          select new ralmelio.entities.Parametro() 
                                                          {
                                                              // Codigo, Descricao and Tipo use plain ToString,
                                                              // while Nome uses ?.ToString. Valor is kept as the
                                                              // raw column object, with no type conversion.
                                                              ID = item["ID"].ToGuid(),
                                                              Codigo = item["Codigo"].ToString(),
                                                              Nome = item["Nome"]?.ToString(),
                                                              Valor = item["Valor"],
                                                              Descricao = item["Descricao"].ToString(),
                                                              Tipo = item["Tipo"].ToString(),

                                                              CriadoPor = new ralmelio.entities.Usuario()
                                                              {
                                                                  ID = item["CriadoPor.ID"].ToGuid()
                                                              },
                                                              CriadoEm = item["CriadoEm"].ToDateTime(),
                                                              ModificadoPor = new ralmelio.entities.Usuario()
                                                              {
                                                                  ID = item["ModificadoPor.ID"].ToGuid()
                                                              },
                                                              ModificadoEm = item["ModificadoEm"].ToDateTime()
                                                          }).ToList();
            return lista;
        }

        public string QueryAll(string chaves, ralmelio.entities.Parametro filtro)
        {
            string sql = this.Query;
            string where = string.Empty;

            // The key is matched against code, name, description and type joined with spaces. Null
            // name or description become empty strings, so they do not blank out the whole text.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += @" and (Codigo + ' ' + coalesce(Nome, '') + ' ' + coalesce(Descricao, '') + ' ' + Tipo ) like '" + chaves.ToSqlSearchKey() + "'";

            //Respeita a criação dos filtros adicionais no getall
            if (filtro != null)
            {
                // ToNullIfEmpty turns an empty Guid into null, so a filter with no ID set adds no
                // ID condition.
                if (filtro.ID.ToNullIfEmpty() != null)
                    where += string.Format(" and [ID] = '{0}'", filtro.ID);

                // Here the code is only escaped by doubling single quotes, while Nome, Descricao
                // and Tipo go through ToSqlString(true). It is matched with like and no added
                // wildcard.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo))
                    where += @" and [Codigo] like '" + filtro.Codigo.Replace("'", "''") + "'";

                if (!string.IsNullOrWhiteSpace(filtro.Nome))
                    where += @" and [Nome] like '" + filtro.Nome.ToSqlString(true) + "'";

                // Only the description gets a trailing %, so it is a prefix match. The other text
                // filters match the pattern exactly as given.
                if (!string.IsNullOrWhiteSpace(filtro.Descricao))
                    where += @" and [Descricao] like '" + filtro.Descricao.ToSqlString(true) + "%'";

                if (!string.IsNullOrWhiteSpace(filtro.Tipo))
                    where += @" and [Tipo] like '" + filtro.Tipo.ToSqlString(true) + "'";

                // Valor is compared through its ToString text, so a value of 2 filters as like
                // '2'.
                if (filtro.Valor != null)
                    where += string.Format(" and [Valor] like '{0}'", filtro.Valor.ToString()?.Replace("'", "''"));
            }

            // Substring(5) strips the leading " and " so the first condition follows "where"
            // directly.
            if (!string.IsNullOrWhiteSpace(where))
                sql = @"select * from (" + sql + ") as sw where " + where.Substring(5);

            return sql;
        }

        public List<ralmelio.entities.Parametro> GetAll(string chaves, ralmelio.entities.Parametro filtro)
        {
            string sql = QueryAll(chaves, filtro);
            // This overload has no sort argument, so it wraps the filtered query and always orders
            // by Nome.
            List<Dictionary<string, object>> data = Command.ExecuteReader("select * from (" + sql + ") so order by Nome");
            List<ralmelio.entities.Parametro> lista = ConvertData(data);
            return lista;
        }

        public List<ralmelio.entities.Parametro> GetAll(string chaves, ralmelio.entities.Parametro filtro, string sortExpression, int skip, int take)
        {
            string sql = QueryAll(chaves, filtro);
            // The paged overload hands sorting to ExecuteReader. If sortExpression is empty,
            // ToDefault supplies "Nome" as the fallback.
            List<Dictionary<string, object>> data = Command.ExecuteReader(sql, sortExpression.ToDefault("Nome"), skip, take);
            List<ralmelio.entities.Parametro> lista = ConvertData(data);
            return lista;
        }

        public int Count(string chaves, ralmelio.entities.Parametro filtro)
        {
            string sql = QueryAll(chaves, filtro);
            int count = Command.ExecuteScalar("select count(0) from (" + sql + ") sc").ToInt32();
            return count;
        }

        public string GetExtendedProperty(string nome)
        {
            // class = 0 limits the lookup to properties on the database itself, not on objects
            // inside it. The value is converted to varchar(4096) so it comes back as text.
            string sql = "select convert(varchar(4096), value) from sys.extended_properties where name = '" + nome?.Replace("'", "''") + "' and class = 0";
            // The ?. returns null instead of throwing when the scalar result is null.
            return Command.ExecuteScalar(sql)?.ToString();
        }

        public void SetExtendedProperty(string nome, object valor)
        {
            string nomeSql = nome?.Replace("'", "''");
            string valorSql = valor?.ToString()?.Replace("'", "''");
            // Updates the property when a database-level one with that name exists, and adds it
            // otherwise. The same escaped name fills placeholders 0, 1 and 3. A null valor gives a
            // null valorSql, which string.Format writes as an empty string.
            string sql = string.Format(@"  
                if(exists(select null from sys.extended_properties where name = '{0}' and class = 0)) 
                        exec sp_updateextendedproperty @name = '{1}', @value = '{2}' 
                    else 
                        exec sp_addextendedproperty @name = '{3}', @value = '{4}'
                ", nomeSql, nomeSql, valorSql, nomeSql, valorSql);
            Command.ExecuteNonQuery(sql);
        }

        public override void BuildSaveCommand(ralmelio.entities.Parametro entity)
        {
            base.BuildSaveCommand(entity);
            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);
            table.DataQuery.AddColumnItem("ID", entity.ID, true);

            table.DataQuery.AddColumnItem("Code", entity.Codigo);
            table.DataQuery.AddColumnItem("Name", entity.Nome);
            table.DataQuery.AddColumnItem("Description", entity.Descricao);
            table.DataQuery.AddColumnItem("SystemType", entity.Tipo);

            table.DataQuery.AddColumnItem("Value", entity.Valor);

            // The modifier and modification time are set on every save. Creator and creation time
            // are added only when ChangeKind is INSERT, so updates keep the original creation
            // data.
            table.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            table.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
            if (ChangeKind == ChangeKind.INSERT)
            {
                table.DataQuery.AddColumnItem("CreatedByID", Credentials);
                table.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
            }
            // The row to change is found by ID. The ID column itself was added with the true flag.
            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        public object GetValor(string nome)
        {
            // Looks up by Nome, not Codigo or ID, and returns the raw Valor object from the first
            // column of the result.
            string query = "select Valor from CParametro (nolock) where Nome = '" + nome?.Replace("'", "''") + "'";
            object pagto = Command.ExecuteScalar(query);
            return pagto;
        }

        public object GetValorLoja(string nome, string loja)
        {
            // Runs the same lookup by Nome as GetValor; the loja argument does not appear in the
            // query.
            string query = "select Valor from CParametro (nolock) where Nome = '" + nome?.Replace("'", "''") + "'";
            object pagto = Command.ExecuteScalar(query);
            return pagto;
        }

        public void Save(string nome, object valor)
        {
            // Updates the base Parameter table by Name, so every row with that name gets the new
            // value and audit fields. ToSqlString is applied to both the value and the current
            // time.
            string sql = string.Format(@"
                update Parameter set 
                    Value = '{0}',
                    ModifiedByID = '{1}',
                    ModifiedOn = '{2}'
                    where Name = '{3}'
                ", valor.ToSqlString(), Credentials, DateTime.Now.ToSqlString(), nome?.Replace("'", "''"));
            Command.ExecuteNonQuery(sql);
        }

        public List<ralmelio.entities.Parametro> BaseParametro
        {
            get
            {
                // A new list is built on each read, so callers can change the returned objects
                // freely. Valor holds mixed types across entries: strings, numbers, booleans and
                // null.
                return new List<ralmelio.entities.Parametro>()
                {
                    new ralmelio.entities.Parametro(){ID = new Guid("83A75243-82F8-4CE3-8834-C26873CC311D"), Codigo = "001000", Nome = "Core.Tema", Tipo = "System.String", Valor="site", Descricao="Nome do tema a ser utilizado pelo sistema."},
                    new ralmelio.entities.Parametro(){ID = new Guid("AAA12516-DEE5-45E1-A3A9-0FCD0A794DC5"), Codigo = "001001", Nome = "Core.Varejo.PercentualProjecaoMeta", Tipo = "System.Single", Valor="10", Descricao="Percentual projeção da meta a ser aplicado ao volume de vendas do ano anterior para sugerir a nova meta do ano."},
                    new ralmelio.entities.Parametro(){ID = new Guid("43CFFD4E-9B13-4397-B54A-44BDB5B4AB61"), Codigo = "001002", Nome = "Core.Varejo.ContaLancamento.ID", Tipo = "System.Guid", Valor= null, Descricao="Conta Analítica Contábil de sugestão para geração dos títulos/cheques/cartões no módulo financeiro."},
                    new ralmelio.entities.Parametro(){ID = new Guid("CA8C68FD-9371-4488-A4C0-EAA1F8CA539B"), Codigo = "001002", Nome = "Core.Varejo.ContaLancamentoDotacao.ID", Tipo = "System.Guid", Valor= null, Descricao="Conta Analítica Contábil de sugestão para geração dos títulos/cheques/cartões de dotação no módulo financeiro."},
                    new ralmelio.entities.Parametro(){ID = new Guid("CEA2F30B-9C16-4572-9E48-C6D617226EA8"), Codigo = "001003", Nome = "Core.Varejo.SubcategoriaFinanceira.ID", Tipo = "System.Guid", Valor= null, Descricao="Subcategoria Financeira de sugestão para geração dos títulos/cheques/cartões no módulo financeiro."},
                    new ralmelio.entities.Parametro(){ID = new Guid("E67E37A2-D97A-4670-B824-59678639E86D"), Codigo = "001004", Nome = "Core.Varejo.RateioCentroCusto.ID", Tipo = "System.Guid", Valor= null, Descricao="Rateio de Centro de Custo de sugestão para geração dos títulos/cheques/cartões no módulo financeiro."},
                    new ralmelio.entities.Parametro(){ID = new Guid("D782598F-ACD1-4A17-849B-521D4DC32F4C"), Codigo = "001178", Nome = "Core.Varejo.ContaLancamentoDinheiro.ID", Tipo = "System.Guid", Valor= null, Descricao="Conta Analítica Contábil de sugestão para lançamento de vendas em dinheiro no módulo financeiro."},
                    new ralmelio.entities.Parametro(){ID = new Guid("C6072CF0-4B3C-4E93-924E-537BC43FEFC4"), Codigo = "001179", Nome = "Core.Varejo.ContaLancamentoDinheiroDotacao.ID", Tipo = "System.Guid", Valor= null, Descricao="Conta Analítica Contábil de sugestão para lançamento de vendas em dinheiro de dotação no módulo financeiro."},
                    new ralmelio.entities.Parametro(){ID = new Guid("51972DBE-A262-4C7C-A04D-C235A838D1C8"), Codigo = "001180", Nome = "Core.Financeiro.PercentualMulta", Tipo = "System.Single", Valor= 2, Descricao=""},
                    new ralmelio.entities.Parametro(){ID = new Guid("D9B931C0-C740-4343-BEFE-A999463B3610"), Codigo = "001181", Nome = "Core.Financeiro.PercentualJurosMoraDia", Tipo = "System.Single", Valor= 2, Descricao=""},
                    new ralmelio.entities.Parametro(){ID = new Guid("C804D490-9851-4D93-813F-458AE40B65E7"), Codigo = "001182", Nome = "Core.Financeiro.Migrate.Ativo", Tipo = "System.Boolean", Valor= false, Descricao="Indica se utiliza o serviço de mensageria de documentos fiscais eletrônicos da parceira Migrate."},
                    new ralmelio.entities.Parametro(){ID = new Guid("E28D639A-1E6E-43A6-BDD6-A72A626F467E"), Codigo = "001183", Nome = "Core.Financeiro.Migrate.TipoAmbiente", Tipo = "System.Int32", Valor= 2, Descricao="Indica o tipo de ambiente da Migrate entre homologacao (2) e produção (1)."},
                    new ralmelio.entities.Parametro(){ID = new Guid("D960D249-CCD7-4B00-B546-DDA156172770"), Codigo = "001188", Nome = "Core.Financeiro.Migrate.HabilitarAuditoria", Tipo = "System.Boolean", Valor= false, Descricao="Indica se ativa logs de comunicação com a Migrate."},
                    new ralmelio.entities.Parametro(){ID = new Guid("696A02FA-4359-4DBA-A62D-84F4705F8EFB"), Codigo = "001189", Nome = "Core.InicioReformaTributaria", Tipo = "System.String", Valor= "2026-01-05T03:00:00.000Z", Descricao="Define data inicio reforma tributaria."},
                    new ralmelio.entities.Parametro(){ID = new Guid("12A36AC1-0C74-464E-A780-583121D95CE3"), Codigo = "001190", Nome = "Core.ModoMiniMercado", Tipo = "System.Boolean", Valor= "false", Descricao="Ativar módulo e configurações para mini mercados autônomos."},
                    new ralmelio.entities.Parametro(){ID = new Guid("874B315F-FD52-4F98-A972-4B52FD3B3C8C"), Codigo = "001191", Nome = "Core.ContratoMiniMercado", Tipo = "System.String", Valor= "", Descricao="Ativar módulo e configurações para mini mercados autônomos."},
                };
            }
        }

        public void CheckAll()
        {
            // Calls the base GetAll with no arguments to get every stored parameter.
            List<ralmelio.entities.Parametro> atuais = this.GetAll();
            // Names are compared ignoring case, so a stored "core.tema" counts as present for
            // "Core.Tema". Only defaults with no match by name are kept.
            List<ralmelio.entities.Parametro> naouEnsistentes = (from a in this.BaseParametro
                              where !atuais.Any(l => l.Nome.Equals(a.Nome, StringComparison.InvariantCultureIgnoreCase))
                              select a).ToList();

            // Each missing default goes through the entity Save overload, not the name/value Save
            // defined here, which only updates rows that already exist.
            foreach (var para in naouEnsistentes)
                this.Save(para);
        }
    }
}

/*
 * Generic data-access base for one entity type that reads rows through a SELECT query and turns
 * the results into entities. Reads wrap the overridable Query text as a subquery and pass the raw
 * rows to ConvertData, which subclasses override. Saves and deletes share one CommandBuilder.
 * BuildSaveCommand and BuildDeleteCommand add SQL to it, Build renders it, Command executes it,
 * and Clear empties it again. GetChangeKindFor decides between insert, update and delete by
 * checking the ID or by counting matching rows. GroupAll wraps any query in a grouped SELECT,
 * built from plain arrays or from a ConsultaDinamica description.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    public abstract class Base<TEntity> : Base
        where TEntity : Entity
    {
        /// <summary>
        /// Holds the insert, update or delete decision of the latest save. The base
        /// BuildSaveCommand overwrites it, and subclasses can read it while they build their SQL.
        /// </summary>
        private ChangeKind _kind;

        public ChangeKind ChangeKind
        {
            get { return _kind; }
            set { _kind = value; }
        }

        public ISyncTaskProvider SyncTaskProvider { get; }

        public SQLCommandBuilder CommandBuilder { get; }

        public string TableName { get; protected set; }

        public string Query { get { return GetQuery(); } }

        /// <summary>
        /// Only syncTaskProvider is checked for null. The table name and command builder are stored
        /// as given.
        /// </summary>
        protected Base(string tableName, SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
        {
            if(syncTaskProvider == null) throw new ArgumentNullException("syncTaskProvider");

            TableName = tableName;
            CommandBuilder = commandBuilder;
            SyncTaskProvider = syncTaskProvider;
        }

        /// <summary>
        /// Creates a private SQLCommandBuilder and a CommandBuilderSyncTaskProvider that wraps that
        /// same builder instance.
        /// </summary>
        protected Base(string tableName)
        {
            TableName = tableName;
            CommandBuilder = new SQLCommandBuilder();
            SyncTaskProvider = new CommandBuilderSyncTaskProvider(CommandBuilder);
        }
        #region CRUD
        /// <summary>
        /// Read again on every access to Query. Get, GetAll and Count wrap this text as a subquery,
        /// so an override must still expose an ID column for their filters to work.
        /// </summary>
        protected virtual string GetQuery()
        {
            return "select * from " + TableName;
        }

        /// <summary>
        /// Returns an empty list unless overridden, so every read method yields no entities until a
        /// subclass maps the row dictionaries.
        /// </summary>
        protected virtual List<TEntity> ConvertData(List<Dictionary<string, object>> data)
        {
            return new List<TEntity>();
        }

        public virtual TEntity Get(Guid id)
        {
            // Wrapping Query as "sub" lets an overridden query with joins still be filtered by its
            // ID column. Only the first converted row is returned, or null if there is none.
            string query = String.Format("select * from ({0}) as sub where sub.ID = '{1}'", Query, id);
            var result = Command.ExecuteReader(query, id);
            var converted = ConvertData(result).FirstOrDefault();
            return converted;
        }

        public virtual List<TEntity> GetAll(List<Guid> ids)
        {
            var query = "select * from (" + Query + ") as sub where sub.ID in (" + ids.GetGuidsAsInClause() + ")";
            var result = Command.ExecuteReader(query);
            var converted = ConvertData(result);
            return converted;
        }

        public virtual List<TEntity> GetAll()
        {
            var result = Command.ExecuteReader(Query);
            var converted = ConvertData(result);
            return converted;
        }

        public virtual List<TEntity> GetAll(string sortExpression, int skip, int take)
        {
            // The query text is not changed here. The sort expression and the skip and take values
            // are handed to Command.ExecuteReader together with it.
            var query = Query;
            var result = Command.ExecuteReader(query, sortExpression, skip, take);
            var converted = ConvertData(result);
            return converted;
        }

        public virtual int Count()
        {
            // Counts the rows of the full Query, not the raw table, through a subquery aliased
            // "sc".
            var query = "select count(0) from (" + Query + ") sc";
            var result = Command.ExecuteScalar(query).ToInt32(0);
            return result;
        }

        public virtual TEntity Save(TEntity item)
        {
            if (item == null) throw new ApplicationException("Não é possível persistir o item, pois ele está vazio ou nulo.");

            // The base BuildSaveCommand only sets ChangeKind. If no override adds fragments to
            // CommandBuilder, Build returns blank text and the exception below is thrown.
            BuildSaveCommand(item);
            var cmd = CommandBuilder.Build();
            if (String.IsNullOrWhiteSpace(cmd)) throw new InvalidOperationException("Empty save command");

            // Parameters go to ExecuteNonQuery only when the builder collected some.
            if (this.CommandBuilder.ParametersList.Count > 0)
                Command.ExecuteNonQuery(cmd, this.CommandBuilder.ParametersList.ToArray());
            else
                Command.ExecuteNonQuery(cmd);

            // The builder is shared by every save and delete, so its fragments and parameters are
            // removed here to keep them out of the next command.
            this.CommandBuilder.Clear();

            // Reads the row back by ID. For a new item, GetChangeKindFor has already replaced an
            // empty ID with a new Guid, so this finds the inserted row.
            return Get(item.ID);
        }

        public virtual TEntity Save(TEntity item, ChangeKind changeKind)
        {
            if (item == null) throw new ArgumentNullException("item");

            // Unless an override keeps it, this value is replaced by the base BuildSaveCommand,
            // which calls GetChangeKindFor.
            ChangeKind = changeKind;

            BuildSaveCommand(item);
            var cmd = CommandBuilder.Build();
            if (String.IsNullOrWhiteSpace(cmd)) throw new InvalidOperationException("Empty save command");

            if (this.CommandBuilder.ParametersList.Count > 0)
                Command.ExecuteNonQuery(cmd, this.CommandBuilder.ParametersList.ToArray());
            else
                Command.ExecuteNonQuery(cmd);

            this.CommandBuilder.Clear();

            return Get(item.ID);
        }

        public virtual void BuildSaveCommand(TEntity entity)
        {
            ChangeKind = GetChangeKindFor(entity);
        }

        public virtual void BuildSaveCommand(Dictionary<string,string> columns)
        {            
            ChangeKind = GetChangeKindFor(columns);
        }

        public virtual void BuildDeleteCommand(TEntity entity)
        {
            var query = String.Format("delete from [{0}] where ID = '{1}'", TableName, entity.ID);
            this.CommandBuilder.AddConstantFragment(query);
        }

        public virtual void Delete(Guid id)
        {
            // Loads the entity first, so an ID with no row does nothing and nothing is executed.
            var entity = this.Get(id);
            if (entity != null)
            {
                BuildDeleteCommand(entity);
                var cmd = this.CommandBuilder.Build();
                Command.ExecuteNonQuery(cmd);
                this.CommandBuilder.Clear();
            }
        }

        public virtual ChangeKind GetChangeKindFor(String tableName, Entity entity)
        {
            // An empty ID marks a new entity. It gets a fresh Guid here, so the same ID is used
            // for the insert and for the read-back in Save.
            if (entity.ID == Guid.Empty)
            {
                entity.ID = Guid.NewGuid();
                return ChangeKind.Insert;
            }
            else
            {
                // An entity marked Deleted returns Delete without querying the database. That
                // check comes before the table-name check.
                if(entity.Deleted) return ChangeKind.Delete;
                if (String.IsNullOrWhiteSpace(tableName)) throw new ArgumentException("Necessário informar o nome da tabela que deseja consultar.");

                var query = String.Format("select count(0) from [{0}] (nolock) where ID = '{1}'", tableName, entity.ID);
                var resultado = Command.ExecuteScalar(query).ToInt32(0);
                // Any row with this ID makes it an update. Zero rows means an insert even though
                // the ID is already set.
                if (resultado > 0)
                    return ChangeKind.Update;
                else
                    return ChangeKind.Insert;
            }
        }

        public virtual ChangeKind GetChangeKindFor(String tableName, Dictionary<string,string> columns)
        {
            if (String.IsNullOrWhiteSpace(tableName)) throw new ArgumentException("Necessário informar o nome da tabela que deseja consultar.");
            if (!columns.Any()) throw new ArgumentException("Necessário informar as colunas da tabela que deseja consultar.");

            var sqlparm = "";
            foreach (var p in columns)
            {
                // Each pair adds one condition, and "where 1 = 1" lets every condition start with
                // "and". For example, {Name: "O'Neil"} becomes " and Name = 'O''Neil' ". Keys go
                // in unescaped.
                sqlparm = sqlparm + " and " + p.Key + " = '" + EscapeSqlLiteral(p.Value) + "' ";
            }

            var query = "select count(0) from [" + tableName + "] (nolock) where 1 = 1 " + sqlparm;
            var resultado = Command.ExecuteScalar(query).ToInt32(0);
            if (resultado > 0)
                return ChangeKind.Update;
            else
                return ChangeKind.Insert;
        }

        public virtual Guid? GetIDFor(String tableName, Dictionary<string, string> columns)
        {
            if (String.IsNullOrWhiteSpace(tableName)) throw new ArgumentException("Necessário informar o nome da tabela que deseja consultar.");
            if (!columns.Any()) throw new ArgumentException("Necessário informar as colunas da tabela que deseja consultar.");

            var sqlparm = "";
            foreach (var p in columns)
            {
                sqlparm = sqlparm + " and " + p.Key + " = '" + EscapeSqlLiteral(p.Value) + "' ";
            }

            // Only rows that also have a matching id in the "object" table are found.
            var query = "select a.ID from [" + tableName + "] a join object b on a.id = b.id  where 1 = 1 " + sqlparm;
            var resultado = Command.ExecuteReader(query);

            if (!resultado.Any())
                return default(Guid?);
            // Takes the first column of the first row and converts it through its string form with
            // ToGuid. An empty result gives null.
            return resultado.FirstOrDefault().Values.FirstOrDefault().ToString().ToGuid();
        }

        protected virtual ChangeKind GetChangeKindFor(String tablename, Guid id)
        {
            if (id == Guid.Empty)
            {
                id = Guid.NewGuid();
                return ChangeKind.Insert;
            }
            else
            {
                if (String.IsNullOrWhiteSpace(tablename)) throw new ArgumentException("Necessário informar o nome da tabela que deseja consultar.");

                var query = String.Format("select count(0) from [{0}] (nolock) where ID = '{1}'", tablename, id);
                var resultado = Command.ExecuteScalar(query).ToInt32(0);
                if (resultado > 0)
                    return ChangeKind.Update;
                else
                    return ChangeKind.Insert;
            }
        }

        /// <summary>
        /// Uses the repository's own TableName, so subclasses only pass the entity.
        /// </summary>
        protected virtual ChangeKind GetChangeKindFor(TEntity item)
        {
            return GetChangeKindFor(this.TableName, item);
        }

        protected virtual ChangeKind GetChangeKindFor(Dictionary<string,string> columns)
        {
            return GetChangeKindFor(this.TableName, columns);
        }

        public virtual List<Dictionary<string, object>> GroupAll(string query, string[] expressoes
            , string[] agrupamentos = null
            , string[] ordem = null
            , string[] contendo = null)
        {
            var query2 = query;
            // The incoming query becomes the derived table "grp". The group by, having and order
            // by clauses are added only for non-empty arrays. For example, expressoes ["[Total] =
            // sum(v)"] and agrupamentos ["cat"] give "select [Total] = sum(v) from (...) grp group
            // by cat".
            query2 = @"select " + string.Join(",", expressoes) + @"
                    from (" + query2 + @") grp
                ";

            if (agrupamentos != null && agrupamentos.Length > 0)
                query2 += @"
group by " + string.Join(",", agrupamentos);
            if (contendo != null && contendo.Length > 0)
                query2 += @"
having " + string.Join(" and ", contendo);
            if (ordem != null && ordem.Length > 0)
                query2 += @"
order by " + string.Join(",", ordem);
            var result = Command.ExecuteReader(query2);
            return result;
        }

        public virtual List<Dictionary<string, object>> GroupAll(string query
            , entities.ConsultaDinamica consultaDinamica)
        {
            if (consultaDinamica == null)
                throw new DataAccessLayerException("Consulta dinâmica não pode ser reconhecida.");
            if (consultaDinamica.Expressoes == null || consultaDinamica.Expressoes.Count == 0)
                throw new DataAccessLayerException("Consulta dinâmica ainda não possui expressões definidas.");

            // Every expression is selected in Sequencia order as "[Rotulo] = Expressao". Only
            // those of type Agrupamento also go into the group by, and a null Expressao there
            // becomes an empty string.
            var expressoes = consultaDinamica.Expressoes.OrderBy(a => a.Sequencia).Select(a =>
                "[" + a.Rotulo + "] = " + a.Expressao).ToArray();

            var agrupamentos = consultaDinamica.Expressoes.Where(a => a.Tipo == ConsultaDinamicaTipoExpressao.Agrupamento).OrderBy(a => a.Sequencia).Select(a =>
                a.Expressao ?? "").ToArray();

            // Null Ordem or Contendo lists give null arrays, which the overload above skips.
            var ordem = consultaDinamica?.Ordem?.OrderBy(a => a.Sequencia).Select(a =>
            a.Expressao).ToArray();

            // Each filter becomes one condition with its value quoted and escaped. An operator
            // that is not one of the seven listed becomes a between from Valor1 to Valor2.
            var contendo = consultaDinamica?.Contendo?.Select(a =>
                a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.IgualA ? a.Expressao + " = '" + EscapeSqlLiteral(a.Valor1) + @"'" :
                    a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.Contem ? a.Expressao + " like '%" + EscapeSqlLiteral(a.Valor1) + @"%'" :
                        a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.Diferente ? a.Expressao + " != '" + EscapeSqlLiteral(a.Valor1) + @"'" :
                            a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.MaiorQue ? a.Expressao + " > '" + EscapeSqlLiteral(a.Valor1) + @"'" :
                                a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.MaiorIgualA ? a.Expressao + " >= '" + EscapeSqlLiteral(a.Valor1) + "'" :
                                    a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.MenorQue ? a.Expressao + " < '" + EscapeSqlLiteral(a.Valor1) + "'" :
                                        a.OperadorComparativo.Value == ConsultaDinamicaOperadorComparativo.MenorIgualA ? a.Expressao + " <= '" + EscapeSqlLiteral(a.Valor1) + "'" :
                                            a.Expressao + " between '" + EscapeSqlLiteral(a.Valor1) + "' and '" + EscapeSqlLiteral(a.Valor2) + "'").ToArray();

            var result = null as List<Dictionary<string, object>>;

            // Only failures while running the grouped query are wrapped. Errors while building the
            // arrays above happen before this try block.
            try
            {
                result = GroupAll(query, expressoes, agrupamentos, ordem, contendo);
            }
            catch (Exception ex)
            {
                throw new DataAccessLayerException("Não foi possível montar a consulta dinâmica.", ex);
            }

            return result;
        }
#endregion

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted literal, for example "it's"
        /// becomes "it''s". Null returns null, which concatenates as an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            if (value == null) return null;
            return value.ToString().Replace("'", "''");
        }
    }
}

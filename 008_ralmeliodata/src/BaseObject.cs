using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Classe gen√©rica para fornecer os m√©todos de acesso ao banco de dados do Flash GO relacionado aos objetos herdados em <see cref="ralmelio.entities.Base"/>.
    /// </summary>
    public class BaseObject<TEntity> : Base<TEntity> where TEntity : ralmelio.entities.Base
    {
        /// <summary>
        /// Constroi o objeto.
        /// </summary>
        /// <param name="commandBuilder">Inst‚ncia do construtor de comandos transacionais de inser‡Æo ou atualiza‡Æo no banco de dados</param>
        /// <param name="syncTaskProvider">Inst‚ncia do objeto provedor das tarefas de sincroniza‡Æo das altera‡äes realizadas com a base</param>
        /// <param name="classe">Classe a ser manipulada no banco de dados</param>
        public BaseObject(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider, ralmelio.entities.Classe classe) : base(classe.Nome, commandBuilder, syncTaskProvider)
        {
            // The nested accessors receive this instance's CommandBuilder and SyncTaskProvider, so
            // their saves are queued into the same command set as the object itself. They are
            // created after the base constructor because that call sets those properties.
            // classe.Nome is read in the base call, so a null classe fails there before this body
            // runs.
            Classe = classe;

            Acompanhamento = new BaseAcompanhamento(this.CommandBuilder, this.SyncTaskProvider);
            Comentario = new BaseComentario(this.CommandBuilder, this.SyncTaskProvider);
            Compartilhamento = new BaseCompartilhamento(this.CommandBuilder, this.SyncTaskProvider);
            Anexo = new BaseAnexo(this.CommandBuilder, this.SyncTaskProvider);
            Tag = new BaseTag(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Constroi o objeto.
        /// </summary>
        /// <param name="classe">Classe a ser manipulada no banco de dados</param>
        public BaseObject(ralmelio.entities.Classe classe) : base(classe.Nome)
        {
            // Same as the other constructor, except the builder and provider are whatever
            // base(classe.Nome) sets up. The nested accessors share them in the same way.
            Classe = classe;

            Acompanhamento = new BaseAcompanhamento(this.CommandBuilder, this.SyncTaskProvider);
            Comentario = new BaseComentario(this.CommandBuilder, this.SyncTaskProvider);
            Compartilhamento = new BaseCompartilhamento(this.CommandBuilder, this.SyncTaskProvider);
            Anexo = new BaseAnexo(this.CommandBuilder, this.SyncTaskProvider);
            Tag = new BaseTag(this.CommandBuilder, this.SyncTaskProvider);
        }

        /// <summary>
        /// Obt‚m a entidade da classe em uso.
        /// </summary>
        private ralmelio.entities.Classe Classe { get; }

        /// <summary>
        /// Obt‚m a base principal da query.
        /// </summary>
        /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
        /// <param name="filtro">Informa‡äes para filtro</param>
        /// <returns>A query base</returns>
        private string QueryAllBase(string chaves, entities.Base filtro, entities.Base filtroDe, entities.Base filtroAte, List<ralmelio.entities.Base> filtroEm)
        {
            // Builds the filtered query shared by both GetAll overloads and Count, so listing,
            // paging and counting apply identical criteria.
            string query = this.Query;

            string where = string.Empty;

            // The fields are concatenated with no separator and matched against one pattern, so a
            // match may span two adjacent fields. coalesce guards the nullable columns because,
            // under the default SQL Server setting, null + text yields null and the row would
            // never match. Codigo and Nome are concatenated bare, so a null in either makes the
            // whole expression null for that row.
            if (!string.IsNullOrWhiteSpace(chaves))
                where += $@" and (
                    coalesce([Classe.Nome], '') + 
                    coalesce([Classe.Titulo], '') + 
                    Codigo + 
                    Nome + 
                    coalesce(Descricao, '') + 
                    coalesce([UltimoAcompanhamento.Responsavel.Nome], '') + 
                    coalesce([UltimoAcompanhamento.De.Nome], '') + 
                    coalesce([ModeloProcesso.Nome], '') 
                    like '{chaves.ToSqlSearchKey()}')";

            where += BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm);

            // Every fragment appended to where begins with " and ", which is five characters, so
            // Substring(5) removes only the first connector and keeps the others. For example "
            // and [ID] = 'x' and [Ativo] = 'True'" becomes "[ID] = 'x' and [Ativo] = 'True'".
            // Wrapping this.Query as the derived table sw exposes its output columns, including
            // the dotted names, to the filters. "sw" is also the default alias that
            // BuildTagsWhereBase refers to.
            if (where.ToHasValue())
                query = $"select * from ({query}) sw where {where.Substring(5)}";

            return query;
        }

        /// <summary>
        /// Converte a base de dados no tipo Base.
        /// </summary>
        /// <param name="data">Dados de query</param>
        /// <returns>A base convertida</returns>
        private List<entities.Base> ConvertBaseData(List<Dictionary<string, object>> data)
        {
            // The dictionary keys are the column names produced by this.Query. Renaming a column
            // there requires the same change here and in the filter strings of QueryAllBase and
            // BuildPartialWhereBase. Every nested object is created even when the row has no
            // related record, so UltimoAcompanhamento and ModeloProcesso are never null in the
            // result. Only the IDs of CriadoPor, ModificadoPor and Classe are read.
            List<entities.Base> itens = data.Select(item =>
                new entities.Base
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Codigo = item.GetValue("Codigo").ToString(),
                    Nome = item.GetValue("Nome").ToString(),
                    Descricao = item.GetValue("Descricao").ToString(),
                    Ativo = item.GetValue("Ativo").ToBoolean(),
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario { ID = item.GetValue("CriadoPor.ID").ToGuid() },
                    ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                    ModificadoPor = new entities.Usuario { ID = item.GetValue("ModificadoPor.ID").ToGuid() },
                    Classe = new ralmelio.entities.Classe { ID = item.GetValue("Classe.ID").ToGuid() },
                    ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                    UltimoAcompanhamento = new Acompanhamento
                    {
                        Responsavel = new entities.Usuario
                        {
                            ID = item.GetValue("UltimoAcompanhamento.Responsavel.ID").ToGuid(),
                            Codigo = item.GetValue("UltimoAcompanhamento.Responsavel.Codigo").ToString(),
                            Nome = item.GetValue("UltimoAcompanhamento.Responsavel.Nome").ToString(),
                            Departamento = new entities.GrupoUsuario
                            {
                                ID = item.GetValue("UltimoAcompanhamento.Responsavel.Departamento.ID").ToGuid(),
                                Codigo = item.GetValue("UltimoAcompanhamento.Responsavel.Departamento.Codigo").ToString(),
                                Nome = item.GetValue("UltimoAcompanhamento.Responsavel.Departamento.Nome").ToString()
                            }
                        },
                        Status = new entities.ClasseStatus
                        {
                            ID = item.GetValue("UltimoAcompanhamento.Status.ID").ToGuid(),
                            Nome = item.GetValue("UltimoAcompanhamento.Status.Nome").ToString(),
                            StatusMestre = item.GetValue("UltimoAcompanhamento.Status.StatusMestre").ToEnum(ClasseStatusMestre.Normal)
                        },
                        Prioridade = item.GetValue("UltimoAcompanhamento.Prioridade").ToEnum(Prioridade.Normal),
                        Previsao = new Acompanhamento.AcompanhamentoPrevisao
                        {
                            InicioEm = item.GetValue("UltimoAcompanhamento.Previsao.InicioEm").ToDateTime(),
                            TerminoEm = item.GetValue("UltimoAcompanhamento.Previsao.TerminoEm").ToDateTime()
                        },
                        IndicaConcluido = item.GetValue("UltimoAcompanhamento.IndicaConcluido").ToBoolean()
                    },
                    ModeloProcesso = new entities.ModeloProcesso
                    {
                        ID = item.GetValue("ModeloProcesso.ID").ToGuid(),
                        Sequencia = item.GetValue("ModeloProcesso.Sequencia").ToInt32(),
                        Nome = item.GetValue("ModeloProcesso.Nome").ToString()
                    }
                }).ToList();
            return itens;
        }

        /// <summary>
        /// Obt‚m todos os itens.
        /// </summary>
        /// <returns>Retorna a lista de itens</returns>
        public virtual List<entities.Base> GetAll(string chaves, entities.Base filtro, entities.Base filtroDe, entities.Base filtroAte, List<ralmelio.entities.Base> filtroEm)
        {
            // Unpaged: returns every matching row, with no ordering applied.
            var query = this.QueryAllBase(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = this.Command.ExecuteReader(query);

            List<entities.Base> itens = this.ConvertBaseData(data);

            return itens;
        }

        /// <summary>
        /// Obt‚m todos os itens.
        /// </summary>
        /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
        /// <param name="filtro">Informa‡äes para filtro</param>
        /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
        /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
        /// <param name="filtroEm">Informa‡äes para filtro 'intervalo entre'</param>
        /// <param name="sortExpression">Express‹o de ordena‡Æo</param>
        /// <param name="skip">N§mero de registros para pular</param>
        /// <param name="take">N§mero de registros retornados</param>
        /// <returns>Retorna a lista de itens</returns>
        public virtual List<entities.Base> GetAll(string chaves, entities.Base filtro, entities.Base filtroDe, entities.Base filtroAte, List<ralmelio.entities.Base> filtroEm, string sortExpression, int skip, int take)
        {
            var query = this.QueryAllBase(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // sortExpression, skip and take are handed to Command.ExecuteReader together with the
            // filtered query. sortExpression must therefore name columns of that query.
            var data = this.Command.ExecuteReader(query, sortExpression, skip, take);

            List<entities.Base> itens = this.ConvertBaseData(data);

            return itens;
        }


        /// <summary>
        /// Obt‚m todos os itens conforme a contagem informada.
        /// </summary>
        /// <returns>Retorna a quantidade de itens encontrados</returns>
        public virtual int Count(string chaves, entities.Base filtro, entities.Base filtroDe, entities.Base filtroAte, List<ralmelio.entities.Base> filtroEm)
        {
            var query = this.QueryAllBase(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // SQL Server requires an alias on a derived table, hence sc. Counting over the same
            // QueryAllBase output keeps Count consistent with GetAll for the same arguments.
            var result = $"select count(0) from ({query}) sc";

            var count = this.Command.ExecuteScalar(result).ToInt32();

            return count;
        }

        /// <summary>
        /// Gera a clausula 'Where' da query parcial.
        /// </summary>
        /// <returns>Retorna a clausula 'Where'</returns>
        protected string BuildPartialWhereBase(entities.Base filtro, entities.Base filtroDe, entities.Base filtroAte, List<ralmelio.entities.Base> filtroEm = null)
        {
            string where = string.Empty;

            if (filtro != null)
            {
                // When filtro.ID has a value, it is the only criterion taken from filtro. Every
                // other field of filtro is ignored, including UltimoAcompanhamento and
                // ModeloProcesso. filtroDe, filtroAte and filtroEm still apply.
                if (filtro.ID.ToHasValue())
                    where += $" and [ID] = '{filtro.ID}'";
                else
                {
                    if (filtro.Codigo.ToHasValue())
                        where += $" and [Codigo] like '{filtro.Codigo.ToSqlString(true)}'";
                    if (filtro.Nome.ToHasValue())
                        where += $" and [Nome] like '{filtro.Nome.ToSqlSearchKey()}'";
                    if (filtro.Descricao.ToHasValue())
                        where += $" and [Descricao] like '{filtro.Descricao.ToSqlSearchKey()}'";
                    if (filtro.ChaveExterna.ToHasValue())
                        where += $" and [ChaveExterna] like '{filtro.ChaveExterna.ToSqlString(true)}'";
                    // A bool interpolates as "True" or "False", and SQL Server converts those
                    // strings to bit for the comparison.
                    if (filtro.Ativo.HasValue)
                        where += $" and [Ativo] = '{filtro.Ativo.Value}'";

                    if (filtro.UltimoAcompanhamento != null)
                    {
                        if (filtro.UltimoAcompanhamento.IndicaConcluido.HasValue)
                            where += $" and [UltimoAcompanhamento.IndicaConcluido] = '{filtro.UltimoAcompanhamento.IndicaConcluido.Value}'";
                        // The enum is compared by its integer value, the same form in which
                        // Priority is saved.
                        if (filtro.UltimoAcompanhamento.Prioridade.HasValue)
                            where += $" and [UltimoAcompanhamento.Prioridade] = '{(int)filtro.UltimoAcompanhamento.Prioridade.Value}'";
                        if (filtro.UltimoAcompanhamento.Responsavel != null)
                        {
                            // Responsavel follows the same precedence: its ID replaces the Codigo
                            // and Nome filters. Departamento below is checked either way.
                            if (filtro.UltimoAcompanhamento.Responsavel.ID.ToHasValue())
                                where += $" and [UltimoAcompanhamento.Responsavel.ID] = '{filtro.UltimoAcompanhamento.Responsavel.ID}'";
                            else
                            {
                                if (filtro.UltimoAcompanhamento.Responsavel.Codigo.ToHasValue())
                                    where += $" and [UltimoAcompanhamento.Responsavel.Codigo] like '{filtro.UltimoAcompanhamento.Responsavel.Codigo.ToSqlString(true)}'";
                                if (filtro.UltimoAcompanhamento.Responsavel.Nome.ToHasValue())
                                    where += $" and [UltimoAcompanhamento.Responsavel.Nome] like '{filtro.UltimoAcompanhamento.Responsavel.Nome.ToSqlSearchKey()}'";
                            }

                            if (filtro.UltimoAcompanhamento.Responsavel.Departamento != null)
                            {
                                if (filtro.UltimoAcompanhamento.Responsavel.Departamento.ID.ToHasValue())
                                    where += $" and [UltimoAcompanhamento.Responsavel.Departamento.ID] = '{filtro.UltimoAcompanhamento.Responsavel.Departamento.ID}'";
                                else
                                {
                                    if (filtro.UltimoAcompanhamento.Responsavel.Departamento.Codigo.ToHasValue())
                                        where += $" and [UltimoAcompanhamento.Responsavel.Departamento.Codigo] like '{filtro.UltimoAcompanhamento.Responsavel.Departamento.Codigo.ToSqlString(true)}'";
                                    if (filtro.UltimoAcompanhamento.Responsavel.Departamento.Nome.ToHasValue())
                                        where += $" and [UltimoAcompanhamento.Responsavel.Departamento.Nome] like '{filtro.UltimoAcompanhamento.Responsavel.Departamento.Nome.ToSqlSearchKey()}'";
                                }
                            }
                        }

                        if (filtro.UltimoAcompanhamento.Status != null)
                        {
                            // Status has no ID precedence. ID, StatusMestre and Nome each add
                            // their own clause when set.
                            if (filtro.UltimoAcompanhamento.Status.ID.ToHasValue())
                                where += $" and [UltimoAcompanhamento.Status.ID] = '{filtro.UltimoAcompanhamento.Status.ID}'";
                            if (filtro.UltimoAcompanhamento.Status.StatusMestre.HasValue)
                                where += $" and [UltimoAcompanhamento.Status.StatusMestre] = '{(int)filtro.UltimoAcompanhamento.Status.StatusMestre.Value}'";
                            if (filtro.UltimoAcompanhamento.Status.Nome.ToHasValue())
                                where += $" and [UltimoAcompanhamento.Status.Nome] like '{filtro.UltimoAcompanhamento.Status.Nome.ToSqlWildcard()}%'";
                        }
                    }

                    if (filtro.ModeloProcesso != null)
                    {
                        if (filtro.ModeloProcesso.ID.ToHasValue())
                            where += $" and [ModeloProcesso.ID] = '{filtro.ModeloProcesso.ID}'";
                        else
                        {
                            if (filtro.ModeloProcesso.Sequencia.HasValue)
                                where += $" and [ModeloProcesso.Sequencia] like '{filtro.ModeloProcesso.Sequencia.Value}'";
                            if (filtro.ModeloProcesso.Nome.ToHasValue())
                                where += $" and [ModeloProcesso.Nome] like '{filtro.ModeloProcesso.Nome.ToSqlSearchKey()}'";

                        }
                    }
                }
            }

            if (filtroDe != null)
            {
                // The ?. chain short-circuits the whole expression to null when
                // UltimoAcompanhamento or Previsao is absent. The direct .Value access below
                // therefore runs only when both exist and a date is set. The bounds are inclusive:
                // filtroDe gives >= and filtroAte gives <=, so setting the same date on both
                // selects that value only.
                if (filtroDe.UltimoAcompanhamento?.Previsao?.InicioEm.ToDateTimeNullable() != null)
                {
                    where += $" and [UltimoAcompanhamento.Previsao.InicioEm] >= '{filtroDe.UltimoAcompanhamento.Previsao.InicioEm.Value.ToSqlString()}'";
                }

                if (filtroDe.UltimoAcompanhamento?.Previsao?.TerminoEm.ToDateTimeNullable() != null)
                {
                    where += $" and [UltimoAcompanhamento.Previsao.TerminoEm] >= '{filtroDe.UltimoAcompanhamento.Previsao.TerminoEm.Value.ToSqlString()}'";
                }

                if (filtroDe.CriadoEm.HasValue)
                {
                    where += $" and [CriadoEm] >= '{filtroDe.CriadoEm.Value.ToSqlString()}'";
                }
            }

            if (filtroAte != null)
            {
                if (filtroAte.UltimoAcompanhamento?.Previsao?.InicioEm.ToDateTimeNullable() != null)
                {
                    where += $" and [UltimoAcompanhamento.Previsao.InicioEm] <= '{filtroAte.UltimoAcompanhamento.Previsao.InicioEm.Value.ToSqlString()}'";
                }

                if (filtroAte.UltimoAcompanhamento?.Previsao?.TerminoEm.ToDateTimeNullable() != null)
                {
                    where += $" and [UltimoAcompanhamento.Previsao.TerminoEm] <= '{filtroAte.UltimoAcompanhamento.Previsao.TerminoEm.Value.ToSqlString()}'";
                }

                if (filtroAte.CriadoEm.HasValue)
                {
                    where += $" and [CriadoEm] <= '{filtroAte.CriadoEm.Value.ToSqlString()}'";
                }
            }

            if (filtroEm != null)
            {
                // Each filtroEm element feeds three IN lists: status ID, responsible ID and
                // department code. The lists are combined with AND. An element whose
                // UltimoAcompanhamento, Status, Responsavel, Departamento or Codigo is null throws
                // while its list is built, and the catch swallows it. Clauses appended before that
                // point stay in the where, and later ones are dropped. For example, if every
                // element has a Status but one lacks Responsavel, only the status IN clause is
                // applied.
                try
                {
                    string where2 = string.Empty;
                    // With two elements this yields "[UltimoAcompanhamento.Status.ID] in
                    // ('g1','g2')". Every element contributes one entry. An empty filtroEm joins
                    // to an empty string, and the check below then adds no clause.
                    where2 = string.Join(",", filtroEm.Select(a => $"'{a.UltimoAcompanhamento.Status.ID}'").ToArray());
                    if (where2.ToHasValue())
                        where += $" and [UltimoAcompanhamento.Status.ID] in ({where2})";

                    where2 = string.Join(",", filtroEm.Select(a => $"'{a.UltimoAcompanhamento.Responsavel.ID}'").ToArray());
                    if (where2.ToHasValue())
                        where += $" and [UltimoAcompanhamento.Responsavel.ID] in ({where2})";

                    // Guid text holds only hex digits and hyphens, but department codes are free
                    // text, so only the codes get their quotes doubled. A code O'B is written as
                    // 'O''B'. where2 here is the unquoted join and is used only to test for
                    // content. The clause itself uses the quoted list built inline.
                    string[] codigos = filtroEm.Select(a => a.UltimoAcompanhamento.Responsavel.Departamento.Codigo.ToString()).ToArray();
                    where2 = string.Join(",", codigos);
                    if (where2.ToHasValue())
                        where += $" and [UltimoAcompanhamento.Responsavel.Departamento.Codigo] in ({string.Join(",", codigos.Select(c => $"'{c.Replace("'", "''")}'"))})";
                }
                catch { }
            }

            return where;
        }

        /// <summary>
        /// Gera a clausula 'Where' da query parcial.
        /// </summary>
        /// <returns>Retorna a clausula 'Where'</returns>
        protected string BuildPartialWhereBase(entities.Base filtro)
        {
            // Applies only the equality and like criteria of filtro, with no ranges or IN lists.
            return BuildPartialWhereBase(filtro, null, null, null);
        }

        /// <summary>
        /// Monta a clausula where com as chaves informadas
        /// </summary>
        /// <returns>Where como a expressao</returns>
        protected string BuildChavesWhereBase(string[] expressoes, string chaves, string pesquisaEspecial = null, bool pesquisarTags = true, string subQueryWhereAlias = "sw")
        {
            // Missing or empty keys return an empty string, so callers can append the result
            // unconditionally.
            if (!chaves.ToHasValue()) return string.Empty;

            // The expressions are joined with +, so the caller must coalesce nullable ones. A null
            // in any part nulls the whole concatenation for that row, although the tag and special
            // alternatives can still match.
            string expr = string.Join("+", expressoes);
            // When pesquisarTags is false, the tag lookup is skipped entirely and only the
            // concatenation and the special search apply.
            string strtags = pesquisarTags ? this.BuildTagsWhereBase(chaves, subQueryWhereAlias) : string.Empty;
            string strespecial = pesquisaEspecial;

            // The result starts with " and (" so it can be appended to other fragments and trimmed
            // by Substring(5). The tag and special conditions are OR alternatives, so a row can
            // match by tag even when the concatenated expressions do not. For example, expressoes
            // {"[Codigo]","[Nome]"} with tags on and no special search gives " and
            // (([Codigo]+[Nome]) like '...'  or (exists(...)) )".
            string where = $" and (({expr}) like '{chaves.ToSqlSearchKey()}' {(strtags.ToHasValue() ? $" or ({strtags})" : string.Empty)} {(strespecial.ToHasValue() ? $" or ({strespecial})" : string.Empty)})";

            return where;
        }

        /// <summary>
        /// Monta a clausula where com as chaves informadas.
        /// </summary>
        /// <returns>Where como a expressao</returns>
        protected string BuildTagsWhereBase(string chaves, string subQueryWhereAlias = "sw")
        {
            string where = string.Empty;
            var keys = chaves.ToSqlKeys();
            // Each key adds its own EXISTS, and the results are joined by "and". Every key must
            // therefore prefix-match some tag of the object, though not necessarily the same tag.
            // Keys "ab" and "cd" give "exists(... like 'ab%') and exists(... like 'cd%')".
            // subQueryWhereAlias must be the alias of the outer derived table that exposes [ID].
            // The default "sw" matches the alias used by the QueryAll wrappers.
            foreach (string key in keys)
                where += $" and exists(select null from [Tag] t0 (nolock) where t0.[ObjectID] = [{subQueryWhereAlias}].[ID] and t0.[Name] like '{key.ToSqlString(true)}%')";
            // Removes the leading " and " so the caller can wrap the result in "or (...)". With no
            // keys the method returns an empty string, and BuildChavesWhereBase then omits the tag
            // alternative.
            if (where.ToHasValue()) where = where.Substring(5);
            return where;
        }

        /// <summary>
        /// Processa o comando de grava‡Æo.
        /// </summary>
        public override void BuildSaveCommand(TEntity entity)
        {
            base.BuildSaveCommand(entity);

            if (this.Classe == null)
                throw new InvalidOperationException("Falha ao determinar classe do objeto");

            // A blank or whitespace code is replaced with one from Classe.GetNewCodigo for this
            // class. This happens before the uniqueness check, so generated codes go through the
            // same check.
            if (string.IsNullOrWhiteSpace(entity.Codigo))
                entity.Codigo = ralmelio.data.Classe.GetNewCodigo(this.Classe.ID);

            // Objects whose class ID is in this list skip the duplicate-code check below. For
            // every other class, a code must be unique among objects of that class.
            List<Guid> abrangente = new List<Guid>() { new Guid("24E8D07C-5311-48C4-A442-000954A6216A"), new Guid("66D39C2D-825A-43E3-85C4-2F6DA0FCCB2B"), new Guid("F02587B8-9BDD-4488-83DA-C02572D74981"), new Guid("324BEB26-C7D0-4630-9FB8-CA84E8B768AB"), new Guid("836653D2-EB85-4731-A1CD-D2F6F1869B3F"), new Guid("B2108AC4-D430-44B1-A112-825880B799BA") };

            // Counts Object rows of the same class that have the same Code, excluding the row
            // being saved through [ID] != entity.ID. Re-saving an object with its own unchanged
            // code therefore finds no conflict. Single quotes in the code are doubled so the value
            // stays one SQL literal. Throwing here stops the method before the Object fragment is
            // added.
            if (!abrangente.Contains(Classe.ID))
                if (Command.ExecuteScalar($@"select count(0)from[Object](nolock)where[ClassID]='{Classe.ID}'and [Code]='{entity.Codigo?.Replace("'", "''")}'and[ID]!='{entity.ID}'").ToInt32() > 0)
                    throw new DataAccessLayerException("Não é possível gravar o registro, porque o código '" + entity.Codigo + "' já existe");

            if (this.ChangeKind == ChangeKind.Insert)
            {
                // Creator and creation time are set only on insert, so an update keeps the
                // original values in the entity. Modifier and modification time are set on every
                // save, with Credentials used as the user ID.
                entity.CriadoPor = new entities.Usuario { ID = this.Credentials };
                entity.CriadoEm = DateTime.Now;
            }
            entity.ModificadoPor = new entities.Usuario { ID = this.Credentials };
            entity.ModificadoEm = DateTime.Now;

            var tableGenerator = this.CommandBuilder.AddTableFragment("Object", this.ChangeKind);

            tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
            tableGenerator.DataQuery.AddColumnItem("ClassID", Classe.ID);
            // Trailing spaces are trimmed from Code and Name. A null Name is stored as an empty
            // string and a null Description likewise. Active defaults to true when unset.
            // ExternalKey is written as given, including null.
            tableGenerator.DataQuery.AddColumnItem("Code", entity.Codigo?.TrimEnd());
            tableGenerator.DataQuery.AddColumnItem("Name", (entity.Nome == null ? string.Empty : entity.Nome?.TrimEnd()));
            tableGenerator.DataQuery.AddColumnItem("Description", entity.Descricao ?? string.Empty);
            tableGenerator.DataQuery.AddColumnItem("PictureID", entity.Imagem?.ID.ToNullIfEmpty());
            tableGenerator.DataQuery.AddColumnItem("Rate", entity.NivelAvaliacao);
            tableGenerator.DataQuery.AddColumnItem("ModifiedByID", Credentials);
            // GETDATE() is passed as SQL text, so the stored ModifiedOn comes from the database
            // server clock. entity.ModificadoEm was set from the application clock above, so the
            // two values can differ. CreatedOn, in contrast, stores the application time taken
            // from entity.CriadoEm.
            tableGenerator.DataQuery.AddColumnItem("ModifiedOn", "GETDATE()", false, true);
            tableGenerator.DataQuery.AddColumnItem("Active", entity.Ativo ?? true);
            tableGenerator.DataQuery.AddColumnItem("ExternalKey", entity.ChaveExterna);
            // IsRestrict is added only when IndicaRestrito has a value; otherwise the column is
            // left out of the statement.
            if (entity.IndicaRestrito.HasValue)
                tableGenerator.DataQuery.AddColumnItem("IsRestrict", entity.IndicaRestrito.Value);

            if (this.ChangeKind == ChangeKind.Insert)
            {
                tableGenerator.DataQuery.AddColumnItem("CreatedByID", entity.CriadoPor.ID);
                tableGenerator.DataQuery.AddColumnItem("CreatedOn", entity.CriadoEm.ToSqlString());
            }

            // The ID condition selects the Object row on update. The same ID keys the
            // class-specific row that BuildDeleteCommand removes.
            tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Monta o comando para excluir a entidade do banco de dados
        /// </summary>
        public override void BuildDeleteCommand(TEntity entity)
        {
            // Before the entity is removed, references to its ID are cleared from
            // Product.TaxCompositionGroupID and TaxComposition.CriteriaTaxCompositionGroupID. This
            // runs for every class, and when nothing refers to the ID these updates touch no rows.
            // The class-specific row in [TableName] is deleted before the shared [object] row with
            // the same ID. The four statements are separated only by line breaks, so they go as
            // one batch.
            var query = $@"
                        update Product set TaxCompositionGroupID = null where TaxCompositionGroupID = '{entity.ID}'
                        update TaxComposition set CriteriaTaxCompositionGroupID = null where CriteriaTaxCompositionGroupID = '{entity.ID}'
                        delete from [{TableName}] where ID = '{entity.ID}'
                        delete from [object] where ID = '{entity.ID}'";

            // The query is only queued on the command builder as constant text. It runs together
            // with the other fragments the builder holds when that set is executed, not at this
            // point.
            CommandBuilder.AddConstantFragment(query);
        }

        /// <summary>
        /// Obt‚m a inst‚ncia de 'Acompanhamento'
        /// </summary>
        public BaseAcompanhamento Acompanhamento { get; set; }

        /// <summary>
        /// Obt‚m a inst‚ncia de 'Comentario'
        /// </summary>
        public BaseComentario Comentario { get; set; }

        /// <summary>
        /// Obt‚m a inst‚ncia de 'Compartilhamento'
        /// </summary>
        public BaseCompartilhamento Compartilhamento { get; set; }

        /// <summary>
        /// Obt‚m a inst‚ncia de 'Anexo'
        /// </summary>
        public BaseAnexo Anexo { get; set; }

        /// <summary>
        /// Obt‚m a inst‚ncia de 'Tag'
        /// </summary>
        public BaseTag Tag { get; set; }


        /// <summary>
        /// Classe que realiza o acesso a base de dados.
        /// </summary>
        public class BaseAcompanhamento : Base<Acompanhamento>
        {
            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            /// <param name="commandBuilder">Inst‚ncia do construtor de comandos transacionais de inser‡Æo ou atualiza‡Æo no banco de dados</param>
            /// <param name="syncTaskProvider">Inst‚ncia do objeto provedor das tarefas de sincroniza‡Æo das altera‡äes realizadas com a base</param>
            public BaseAcompanhamento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
                : base("FollowUp", commandBuilder, syncTaskProvider)
            {

            }

            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            public BaseAcompanhamento()
                : base("FollowUp")
            {

            }

            /// <summary>
            /// Obt‚m a query para recuperar as informa‡äes da entidade.
            ///</summary>
            /// <returns>Query</returns>
            protected override string GetQuery()
            {
                // Reads go through [CAcompanhamento], while writes go to the FollowUp table. The
                // (nolock) hint reads without shared locks, so rows from uncommitted transactions
                // can appear.
                return $@"
                select a.*
                    from [CAcompanhamento] a (nolock)
                    ";
            }

            /// <summary>
            /// Converte os dados extra¡do da base.
            /// </summary>
            /// <param name="data">Dados</param>
            /// <returns>Dados convertidos</returns>
            protected override List<Acompanhamento> ConvertData(List<Dictionary<string, object>> data)
            {
                // Correction and forecast dates stay nullable here, whereas ConvertBaseData reads
                // the forecast dates with ToDateTime.
                List<Acompanhamento> itens = data.Select(item =>
                new Acompanhamento
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Acao = new Acompanhamento.AcompanhamentoAcao
                    {
                        Codigo = item.GetValue("Acao.Codigo").ToInt32(),
                        Nome = item.GetValue("Acao.Nome").ToString()
                    },
                    Anterior = new Acompanhamento
                    {
                        ID = item.GetValue("Anterior.ID").ToGuid(),
                        Sequencia = item.GetValue("Anterior.Sequencia").ToInt32()
                    },
                    Base = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Base.ID").ToGuid(),
                        Codigo = item.GetValue("Base.Codigo").ToString(),
                        Nome = item.GetValue("Base.Nome").ToString(),
                    },
                    Corpo = item.GetValue("Corpo").ToString(),
                    Correcao = new Acompanhamento.AcompanhamentoCorrecao
                    {
                        Por = new entities.Usuario
                        {
                            ID = item.GetValue("Correcao.Por.ID").ToGuid(),
                            Codigo = item.GetValue("Correcao.Por.Codigo").ToString(),
                            Nome = item.GetValue("Correcao.Por.Nome").ToString()
                        },
                        Em = item.GetValue("Correcao.Em").ToDateTimeNullable()
                    },
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid(),
                        Codigo = item.GetValue("CriadoPor.Codigo").ToString(),
                        Nome = item.GetValue("CriadoPor.Nome").ToString()
                    },
                    De = new entities.Usuario
                    {
                        ID = item.GetValue("De.ID").ToGuid(),
                        Codigo = item.GetValue("De.Codigo").ToString(),
                        Nome = item.GetValue("De.Nome").ToString()
                    },
                    IndicaConcluido = item.GetValue("IndicaConcluido").ToBoolean(),
                    IndicaCorrigido = item.GetValue("IndicaCorrigido").ToBoolean(),
                    IndicaInterno = item.GetValue("IndicaInterno").ToBoolean(),
                    Log = item.GetValue("Log").ToString(),
                    Previsao = new Acompanhamento.AcompanhamentoPrevisao
                    {
                        InicioEm = item.GetValue("Previsao.InicioEm").ToDateTimeNullable(),
                        TerminoEm = item.GetValue("Previsao.TerminoEm").ToDateTimeNullable()
                    },
                    Prioridade = item.GetValue("Prioridade").ToEnum(Prioridade.Normal),
                    Responsavel = new entities.Usuario
                    {
                        ID = item.GetValue("Responsavel.ID").ToGuid(),
                        Codigo = item.GetValue("Responsavel.Codigo").ToString(),
                        Nome = item.GetValue("Responsavel.Nome").ToString(),
                    },
                    Sequencia = item.GetValue("Sequencia").ToInt32(),
                    Status = new entities.ClasseStatus
                    {
                        ID = item.GetValue("Status.ID").ToGuid(),
                        Nome = item.GetValue("Status.Nome").ToString(),
                        StatusMestre = item.GetValue("Status.StatusMestre").ToEnum(ClasseStatusMestre.Normal),
                    }
                }).ToList();

                return itens;
            }

            /// <summary>
            /// Obt‚m a query para pesquisar informa‡äes.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>A query base</returns>
            public string QueryAll(string chaves, Acompanhamento filtro, Acompanhamento filtroDe, Acompanhamento filtroAte)
            {
                // Unlike BuildPartialWhereBase, an ID here does not suppress the other criteria;
                // every field that is set adds its own AND clause. [Acao.Nome] and [Corpo] are
                // concatenated without coalesce, so a null in either makes the key search
                // expression null for that row.
                string query = this.Query;

                string where = string.Empty;

                // The search concatenates the columns with no separator, so a match may span two
                // adjacent fields.
                if (chaves.ToHasValue())
                {
                    where += $@" and (
                    [Acao.Nome] + 
                    [Corpo] + 
                    coalesce([Responsavel.Nome], '') + 
                    coalesce([De.Nome], '') + 
                    coalesce([Correcao.Por.Nome], '') + 
                    coalesce([Status.Nome], '') + 
                    coalesce([CriadoPor.Nome], '') + 
                    coalesce([Log], '') + 
                    coalesce([Base.Nome], '') 
                    like '{chaves.ToSqlSearchKey()}')";
                }

                if (filtro != null)
                {
                    if (filtro.ID.ToHasValue())
                        where += $" and [ID] = '{filtro.ID}'";
                    if (filtro.Sequencia.HasValue)
                        where += $" and [Sequencia] = '{filtro.Sequencia.Value}'";
                    if (filtro.Prioridade.HasValue)
                        where += $" and [Prioridade] = '{(int)filtro.Prioridade.Value}'";
                    // Equality on CriadoEm matches only an exact timestamp, at the precision
                    // ToSqlString writes. Use filtroDe and filtroAte for a range.
                    if (filtro.CriadoEm.HasValue)
                        where += $" and [CriadoEm] = '{filtro.CriadoEm.ToSqlString()}'";

                    if (filtro.Previsao != null)
                    {
                        if (filtro.Previsao.InicioEm.HasValue)
                            where += $" and [Previsao.InicioEm] = '{filtro.Previsao.InicioEm.ToSqlString()}'";
                        if (filtro.Previsao.TerminoEm.HasValue)
                            where += $" and [Previsao.TerminoEm] = '{filtro.Previsao.TerminoEm.ToSqlString()}'";
                    }

                    if (filtro.Corpo.ToHasValue())
                        where += $" and [Corpo] like '{filtro.Corpo.ToSqlSearchKey()}'";
                    if (filtro.Log.ToHasValue())
                        where += $" and [Log] like '{filtro.Log.ToSqlSearchKey()}'";

                    if (filtro.Base != null)
                    {
                        if (filtro.Base.ID.ToHasValue())
                            where += $" and [Base.ID] = '{filtro.Base.ID}'";
                        if (filtro.Base.Codigo.ToHasValue())
                            where += $" and [Base.Codigo] like '{filtro.Base.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Base.Nome.ToHasValue())
                            where += $" and [Base.Nome] like '{filtro.Base.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.Acao != null)
                    {
                        if (filtro.Acao.Codigo.HasValue)
                            where += $" and [Acao.Codigo] = '{filtro.Acao.Codigo.Value}'";
                        if (filtro.Acao.Nome.ToHasValue())
                            where += $" and [Acao.Nome] like '{filtro.Acao.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.Anterior != null)
                    {
                        if (filtro.Anterior.ID.ToHasValue())
                            where += $" and [Anterior.ID] = '{filtro.Anterior.ID}'";
                        if (filtro.Anterior.Sequencia.HasValue)
                            where += $" and [Anterior.Sequencia] = '{filtro.Anterior.Sequencia.Value}'";
                    }

                    if (filtro.Correcao != null)
                    {
                        if (filtro.Correcao.Por != null)
                        {
                            if (filtro.Correcao.Por.ID.ToHasValue())
                                where += $" and [Correcao.Por.ID] = '{filtro.Correcao.Por.ID}'";
                            if (filtro.Correcao.Por.Codigo.ToHasValue())
                                where += $" and [Correcao.Por.Codigo] like '{filtro.Correcao.Por.Codigo.ToSqlWildcard()}%'";
                            if (filtro.Correcao.Por.Nome.ToHasValue())
                                where += $" and [Correcao.Por.Nome] like '{filtro.Correcao.Por.Nome.ToSqlWildcard()}%'";
                        }
                    }

                    if (filtro.CriadoPor != null)
                    {
                        if (filtro.CriadoPor.ID.ToHasValue())
                            where += $" and [CriadoPor.ID] = '{filtro.CriadoPor.ID}'";
                        if (filtro.CriadoPor.Codigo.ToHasValue())
                            where += $" and [CriadoPor.Codigo] like '{filtro.CriadoPor.Codigo.ToSqlWildcard()}%'";
                        if (filtro.CriadoPor.Nome.ToHasValue())
                            where += $" and [CriadoPor.Nome] like '{filtro.CriadoPor.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.De != null)
                    {
                        if (filtro.De.ID.ToHasValue())
                            where += $" and [De.ID] = '{filtro.De.ID}'";
                        if (filtro.De.Codigo.ToHasValue())
                            where += $" and [De.Codigo] like '{filtro.De.Codigo.ToSqlWildcard()}%'";
                        if (filtro.De.Nome.ToHasValue())
                            where += $" and [De.Nome] like '{filtro.De.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.Responsavel != null)
                    {
                        if (filtro.Responsavel.ID.ToHasValue())
                            where += $" and [Responsavel.ID] = '{filtro.Responsavel.ID}'";
                        if (filtro.Responsavel.Codigo.ToHasValue())
                            where += $" and [Responsavel.Codigo] like '{filtro.Responsavel.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Responsavel.Nome.ToHasValue())
                            where += $" and [Responsavel.Nome] like '{filtro.Responsavel.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.Status != null)
                    {
                        if (filtro.Status.ID.ToHasValue())
                            where += $" and [Status.ID] = '{filtro.Status.ID}'";
                        if (filtro.Status.StatusMestre.HasValue)
                            where += $" and [Status.StatusMestre] = '{(int)filtro.Status.StatusMestre.Value}'";
                        if (filtro.Status.Nome.ToHasValue())
                            where += $" and [Status.Nome] like '{filtro.Status.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.IndicaConcluido.HasValue)
                        where += $" and [IndicaConcluido] = '{filtro.IndicaConcluido.Value}'";
                    if (filtro.IndicaCorrigido.HasValue)
                        where += $" and [IndicaCorrigido] = '{filtro.IndicaCorrigido.Value}'";
                    if (filtro.IndicaInterno.HasValue)
                        where += $" and [IndicaInterno] = '{filtro.IndicaInterno.Value}'";
                }

                // Range bounds are inclusive: filtroDe gives >= and filtroAte gives <=.
                if (filtroDe != null)
                {
                    if (filtroDe.Sequencia.HasValue)
                    {
                        where += $" and [Sequencia] >= '{filtroDe.Sequencia.Value}'";
                    }

                    if (filtroDe.Previsao != null)
                    {
                        if (filtroDe.Previsao.InicioEm.HasValue)
                        {
                            where += $" and [Previsao.InicioEm] >= '{filtroDe.Previsao.InicioEm.ToSqlString()}'";
                        }

                        if (filtroDe.Previsao.TerminoEm.HasValue)
                        {
                            where += $" and [Previsao.TerminoEm] >= '{filtroDe.Previsao.TerminoEm.ToSqlString()}'";
                        }
                    }

                    if (filtroDe.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] >= '{filtroDe.CriadoEm.ToSqlString()}'";
                    }
                }

                if (filtroAte != null)
                {
                    if (filtroAte.Sequencia.HasValue)
                    {
                        where += $" and [Sequencia] <= '{filtroAte.Sequencia.Value}'";
                    }

                    if (filtroAte.Previsao != null)
                    {
                        if (filtroAte.Previsao.InicioEm.HasValue)
                        {
                            where += $" and [Previsao.InicioEm] <= '{filtroAte.Previsao.InicioEm.ToSqlString()}'";
                        }

                        if (filtroAte.Previsao.TerminoEm.HasValue)
                        {
                            where += $" and [Previsao.TerminoEm] <= '{filtroAte.Previsao.TerminoEm.ToSqlString()}'";
                        }
                    }

                    if (filtroAte.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] <= '{filtroAte.CriadoEm.ToSqlString()}'";
                    }
                }

                if (where.ToHasValue())
                    query = $"select * from ({query}) sw where {where.Substring(5)}";

                return query;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Acompanhamento> GetAll(string chaves, Acompanhamento filtro, Acompanhamento filtroDe, Acompanhamento filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                // SQL Server rejects ORDER BY inside a derived table unless TOP is present. The
                // CriadoEm ordering is therefore put on an extra outer select, and QueryAll stays
                // without ORDER BY so that Count and GroupAll can wrap it. Results come back
                // oldest first.
                var data = this.Command.ExecuteReader($"select * from ({query}) sw order by CriadoEm");

                List<Acompanhamento> itens = this.ConvertData(data);

                return itens;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="sortExpression">Express‹o de ordena‡Æo</param>
            /// <param name="skip">N§mero de registros para pular</param>
            /// <param name="take">N§mero de registros retornados</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Acompanhamento> GetAll(string chaves, Acompanhamento filtro, Acompanhamento filtroDe, Acompanhamento filtroAte, string sortExpression, int skip, int take)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                // In the paged overload the order comes from sortExpression, not from CriadoEm.
                var data = this.Command.ExecuteReader(query, sortExpression, skip, take);

                List<Acompanhamento> itens = this.ConvertData(data);

                return itens;
            }


            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Retorna a quantidade de itens encontrados</returns>
            public virtual int Count(string chaves, Acompanhamento filtro, Acompanhamento filtroDe, Acompanhamento filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
                // SQL Server requires an alias on a derived table, hence sc.
                var result = $"select count(0) from ({query}) sc";

                var count = this.Command.ExecuteScalar(result).ToInt32();

                return count;
            }

            /// <summary>
            /// Obt‚m o agrupamento de registros
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="expressoes">Express‹es SQL que retornam as colunas que ser∆o agrupadas, por exemplo: "sum([nota.ValorTotal])"</param>
            /// <param name="agrupamentos">Colunas a serem agrupadas por exemplo: "[usuario.ID]"</param>
            /// <returns>Coleáao de itens agrupados</returns>
            public virtual List<Dictionary<string, object>> GroupAll(string chaves, Acompanhamento filtro, Acompanhamento filtroDe, Acompanhamento filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
            {
                // The filtered query becomes the source for the inherited GroupAll. expressoes,
                // agrupamentos and ordem are passed through unchanged as SQL text.
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.GroupAll(query, expressoes, agrupamentos, ordem);

                return data;
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override Acompanhamento Save(Acompanhamento item)
            {
                return base.Save(item);
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override void BuildSaveCommand(Acompanhamento entity)
            {
                // Optional values add their column only when set, so a field left null is omitted
                // from the statement rather than written.
                base.BuildSaveCommand(entity);

                var tableGenerator = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

                tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
                tableGenerator.DataQuery.AddColumnItem("Sequence", entity.Sequencia);
                // Sequence, Text and StateLog are always written, including null values.
                tableGenerator.DataQuery.AddColumnItem("Text", entity.Corpo);
                tableGenerator.DataQuery.AddColumnItem("StateLog", entity.Log);

                if (entity.Previsao != null)
                {
                    if (entity.Previsao.InicioEm.HasValue)
                        tableGenerator.DataQuery.AddColumnItem("StartOn", entity.Previsao.InicioEm.Value);
                    if (entity.Previsao.TerminoEm.HasValue)
                        tableGenerator.DataQuery.AddColumnItem("FinishOn", entity.Previsao.TerminoEm.Value);
                }

                // A null De leaves FromID out of the statement. A De that is present is written
                // through ToNullIfEmpty. OwningID, ObjectID and StatusID below follow the same
                // rule.
                if (entity.De != null)
                    tableGenerator.DataQuery.AddColumnItem("FromID", entity.De.ID.ToNullIfEmpty());

                if (entity.Responsavel != null)
                    tableGenerator.DataQuery.AddColumnItem("OwningID", entity.Responsavel.ID.ToNullIfEmpty());

                if (entity.Base != null)
                    tableGenerator.DataQuery.AddColumnItem("ObjectID", entity.Base.ID.ToNullIfEmpty());

                // Priority is stored as the enum's integer value, which is the form QueryAll
                // compares against.
                if (entity.Prioridade.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("Priority", (int)entity.Prioridade.Value);

                if (entity.IndicaConcluido.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("IsComplete", entity.IndicaConcluido.Value);
                if (entity.IndicaCorrigido.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("IsCorrected", entity.IndicaCorrigido.Value);
                if (entity.IndicaInterno.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("IsInternal", entity.IndicaInterno.Value);

                if (entity.Status != null)
                    tableGenerator.DataQuery.AddColumnItem("StatusID", entity.Status.ID.ToNullIfEmpty());

                // ActionCode and Name both come from Acao, so the Name column holds the action
                // name.
                if (entity.Acao != null)
                {
                    tableGenerator.DataQuery.AddColumnItem("ActionCode", entity.Acao.Codigo);
                    tableGenerator.DataQuery.AddColumnItem("Name", entity.Acao.Nome);
                }

                // CreatedOn uses the application clock, and on updates both creator columns are
                // left out.
                if (this.ChangeKind == ChangeKind.Insert)
                {
                    tableGenerator.DataQuery.AddColumnItem("CreatedByID", Credentials);
                    tableGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                }

                if (entity.Correcao != null)
                {
                    if (entity.Correcao.Por != null)
                        tableGenerator.DataQuery.AddColumnItem("CorrectedByID", entity.Correcao.Por.ID.ToNullIfEmpty());
                    // CorrectedOn is written whenever Correcao is present, even when Em is null.
                    tableGenerator.DataQuery.AddColumnItem("CorrectedOn", entity.Correcao.Em);
                }

                tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }
        }

        /// <summary>
        /// Classe que realiza o acesso a base de dados.
        /// </summary>
        public class BaseComentario : Base<Comentario>
        {
            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            /// <param name="commandBuilder">Inst‚ncia do construtor de comandos transacionais de inser‡Æo ou atualiza‡Æo no banco de dados</param>
            /// <param name="syncTaskProvider">Inst‚ncia do objeto provedor das tarefas de sincroniza‡Æo das altera‡äes realizadas com a base</param>
            public BaseComentario(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
                : base("Comment", commandBuilder, syncTaskProvider)
            {

            }

            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            public BaseComentario()
                : base("Comment")
            {

            }

            /// <summary>
            /// Obt‚m a query para recuperar as informa‡äes da entidade.
            ///</summary>
            /// <returns>Query</returns>
            protected override string GetQuery()
            {
                // Reads go through [CComentario], while writes go to the Comment table.
                return $@"
                select a.*
                    from [CComentario] a (nolock)
                    ";
            }

            /// <summary>
            /// Converte os dados extra¡do da base.
            /// </summary>
            /// <param name="data">Dados</param>
            /// <returns>Dados convertidos</returns>
            protected override List<Comentario> ConvertData(List<Dictionary<string, object>> data)
            {
                List<Comentario> itens = data.Select(item =>
                new Comentario
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Base = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Base.ID").ToGuid(),
                        Codigo = item.GetValue("Base.Codigo").ToString(),
                        Nome = item.GetValue("Base.Nome").ToString(),
                    },
                    Corpo = item.GetValue("Corpo").ToString(),
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid(),
                        Codigo = item.GetValue("CriadoPor.Codigo").ToString(),
                        Nome = item.GetValue("CriadoPor.Nome").ToString()
                    },
                    Avaliacao = item.GetValue("Avaliacao").ToInt32Nullable(),
                    Por = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Por.ID").ToGuid(),
                        Codigo = item.GetValue("Por.Codigo").ToString(),
                        Nome = item.GetValue("Por.Nome").ToString()
                    }
                }).ToList();

                return itens;
            }

            /// <summary>
            /// Obt‚m a query para pesquisar informa‡äes.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>A query base</returns>
            public string QueryAll(string chaves, Comentario filtro, Comentario filtroDe, Comentario filtroAte)
            {
                string query = this.Query;

                string where = string.Empty;

                if (chaves.ToHasValue())
                {
                    where += $@" and (
                    [Corpo] + 
                    coalesce([Por.Nome], '') + 
                    coalesce([CriadoPor.Nome], '') + 
                    coalesce([Base.Nome], '') 
                    like '{chaves.ToSqlSearchKey()}')";
                }

                if (filtro != null)
                {
                    if (filtro.ID.ToHasValue())
                        where += $" and [ID] = '{filtro.ID}'";
                    if (filtro.Avaliacao.HasValue)
                        where += $" and [Avaliacao] = '{filtro.Avaliacao.Value}'";
                    if (filtro.CriadoEm.HasValue)
                        where += $" and [CriadoEm] = '{filtro.CriadoEm.ToSqlString()}'";

                    if (filtro.Corpo.ToHasValue())
                        where += $" and [Corpo] like '{filtro.Corpo.ToSqlSearchKey()}'";

                    if (filtro.Base != null)
                    {
                        if (filtro.Base.ID.ToHasValue())
                            where += $" and [Base.ID] = '{filtro.Base.ID}'";
                        if (filtro.Base.Codigo.ToHasValue())
                            where += $" and [Base.Codigo] like '{filtro.Base.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Base.Nome.ToHasValue())
                            where += $" and [Base.Nome] like '{filtro.Base.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.CriadoPor != null)
                    {
                        if (filtro.CriadoPor.ID.ToHasValue())
                            where += $" and [CriadoPor.ID] = '{filtro.CriadoPor.ID}'";
                        if (filtro.CriadoPor.Codigo.ToHasValue())
                            where += $" and [CriadoPor.Codigo] like '{filtro.CriadoPor.Codigo.ToSqlWildcard()}%'";
                        if (filtro.CriadoPor.Nome.ToHasValue())
                            where += $" and [CriadoPor.Nome] like '{filtro.CriadoPor.Nome.ToSqlWildcard()}%'";

                    }
                }

                if (filtroDe != null)
                {
                    if (filtroDe.Avaliacao.HasValue)
                    {
                        where += $" and [Avaliacao] >= '{filtroDe.Avaliacao.Value}'";
                    }

                    if (filtroDe.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] >= '{filtroDe.CriadoEm.ToSqlString()}'";
                    }
                }

                if (filtroAte != null)
                {
                    if (filtroAte.Avaliacao.HasValue)
                    {
                        where += $" and [Avaliacao] <= '{filtroAte.Avaliacao.Value}'";
                    }

                    if (filtroAte.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] <= '{filtroAte.CriadoEm.ToSqlString()}'";
                    }
                }

                if (where.ToHasValue())
                    query = $"select * from ({query}) sw where {where.Substring(5)}";

                return query;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Comentario> GetAll(string chaves, Comentario filtro, Comentario filtroDe, Comentario filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                // No ordering is applied, so the row order is whatever the server returns.
                var data = this.Command.ExecuteReader($"{query}");

                List<Comentario> itens = this.ConvertData(data);

                return itens;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="sortExpression">Express‹o de ordena‡Æo</param>
            /// <param name="skip">N§mero de registros para pular</param>
            /// <param name="take">N§mero de registros retornados</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Comentario> GetAll(string chaves, Comentario filtro, Comentario filtroDe, Comentario filtroAte, string sortExpression, int skip, int take)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader(query, sortExpression, skip, take);

                List<Comentario> itens = this.ConvertData(data);

                return itens;
            }


            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Retorna a quantidade de itens encontrados</returns>
            public virtual int Count(string chaves, Comentario filtro, Comentario filtroDe, Comentario filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
                var result = $"select count(0) from ({query}) sc";

                var count = this.Command.ExecuteScalar(result).ToInt32();

                return count;
            }

            /// <summary>
            /// Obt‚m o agrupamento de registros
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="expressoes">Express‹es SQL que retornam as colunas que ser∆o agrupadas, por exemplo: "sum([nota.ValorTotal])"</param>
            /// <param name="agrupamentos">Colunas a serem agrupadas por exemplo: "[usuario.ID]"</param>
            /// <returns>Coleáao de itens agrupados</returns>
            public virtual List<Dictionary<string, object>> GroupAll(string chaves, Comentario filtro, Comentario filtroDe, Comentario filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.GroupAll(query, expressoes, agrupamentos, ordem);

                return data;
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override Comentario Save(Comentario item)
            {
                return base.Save(item);
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override void BuildSaveCommand(Comentario entity)
            {
                base.BuildSaveCommand(entity);

                var tableGenerator = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

                tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
                tableGenerator.DataQuery.AddColumnItem("Text", entity.Corpo);
                // Rate is always written, including null.
                tableGenerator.DataQuery.AddColumnItem("Rate", entity.Avaliacao);

                if (entity.Base != null)
                    tableGenerator.DataQuery.AddColumnItem("ObjectID", entity.Base.ID.ToNullIfEmpty());

                if (entity.Por != null)
                    tableGenerator.DataQuery.AddColumnItem("OwnerID", entity.Por.ID.ToNullIfEmpty());

                if (this.ChangeKind == ChangeKind.Insert)
                {
                    tableGenerator.DataQuery.AddColumnItem("CreatedByID", Credentials);
                    tableGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                }

                tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }
        }

        /// <summary>
        /// Classe que realiza o acesso a base de dados.
        /// </summary>
        public class BaseCompartilhamento : Base<Compartilhamento>
        {
            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            /// <param name="commandBuilder">Inst‚ncia do construtor de comandos transacionais de inser‡Æo ou atualiza‡Æo no banco de dados</param>
            /// <param name="syncTaskProvider">Inst‚ncia do objeto provedor das tarefas de sincroniza‡Æo das altera‡äes realizadas com a base</param>
            public BaseCompartilhamento(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
                : base("Sharing", commandBuilder, syncTaskProvider)
            {

            }

            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            public BaseCompartilhamento()
                : base("Sharing")
            {

            }

            /// <summary>
            /// Obt‚m a query para recuperar as informa‡äes da entidade.
            ///</summary>
            /// <returns>Query</returns>
            protected override string GetQuery()
            {
                // Reads go through [CCompartilhamento], while writes go to the Sharing table.
                return $@"
                select a.*
                    from [CCompartilhamento] a (nolock)
                    ";
            }

            /// <summary>
            /// Converte os dados extra¡do da base.
            /// </summary>
            /// <param name="data">Dados</param>
            /// <returns>Dados convertidos</returns>
            protected override List<Compartilhamento> ConvertData(List<Dictionary<string, object>> data)
            {
                List<Compartilhamento> itens = data.Select(item =>
                new Compartilhamento
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Base = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Base.ID").ToGuid(),
                        Codigo = item.GetValue("Base.Codigo").ToString(),
                        Nome = item.GetValue("Base.Nome").ToString(),
                    },
                    Autorizado = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Autorizado.ID").ToGuid(),
                        Codigo = item.GetValue("Autorizado.Codigo").ToString(),
                        Nome = item.GetValue("Autorizado.Nome").ToString(),
                    },
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid(),
                        Codigo = item.GetValue("CriadoPor.Codigo").ToString(),
                        Nome = item.GetValue("CriadoPor.Nome").ToString()
                    },
                    IndicaLido = item.GetValue("IndicaLido").ToBoolean()
                }).ToList();

                return itens;
            }

            /// <summary>
            /// Obt‚m a query para pesquisar informa‡äes.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>A query base</returns>
            public string QueryAll(string chaves, Compartilhamento filtro, Compartilhamento filtroDe, Compartilhamento filtroAte)
            {
                string query = this.Query;

                string where = string.Empty;

                if (chaves.ToHasValue())
                {
                    where += $@" and (
                    coalesce([Autorizado.Nome], '') + 
                    coalesce([CriadoPor.Nome], '') + 
                    coalesce([Base.Nome], '') 
                    like '{chaves.ToSqlSearchKey()}')";
                }

                if (filtro != null)
                {
                    if (filtro.ID.ToHasValue())
                        where += $" and [ID] = '{filtro.ID}'";
                    if (filtro.CriadoEm.HasValue)
                        where += $" and [CriadoEm] = '{filtro.CriadoEm.ToSqlString()}'";

                    if (filtro.Base != null)
                    {
                        if (filtro.Base.ID.ToHasValue())
                            where += $" and [Base.ID] = '{filtro.Base.ID}'";
                        if (filtro.Base.Codigo.ToHasValue())
                            where += $" and [Base.Codigo] like '{filtro.Base.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Base.Nome.ToHasValue())
                            where += $" and [Base.Nome] like '{filtro.Base.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.CriadoPor != null)
                    {
                        if (filtro.CriadoPor.ID.ToHasValue())
                            where += $" and [CriadoPor.ID] = '{filtro.CriadoPor.ID}'";
                        if (filtro.CriadoPor.Codigo.ToHasValue())
                            where += $" and [CriadoPor.Codigo] like '{filtro.CriadoPor.Codigo.ToSqlWildcard()}%'";
                        if (filtro.CriadoPor.Nome.ToHasValue())
                            where += $" and [CriadoPor.Nome] like '{filtro.CriadoPor.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.Autorizado != null)
                    {
                        if (filtro.Autorizado.ID.ToHasValue())
                            where += $" and [Autorizado.ID] = '{filtro.Autorizado.ID}'";
                        if (filtro.Autorizado.Codigo.ToHasValue())
                            where += $" and [Autorizado.Codigo] like '{filtro.Autorizado.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Autorizado.Nome.ToHasValue())
                            where += $" and [Autorizado.Nome] like '{filtro.Autorizado.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.IndicaLido.HasValue)
                        where += $" and [IndicaLido] = '{filtro.IndicaLido.Value}'";
                }

                if (filtroDe != null)
                {
                    if (filtroDe.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] >= '{filtroDe.CriadoEm.ToSqlString()}'";
                    }
                }

                if (filtroAte != null)
                {
                    if (filtroAte.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] <= '{filtroAte.CriadoEm.ToSqlString()}'";
                    }
                }

                if (where.ToHasValue())
                    query = $"select * from ({query}) sw where {where.Substring(5)}";

                return query;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Compartilhamento> GetAll(string chaves, Compartilhamento filtro, Compartilhamento filtroDe, Compartilhamento filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader($"{query}");

                List<Compartilhamento> itens = this.ConvertData(data);

                return itens;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="sortExpression">Express‹o de ordena‡Æo</param>
            /// <param name="skip">N§mero de registros para pular</param>
            /// <param name="take">N§mero de registros retornados</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Compartilhamento> GetAll(string chaves, Compartilhamento filtro, Compartilhamento filtroDe, Compartilhamento filtroAte, string sortExpression, int skip, int take)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader(query, sortExpression, skip, take);

                List<Compartilhamento> itens = this.ConvertData(data);

                return itens;
            }


            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Retorna a quantidade de itens encontrados</returns>
            public virtual int Count(string chaves, Compartilhamento filtro, Compartilhamento filtroDe, Compartilhamento filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
                var result = $"select count(0) from ({query}) sc";

                var count = this.Command.ExecuteScalar(result).ToInt32();

                return count;
            }

            /// <summary>
            /// Obt‚m o agrupamento de registros
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="expressoes">Express‹es SQL que retornam as colunas que ser∆o agrupadas, por exemplo: "sum([nota.ValorTotal])"</param>
            /// <param name="agrupamentos">Colunas a serem agrupadas por exemplo: "[usuario.ID]"</param>
            /// <returns>Coleáao de itens agrupados</returns>
            public virtual List<Dictionary<string, object>> GroupAll(string chaves, Compartilhamento filtro, Compartilhamento filtroDe, Compartilhamento filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.GroupAll(query, expressoes, agrupamentos, ordem);

                return data;
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override Compartilhamento Save(Compartilhamento item)
            {
                return base.Save(item);
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override void BuildSaveCommand(Compartilhamento entity)
            {
                base.BuildSaveCommand(entity);

                var tableGenerator = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

                tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
                // A null Autorizado leaves AuthorizedId out of the statement.
                if (entity.Autorizado != null)
                    tableGenerator.DataQuery.AddColumnItem("AuthorizedId", entity.Autorizado.ID.ToNullIfEmpty());

                if (entity.Base != null)
                    tableGenerator.DataQuery.AddColumnItem("ObjectID", entity.Base.ID.ToNullIfEmpty());

                // MarkAsRead is written only when IndicaLido has a value.
                if (entity.IndicaLido.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("MarkAsRead", entity.IndicaLido.Value);

                if (this.ChangeKind == ChangeKind.Insert)
                {
                    tableGenerator.DataQuery.AddColumnItem("CreatedByID", Credentials);
                    tableGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                }

                tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }
        }

        /// <summary>
        /// Classe que realiza o acesso a base de dados.
        /// </summary>
        public class BaseAnexo : Base<Anexo>
        {
            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            /// <param name="commandBuilder">Inst‚ncia do construtor de comandos transacionais de inser‡Æo ou atualiza‡Æo no banco de dados</param>
            /// <param name="syncTaskProvider">Inst‚ncia do objeto provedor das tarefas de sincroniza‡Æo das altera‡äes realizadas com a base</param>
            public BaseAnexo(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
                : base("Attachment", commandBuilder, syncTaskProvider)
            {

            }

            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            public BaseAnexo()
                : base("Attachment")
            {

            }

            /// <summary>
            /// Obt‚m a query para recuperar as informa‡äes da entidade.
            ///</summary>
            /// <returns>Query</returns>
            protected override string GetQuery()
            {
                // Reads go through [CAnexo], while writes go to the Attachment table.
                return $@"
                select a.*
                    from [CAnexo] a (nolock)
                    ";
            }

            /// <summary>
            /// Converte os dados extra¡do da base.
            /// </summary>
            /// <param name="data">Dados</param>
            /// <returns>Dados convertidos</returns>
            protected override List<Anexo> ConvertData(List<Dictionary<string, object>> data)
            {
                List<Anexo> itens = data.Select(item =>
                new Anexo
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Base = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Base.ID").ToGuid(),
                        Codigo = item.GetValue("Base.Codigo").ToString(),
                        Nome = item.GetValue("Base.Nome").ToString(),
                    },
                    Arquivo = new entities.Arquivo
                    {
                        ID = item.GetValue("Arquivo.ID").ToGuid(),
                        Codigo = item.GetValue("Arquivo.Codigo").ToString(),
                        Nome = item.GetValue("Arquivo.Nome").ToString(),
                        TipoConteudo = item.GetValue("Arquivo.TipoConteudo").ToString(),
                        Url = item.GetValue("Arquivo.Url").ToString()
                    },
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid(),
                        Codigo = item.GetValue("CriadoPor.Codigo").ToString(),
                        Nome = item.GetValue("CriadoPor.Nome").ToString()
                    }
                }).ToList();

                return itens;
            }

            /// <summary>
            /// Obt‚m a query para pesquisar informa‡äes.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>A query base</returns>
            public string QueryAll(string chaves, Anexo filtro, Anexo filtroDe, Anexo filtroAte)
            {
                string query = this.Query;

                string where = string.Empty;

                if (chaves.ToHasValue())
                {
                    where += $@" and (
                    coalesce([Arquivo.Nome], '') + 
                    coalesce([Arquivo.TipoConteudo], '') + 
                    coalesce([Arquivo.Url], '') + 
                    coalesce([Base.Nome], '') 
                    like '{chaves.ToSqlSearchKey()}')";
                }

                if (filtro != null)
                {
                    if (filtro.ID.ToHasValue())
                        where += $" and [ID] = '{filtro.ID}'";
                    if (filtro.CriadoEm.HasValue)
                        where += $" and [CriadoEm] = '{filtro.CriadoEm.ToSqlString()}'";

                    if (filtro.Base != null)
                    {
                        if (filtro.Base.ID.ToHasValue())
                            where += $" and [Base.ID] = '{filtro.Base.ID}'";
                        if (filtro.Base.Codigo.ToHasValue())
                            where += $" and [Base.Codigo] like '{filtro.Base.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Base.Nome.ToHasValue())
                            where += $" and [Base.Nome] like '{filtro.Base.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.CriadoPor != null)
                    {
                        if (filtro.CriadoPor.ID.ToHasValue())
                            where += $" and [CriadoPor.ID] = '{filtro.CriadoPor.ID}'";
                        if (filtro.CriadoPor.Codigo.ToHasValue())
                            where += $" and [CriadoPor.Codigo] like '{filtro.CriadoPor.Codigo.ToSqlWildcard()}%'";
                        if (filtro.CriadoPor.Nome.ToHasValue())
                            where += $" and [CriadoPor.Nome] like '{filtro.CriadoPor.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.Arquivo != null)
                    {
                        if (filtro.Arquivo.ID.ToHasValue())
                            where += $" and [Arquivo.ID] = '{filtro.Arquivo.ID}'";
                        if (filtro.Arquivo.Codigo.ToHasValue())
                            where += $" and [Arquivo.Codigo] like '{filtro.Arquivo.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Arquivo.Nome.ToHasValue())
                            where += $" and [Arquivo.Nome] like '{filtro.Arquivo.Nome.ToSqlWildcard()}%'";
                        if (filtro.Arquivo.TipoConteudo.ToHasValue())
                            where += $" and [Arquivo.TipoConteudo] like '{filtro.Arquivo.TipoConteudo.ToSqlWildcard()}%'";
                        if (filtro.Arquivo.Url.ToHasValue())
                            where += $" and [Arquivo.Url] like '{filtro.Arquivo.Url.ToSqlWildcard()}%'";

                    }
                }

                if (filtroDe != null)
                {
                    if (filtroDe.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] >= '{filtroDe.CriadoEm.ToSqlString()}'";
                    }
                }

                if (filtroAte != null)
                {
                    if (filtroAte.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] <= '{filtroAte.CriadoEm.ToSqlString()}'";
                    }
                }

                if (where.ToHasValue())
                    query = $"select * from ({query}) sw where {where.Substring(5)}";

                return query;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Anexo> GetAll(string chaves, Anexo filtro, Anexo filtroDe, Anexo filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader($"{query}");

                List<Anexo> itens = this.ConvertData(data);

                return itens;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="sortExpression">Express‹o de ordena‡Æo</param>
            /// <param name="skip">N§mero de registros para pular</param>
            /// <param name="take">N§mero de registros retornados</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Anexo> GetAll(string chaves, Anexo filtro, Anexo filtroDe, Anexo filtroAte, string sortExpression, int skip, int take)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader(query, sortExpression, skip, take);

                List<Anexo> itens = this.ConvertData(data);

                return itens;
            }


            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Retorna a quantidade de itens encontrados</returns>
            public virtual int Count(string chaves, Anexo filtro, Anexo filtroDe, Anexo filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
                var result = $"select count(0) from ({query}) sc";

                var count = this.Command.ExecuteScalar(result).ToInt32();

                return count;
            }

            /// <summary>
            /// Obt‚m o agrupamento de registros
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="expressoes">Express‹es SQL que retornam as colunas que ser∆o agrupadas, por exemplo: "sum([nota.ValorTotal])"</param>
            /// <param name="agrupamentos">Colunas a serem agrupadas por exemplo: "[usuario.ID]"</param>
            /// <returns>Coleáao de itens agrupados</returns>
            public virtual List<Dictionary<string, object>> GroupAll(string chaves, Anexo filtro, Anexo filtroDe, Anexo filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.GroupAll(query, expressoes, agrupamentos, ordem);

                return data;
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override Anexo Save(Anexo item)
            {
                return base.Save(item);
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override void BuildSaveCommand(Anexo entity)
            {
                base.BuildSaveCommand(entity);

                var tableGenerator = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

                tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
                // A null Arquivo leaves FileID out of the statement.
                if (entity.Arquivo != null)
                    tableGenerator.DataQuery.AddColumnItem("FileID", entity.Arquivo.ID.ToNullIfEmpty());

                if (entity.Base != null)
                    tableGenerator.DataQuery.AddColumnItem("ObjectID", entity.Base.ID.ToNullIfEmpty());

                if (this.ChangeKind == ChangeKind.Insert)
                {
                    tableGenerator.DataQuery.AddColumnItem("CreatedByID", Credentials);
                    tableGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                }

                tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }
        }

        /// <summary>
        /// Classe que realiza o acesso a base de dados.
        /// </summary>
        public class BaseTag : Base<Tag>
        {
            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            /// <param name="commandBuilder">Inst‚ncia do construtor de comandos transacionais de inser‡Æo ou atualiza‡Æo no banco de dados</param>
            /// <param name="syncTaskProvider">Inst‚ncia do objeto provedor das tarefas de sincroniza‡Æo das altera‡äes realizadas com a base</param>
            public BaseTag(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
                : base("Tag", commandBuilder, syncTaskProvider)
            {

            }

            /// <summary>
            /// Constroi o objeto.
            /// </summary>
            public BaseTag()
                : base("Tag")
            {

            }

            /// <summary>
            /// Obt‚m a query para recuperar as informa‡äes da entidade.
            ///</summary>
            /// <returns>Query</returns>
            protected override string GetQuery()
            {
                // Reads go through [CTag], while writes go to the Tag table.
                return $@"
                select a.*
                    from [CTag] a (nolock)
                    ";
            }

            /// <summary>
            /// Converte os dados extra¡do da base.
            /// </summary>
            /// <param name="data">Dados</param>
            /// <returns>Dados convertidos</returns>
            protected override List<Tag> ConvertData(List<Dictionary<string, object>> data)
            {
                List<Tag> itens = data.Select(item =>
                new Tag
                {
                    ID = item.GetValue("ID").ToGuid(),
                    Nome = item.GetValue("Nome").ToString(),
                    Base = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("Base.ID").ToGuid(),
                        Codigo = item.GetValue("Base.Codigo").ToString(),
                        Nome = item.GetValue("Base.Nome").ToString(),
                    },
                    CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                    CriadoPor = new entities.Usuario
                    {
                        ID = item.GetValue("CriadoPor.ID").ToGuid(),
                        Codigo = item.GetValue("CriadoPor.Codigo").ToString(),
                        Nome = item.GetValue("CriadoPor.Nome").ToString()
                    },
                    IndicaAutomatico = item.GetValue("IndicaAutomatico").ToBoolean(),
                    IndicaVisivel = item.GetValue("IndicaVisivel").ToBoolean()
                }).ToList();

                return itens;
            }

            /// <summary>
            /// Obt‚m a query para pesquisar informa‡äes.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>A query base</returns>
            public string QueryAll(string chaves, Tag filtro, Tag filtroDe, Tag filtroAte)
            {
                string query = this.Query;

                string where = string.Empty;

                if (chaves.ToHasValue())
                {
                    where += $@" and (
                    [Nome] + 
                    coalesce([CriadoPor.Nome], '') + 
                    coalesce([Base.Nome], '') 
                    like '{chaves.ToSqlSearchKey()}')";
                }

                if (filtro != null)
                {
                    if (filtro.ID.ToHasValue())
                        where += $" and [ID] = '{filtro.ID}'";
                    // The appended % makes this a starts-with match on the tag name.
                    if (filtro.Nome.ToHasValue())
                        where += $" and [Nome] like '{filtro.Nome.ToSqlWildcard()}%'";
                    if (filtro.CriadoEm.HasValue)
                        where += $" and [CriadoEm] = '{filtro.CriadoEm.ToSqlString()}'";

                    if (filtro.Base != null)
                    {
                        if (filtro.Base.ID.ToHasValue())
                            where += $" and [Base.ID] = '{filtro.Base.ID}'";
                        if (filtro.Base.Codigo.ToHasValue())
                            where += $" and [Base.Codigo] like '{filtro.Base.Codigo.ToSqlWildcard()}%'";
                        if (filtro.Base.Nome.ToHasValue())
                            where += $" and [Base.Nome] like '{filtro.Base.Nome.ToSqlWildcard()}%'";
                    }

                    if (filtro.CriadoPor != null)
                    {
                        if (filtro.CriadoPor.ID.ToHasValue())
                            where += $" and [CriadoPor.ID] = '{filtro.CriadoPor.ID}'";
                        if (filtro.CriadoPor.Codigo.ToHasValue())
                            where += $" and [CriadoPor.Codigo] like '{filtro.CriadoPor.Codigo.ToSqlWildcard()}%'";
                        if (filtro.CriadoPor.Nome.ToHasValue())
                            where += $" and [CriadoPor.Nome] like '{filtro.CriadoPor.Nome.ToSqlWildcard()}%'";

                    }

                    if (filtro.IndicaAutomatico.HasValue)
                        where += $" and [IndicaAutomatico] = '{filtro.IndicaAutomatico.Value}'";
                    if (filtro.IndicaVisivel.HasValue)
                        where += $" and [IndicaVisivel] = '{filtro.IndicaVisivel.Value}'";
                }

                if (filtroDe != null)
                {
                    if (filtroDe.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] >= '{filtroDe.CriadoEm.ToSqlString()}'";
                    }
                }

                if (filtroAte != null)
                {
                    if (filtroAte.CriadoEm.HasValue)
                    {
                        where += $" and [CriadoEm] <= '{filtroAte.CriadoEm.ToSqlString()}'";
                    }
                }

                if (where.ToHasValue())
                    query = $"select * from ({query}) sw where {where.Substring(5)}";

                return query;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Tag> GetAll(string chaves, Tag filtro, Tag filtroDe, Tag filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader($"{query}");

                List<Tag> itens = this.ConvertData(data);

                return itens;
            }

            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="sortExpression">Express‹o de ordena‡Æo</param>
            /// <param name="skip">N§mero de registros para pular</param>
            /// <param name="take">N§mero de registros retornados</param>
            /// <returns>Coleáao de itens</returns>
            public virtual List<Tag> GetAll(string chaves, Tag filtro, Tag filtroDe, Tag filtroAte, string sortExpression, int skip, int take)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.Command.ExecuteReader(query, sortExpression, skip, take);

                List<Tag> itens = this.ConvertData(data);

                return itens;
            }


            /// <summary>
            /// Obt‚m todos os itens conforme os parƒmetros informados.
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <returns>Retorna a quantidade de itens encontrados</returns>
            public virtual int Count(string chaves, Tag filtro, Tag filtroDe, Tag filtroAte)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);
                var result = $"select count(0) from ({query}) sc";

                var count = this.Command.ExecuteScalar(result).ToInt32();

                return count;
            }

            /// <summary>
            /// Obt‚m o agrupamento de registros
            /// </summary>
            /// <param name="chaves">Chaves de pesquisa para aplicar no filtro</param>
            /// <param name="filtro">Informa‡äes para filtro</param>
            /// <param name="filtroDe">Informa‡äes para filtro 'maior que'</param>
            /// <param name="filtroAte">Informa‡äes para filtro 'menor que'</param>
            /// <param name="expressoes">Express‹es SQL que retornam as colunas que ser∆o agrupadas, por exemplo: "sum([nota.ValorTotal])"</param>
            /// <param name="agrupamentos">Colunas a serem agrupadas por exemplo: "[usuario.ID]"</param>
            /// <returns>Coleáao de itens agrupados</returns>
            public virtual List<Dictionary<string, object>> GroupAll(string chaves, Tag filtro, Tag filtroDe, Tag filtroAte, string[] expressoes, string[] agrupamentos, string[] ordem)
            {
                var query = this.QueryAll(chaves, filtro, filtroDe, filtroAte);

                var data = this.GroupAll(query, expressoes, agrupamentos, ordem);

                return data;
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override Tag Save(Tag item)
            {
                return base.Save(item);
            }

            /// <summary>
            /// Processa o comando de grava‡Æo.
            /// </summary>
            public override void BuildSaveCommand(Tag entity)
            {
                base.BuildSaveCommand(entity);

                var tableGenerator = this.CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);

                tableGenerator.DataQuery.AddColumnItem("ID", entity.ID, true);
                // Name and ObjectID are the columns BuildTagsWhereBase probes in [Tag] when
                // searching objects by tag prefix.
                tableGenerator.DataQuery.AddColumnItem("Name", entity.Nome);
                if (entity.Base != null)
                    tableGenerator.DataQuery.AddColumnItem("ObjectID", entity.Base.ID.ToNullIfEmpty());

                if (entity.IndicaAutomatico.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("IsAuto", entity.IndicaAutomatico.Value);
                if (entity.IndicaVisivel.HasValue)
                    tableGenerator.DataQuery.AddColumnItem("IsShown", entity.IndicaVisivel.Value);

                if (this.ChangeKind == ChangeKind.Insert)
                {
                    tableGenerator.DataQuery.AddColumnItem("CreatedByID", Credentials);
                    tableGenerator.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                }

                tableGenerator.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }
        }
    }
}

/*
 * Reads, counts, groups and saves task records. GetQuery selects all columns of [CTarefa], keeping
 * only rows whose ID is returned by dbo.GetItem for the current Credentials. QueryAll wraps that
 * query as the subquery "sw" and adds one " and " clause per filter that is set. GetAll, Count and
 * GroupAll all run that same filtered text, so a page, its total and its groups come from
 * identical criteria. ConvertData turns each returned row, keyed by flattened dotted column names,
 * into an entities.Tarefa object graph. BuildSaveCommand goes the other way, mapping entity
 * properties onto physical column names for an insert or update.
 */
namespace ralmelio.data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using entities;
    using ralmelio;

    /// <summary>
    /// Data-access object for tasks; the base class supplies Query, Credentials, Command,
    /// CommandBuilder, TableName, ChangeKind and the shared where and grouping helpers used below.
    /// </summary>
    public class Tarefa : BaseObject<entities.Tarefa>
    {
        /// <summary>
        /// Both constructors pass Classe.Default.Tarefa to the base; this one also hands over the
        /// command builder and sync-task provider used when saving.
        /// </summary>
        public Tarefa(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, ralmelio.data.Classe.Default.Tarefa)
        {
        }

        public Tarefa() : base(ralmelio.data.Classe.Default.Tarefa)
        {
        }

        /// <summary>
        /// The inner join with dbo.GetItem('{Credentials}') acts as a row filter: a task with no
        /// matching ID in the function's result never reaches QueryAll, Count or GroupAll.
        /// </summary>
        protected override string GetQuery()
        {
            return $@"
                select a.*
                    from [CTarefa] a
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                    ";
        }

        /// <summary>
        /// Each row dictionary must expose the flattened names the view returns, such as
        /// "Empresa.Nome" or "UltimoAcompanhamento.Responsavel.Departamento.ID", and each dotted
        /// prefix is rebuilt as a nested object. Every navigation property (Categoria, Contato,
        /// Projeto, TarefaPai and the rest) is assigned a new instance for every row, whatever the
        /// column values. Callers therefore get non-null related objects even when the foreign key
        /// column is null. Ativo is set to true for every row rather than read from the data.
        /// UltimoAcompanhamento is filled from its own columns but gets no ID.
        /// </summary>
        protected override List<entities.Tarefa> ConvertData(List<Dictionary<string, object>> data)
        {
            // A single LINQ projection keeps the output list in the same order and count as the
            // input rows; an empty input yields an empty list.
            var result = data.Select(item => new entities.Tarefa
            {
                ID = item.GetValue("ID").ToGuid(),
                Codigo = item.GetValue("Codigo").ToString(),
                Nome = item.GetValue("Nome").ToString(),
                Descricao = item.GetValue("Descricao").ToString(),
                Ativo = true,
                CriadoEm = item.GetValue("CriadoEm").ToDateTime(),
                CriadoPor = new entities.Usuario()
                {
                    ID = item.GetValue("CriadoPor.ID").ToGuid()
                },
                ModificadoEm = item.GetValue("ModificadoEm").ToDateTime(),
                ModificadoPor = new entities.Usuario()
                {
                    ID = item.GetValue("ModificadoPor.ID").ToGuid()
                },
                Classe = new entities.Classe()
                {
                    ID = item.GetValue("Classe.ID").ToGuid()
                },
                ChaveExterna = item.GetValue("ChaveExterna").ToString(),
                Corpo = item.GetValue("Corpo").ToString(),
                HorasPrevistas = item.GetValue("HorasPrevistas").ToInt32Nullable(),
                Categoria = new entities.CategoriaTarefa
                {
                    ID = item.GetValue("Categoria.ID").ToGuid(),
                    Codigo = item.GetValue("Categoria.Codigo").ToString(),
                    Nome = item.GetValue("Categoria.Nome").ToString()
                },
                Contato = new entities.Contato
                {
                    ID = item.GetValue("Contato.ID").ToGuid(),
                    Codigo = item.GetValue("Contato.Codigo").ToString(),
                    Nome = item.GetValue("Contato.Nome").ToString()
                },
                Chamado = new entities.Chamado
                {
                    ID = item.GetValue("Chamado.ID").ToGuid(),
                    Codigo = item.GetValue("Chamado.Codigo").ToString(),
                    Nome = item.GetValue("Chamado.Nome").ToString()
                },
                Demanda = new entities.Demanda
                {
                    ID = item.GetValue("Demanda.ID").ToGuid(),
                    Codigo = item.GetValue("Demanda.Codigo").ToString(),
                    Nome = item.GetValue("Demanda.Nome").ToString(),
                    Cor = item.GetValue("Demanda.Cor").ToEnum(Cor.Amarela)
                },
                Empresa = new entities.Empresa
                {
                    ID = item.GetValue("Empresa.ID").ToGuid(),
                    Codigo = item.GetValue("Empresa.Codigo").ToString(),
                    Nome = item.GetValue("Empresa.Nome").ToString(),
                    CNPJ = item.GetValue("Empresa.CNPJ").ToString()
                },
                ObjetoContrato = new ObjetoContrato
                {
                    ID = item.GetValue("ObjetoContrato.ID").ToGuid(),
                    Contrato = new Contrato
                    {
                        ID = item.GetValue("ObjetoContrato.Contrato.ID").ToGuid(),
                        Codigo = item.GetValue("ObjetoContrato.Contrato.Codigo").ToString(),
                        Nome = item.GetValue("ObjetoContrato.Contrato.Nome").ToString()
                    },
                    Objeto = new entities.ObjetoGenerico
                    {
                        ID = item.GetValue("ObjetoContrato.Objeto.ID").ToGuid(),
                        Codigo = item.GetValue("ObjetoContrato.Objeto.Codigo").ToString(),
                        Nome = item.GetValue("ObjetoContrato.Objeto.Nome").ToString()
                    }
                },
                ObjetoRelacionado = new entities.ObjetoGenerico
                {
                    ID = item.GetValue("ObjetoRelacionado.ID").ToGuid(),
                    Codigo = item.GetValue("ObjetoRelacionado.Codigo").ToString(),
                    Nome = item.GetValue("ObjetoRelacionado.Nome").ToString(),
                    Classe = new entities.Classe()
                    {
                        ID = item.GetValue("ObjetoRelacionado.Classe.ID").ToGuid(),
                        Nome = item.GetValue("ObjetoRelacionado.Classe.Nome").ToString()
                    }
                },
                Predecessora = new entities.Tarefa
                {
                    ID = item.GetValue("Predecessora.ID").ToGuid(),
                    Codigo = item.GetValue("Predecessora.Codigo").ToString(),
                    Nome = item.GetValue("Predecessora.Nome").ToString()
                },
                Projeto = new entities.Projeto
                {
                    ID = item.GetValue("Projeto.ID").ToGuid(),
                    Codigo = item.GetValue("Projeto.Codigo").ToString(),
                    Nome = item.GetValue("Projeto.Nome").ToString()
                },
                Solicitante = new entities.Usuario
                {
                    ID = item.GetValue("Solicitante.ID").ToGuid(),
                    Codigo = item.GetValue("Solicitante.Codigo").ToString(),
                    Nome = item.GetValue("Solicitante.Nome").ToString()
                },
                TarefaPai = new entities.Tarefa
                {
                    ID = item.GetValue("TarefaPai.ID").ToGuid(),
                    Codigo = item.GetValue("TarefaPai.Codigo").ToString(),
                    Nome = item.GetValue("TarefaPai.Nome").ToString()
                },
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
                    Status = new entities.ClasseStatus()
                    {
                        ID = item.GetValue("UltimoAcompanhamento.Status.ID").ToGuid(),
                        Nome = item.GetValue("UltimoAcompanhamento.Status.Nome").ToString(),
                        StatusMestre = item.GetValue("UltimoAcompanhamento.Status.StatusMestre").ToEnum(ClasseStatusMestre.Conversar)
                    },
                    Prioridade = item.GetValue("UltimoAcompanhamento.Prioridade").ToEnum(Prioridade.Baixa),
                    Previsao = new Acompanhamento.AcompanhamentoPrevisao()
                    {
                        InicioEm = item.GetValue("UltimoAcompanhamento.Previsao.InicioEm").ToDateTime(),
                        TerminoEm = item.GetValue("UltimoAcompanhamento.Previsao.TerminoEm").ToDateTime()
                    },
                    IndicaConcluido = item.GetValue("UltimoAcompanhamento.IndicaConcluido").ToBoolean()
                },
                ModeloProcesso = new entities.ModeloProcesso
                {
                    ID = item.GetValue("ModeloProcesso.ID").ToGuid(),
                    Sequencia = item.GetValue("ModeloProcesso.Sequencia").ToInt32(0),
                    Nome = item.GetValue("ModeloProcesso.Nome").ToString()
                }
            }).ToList();

            return result;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Brien
        /// becomes O''Brien. A null input returns null through the ?. operator.
        /// </summary>
        private static string ToSqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        public string QueryAll(string chaves, entities.Tarefa filtro, entities.Tarefa filtroDe, entities.Tarefa filtroAte, List<entities.Tarefa> filtroEm)
        {
            var result = Query;
            // filtroEm is cast element by element to entities.Base so the shared helper can apply
            // its generic filters; a null list stays null.
            var commandWhere = BuildPartialWhereBase(filtro, filtroDe, filtroAte, filtroEm?.Select(a => (entities.Base)a).ToList());

            commandWhere += BuildChavesWhereBase(new[]
            {
                "Codigo",
                "Nome",
                "coalesce(Descricao, '')",
                "coalesce([Solicitante.Nome], '')",
                "coalesce([Empresa.Nome], '')",
                "coalesce([UltimoAcompanhamento.Responsavel.Nome], '')",
                "coalesce([UltimoAcompanhamento.De.Nome], '')",
                "coalesce([ModeloProcesso.Nome], '')",
                "coalesce(Corpo, '')"
            }, chaves, pesquisarTags: true, subQueryWhereAlias: "sw");

            // Inside this block, ID values use exact equality. Codigo and Nome values get a
            // trailing '%', so they match by prefix: Nome "Ana" matches "Ana Paula" but not
            // "Mariana".
            if (filtro != null)
            {
                //filtro exato específico da classe corrente

                if (filtro.HorasPrevistas != null) commandWhere += $" and HorasPrevistas = '{filtro.HorasPrevistas}'";
                // Corpo goes through ToSqlSearchKey instead of ToSqlText, so its pattern is built
                // by that extension rather than by the fixed trailing '%' used for the codes and
                // names below.
                if (filtro.Corpo.ToHasValue()) commandWhere += " and Corpo like '" + filtro.Corpo.ToSqlSearchKey() + "'";

                //join

                if (filtro.Empresa != null)
                {
                    // Each related object is checked separately, and the ID, Codigo and Nome
                    // conditions are ANDed. Setting both ID and Nome on Empresa requires both to
                    // match.
                    if (filtro.Empresa.ID.ToHasValue()) commandWhere += $" and [Empresa.ID] = '{filtro.Empresa.ID}'";
                    if (filtro.Empresa.Codigo.ToHasValue()) commandWhere += " and [Empresa.Codigo] like '" + ToSqlText(filtro.Empresa.Codigo) + "%'";
                    if (filtro.Empresa.Nome.ToHasValue()) commandWhere += " and [Empresa.Nome] like '" + ToSqlText(filtro.Empresa.Nome) + "%'";
                }

                if (filtro.Solicitante != null)
                {
                    if (filtro.Solicitante.ID.ToHasValue()) commandWhere += $" and [Solicitante.ID] = '{filtro.Solicitante.ID}'";
                    if (filtro.Solicitante.Codigo.ToHasValue()) commandWhere += " and [Solicitante.Codigo] like '" + ToSqlText(filtro.Solicitante.Codigo) + "%'";
                    if (filtro.Solicitante.Nome.ToHasValue()) commandWhere += " and [Solicitante.Nome] like '" + ToSqlText(filtro.Solicitante.Nome) + "%'";
                }

                if (filtro.Categoria != null)
                {
                    if (filtro.Categoria.ID.ToHasValue()) commandWhere += $" and [Categoria.ID] = '{filtro.Categoria.ID}'";
                    if (filtro.Categoria.Codigo.ToHasValue()) commandWhere += " and [Categoria.Codigo] like '" + ToSqlText(filtro.Categoria.Codigo) + "%'";
                    if (filtro.Categoria.Nome.ToHasValue()) commandWhere += " and [Categoria.Nome] like '" + ToSqlText(filtro.Categoria.Nome) + "%'";
                }

                if (filtro.Projeto != null)
                {
                    if (filtro.Projeto.ID.ToHasValue()) commandWhere += $" and [Projeto.ID] = '{filtro.Projeto.ID}'";
                    if (filtro.Projeto.Codigo.ToHasValue()) commandWhere += " and [Projeto.Codigo] like '" + ToSqlText(filtro.Projeto.Codigo) + "%'";
                    if (filtro.Projeto.Nome.ToHasValue()) commandWhere += " and [Projeto.Nome] like '" + ToSqlText(filtro.Projeto.Nome) + "%'";
                }

                if (filtro.TarefaPai != null)
                {
                    if (filtro.TarefaPai.ID.ToHasValue()) commandWhere += $" and [TarefaPai.ID] = '{filtro.TarefaPai.ID}'";
                    if (filtro.TarefaPai.Codigo.ToHasValue()) commandWhere += " and [TarefaPai.Codigo] like '" + ToSqlText(filtro.TarefaPai.Codigo) + "%'";
                    if (filtro.TarefaPai.Nome.ToHasValue()) commandWhere += " and [TarefaPai.Nome] like '" + ToSqlText(filtro.TarefaPai.Nome) + "%'";
                }

                if (filtro.Predecessora != null)
                {
                    if (filtro.Predecessora.ID.ToHasValue()) commandWhere += $" and [Predecessora.ID] = '{filtro.Predecessora.ID}'";
                    if (filtro.Predecessora.Codigo.ToHasValue()) commandWhere += " and [Predecessora.Codigo] like '" + ToSqlText(filtro.Predecessora.Codigo) + "%'";
                    if (filtro.Predecessora.Nome.ToHasValue()) commandWhere += " and [Predecessora.Nome] like '" + ToSqlText(filtro.Predecessora.Nome) + "%'";
                }

                if (filtro.Contato != null)
                {
                    if (filtro.Contato.ID.ToHasValue()) commandWhere += $" and [Contato.ID] = '{filtro.Contato.ID}'";
                    if (filtro.Contato.Codigo.ToHasValue()) commandWhere += " and [Contato.Codigo] like '" + ToSqlText(filtro.Contato.Codigo) + "%'";
                    if (filtro.Contato.Nome.ToHasValue()) commandWhere += " and [Contato.Nome] like '" + ToSqlText(filtro.Contato.Nome) + "%'";
                }

                if (filtro.Chamado != null)
                {
                    if (filtro.Chamado.ID.ToHasValue()) commandWhere += $" and [Chamado.ID] = '{filtro.Chamado.ID}'";
                    if (filtro.Chamado.Codigo.ToHasValue()) commandWhere += " and [Chamado.Codigo] like '" + ToSqlText(filtro.Chamado.Codigo) + "%'";
                    if (filtro.Chamado.Nome.ToHasValue()) commandWhere += " and [Chamado.Nome] like '" + ToSqlText(filtro.Chamado.Nome) + "%'";
                }

                if (filtro.Demanda != null)
                {
                    if (filtro.Demanda.ID.ToHasValue()) commandWhere += $" and [Demanda.ID] = '{filtro.Demanda.ID}'";
                    if (filtro.Demanda.Codigo.ToHasValue()) commandWhere += " and [Demanda.Codigo] like '" + ToSqlText(filtro.Demanda.Codigo) + "%'";
                    if (filtro.Demanda.Nome.ToHasValue()) commandWhere += " and [Demanda.Nome] like '" + ToSqlText(filtro.Demanda.Nome) + "%'";
                }

                // The ?. lets a filter carry an ObjetoContrato with only Contrato or only Objeto
                // set; the two blocks are independent.
                if (filtro.ObjetoContrato?.Contrato != null)
                {
                    if (filtro.ObjetoContrato.Contrato.ID.ToHasValue()) commandWhere += $" and [ObjetoContrato.Contrato.ID] = '{filtro.ObjetoContrato.Contrato.ID}'";
                    if (filtro.ObjetoContrato.Contrato.Codigo.ToHasValue()) commandWhere += " and [ObjetoContrato.Contrato.Codigo] like '" + ToSqlText(filtro.ObjetoContrato.Contrato.Codigo) + "%'";
                    if (filtro.ObjetoContrato.Contrato.Nome.ToHasValue()) commandWhere += " and [ObjetoContrato.Contrato.Nome] like '" + ToSqlText(filtro.ObjetoContrato.Contrato.Nome) + "%'";
                }

                if (filtro.ObjetoContrato?.Objeto != null)
                {
                    if (filtro.ObjetoContrato.Objeto.ID.ToHasValue()) commandWhere += $" and [ObjetoContrato.Objeto.ID] = '{filtro.ObjetoContrato.Objeto.ID}'";
                    if (filtro.ObjetoContrato.Objeto.Codigo.ToHasValue()) commandWhere += " and [ObjetoContrato.Objeto.Codigo] like '" + ToSqlText(filtro.ObjetoContrato.Objeto.Codigo) + "%'";
                    if (filtro.ObjetoContrato.Objeto.Nome.ToHasValue()) commandWhere += " and [ObjetoContrato.Objeto.Nome] like '" + ToSqlText(filtro.ObjetoContrato.Objeto.Nome) + "%'";
                }

                if (filtro.ObjetoRelacionado != null)
                {
                    if (filtro.ObjetoRelacionado.ID.ToHasValue()) commandWhere += $" and [ObjetoRelacionado.ID] = '{filtro.ObjetoRelacionado.ID}'";
                    if (filtro.ObjetoRelacionado.Codigo.ToHasValue()) commandWhere += " and [ObjetoRelacionado.Codigo] like '" + ToSqlText(filtro.ObjetoRelacionado.Codigo) + "%'";
                    if (filtro.ObjetoRelacionado.Nome.ToHasValue()) commandWhere += " and [ObjetoRelacionado.Nome] like '" + ToSqlText(filtro.ObjetoRelacionado.Nome) + "%'";

                    // The Classe conditions are only reached when ObjetoRelacionado itself is
                    // non-null, since this block is nested inside it.
                    if (filtro.ObjetoRelacionado.Classe != null)
                    {
                        if (filtro.ObjetoRelacionado.Classe.ID.ToHasValue()) commandWhere += $" and [ObjetoRelacionado.Classe.ID] = '{filtro.ObjetoRelacionado.Classe.ID}'";
                        if (filtro.ObjetoRelacionado.Classe.Nome.ToHasValue()) commandWhere += " and [ObjetoRelacionado.Classe.Nome] like '" + ToSqlText(filtro.ObjetoRelacionado.Classe.Nome) + "%'";
                    }
                }
            }

            // filtroDe and filtroAte give inclusive bounds. With filtroDe.HorasPrevistas = 4 and
            // filtroAte.HorasPrevistas = 8, tasks with 4 to 8 planned hours remain.
            if (filtroDe != null)
            {
                if (filtroDe.HorasPrevistas != null) commandWhere += $" and [HorasPrevistas] >= '{filtroDe.HorasPrevistas.Value}'";
            }

            if (filtroAte != null)
            {
                if (filtroAte.HorasPrevistas != null) commandWhere += $" and [HorasPrevistas] <= '{filtroAte.HorasPrevistas.Value}'";
            }

            // Each element of filtroEm must have UltimoAcompanhamento, its Status, its Responsavel
            // and the Responsavel's Departamento set. Each selector dereferences all of them.
            if (filtroEm != null)
            {
                var incluir = String.Empty;
                // Each of the three lists is built across all elements and ANDed separately, so
                // element combinations are not kept. With elements (S1, R1) and (S2, R2), a row
                // with status S1 and responsible R2 still matches.
                incluir = String.Join(",", filtroEm.Select(a => "'" + a.UltimoAcompanhamento.Status.ID.ToString() + "'").ToArray());
                // The ToHasValue check guards against appending an empty "in ()" list when
                // filtroEm has no elements.
                if (incluir.ToHasValue()) commandWhere += $" and [UltimoAcompanhamento.Status.ID] in ({incluir})";

                incluir = String.Join(",", filtroEm.Select(a => "'" + a.UltimoAcompanhamento.Responsavel.ID.ToString() + "'").ToArray());
                if (incluir.ToHasValue()) commandWhere += $" and [UltimoAcompanhamento.Responsavel.ID] in ({incluir})";

                incluir = String.Join(",", filtroEm.Select(a => "'" + a.UltimoAcompanhamento.Responsavel.Departamento.ID.ToString() + "'").ToArray());
                if (incluir.ToHasValue()) commandWhere += $" and [UltimoAcompanhamento.Responsavel.Departamento.ID] in ({incluir})";
            }

            // With no conditions, the bare base Query is returned unwrapped. Otherwise " and
            // Codigo like ..." becomes "Codigo like ..." after Substring(5) removes the leading "
            // and ".
            if (!String.IsNullOrWhiteSpace(commandWhere)) result = $"select * from ({result}) as sw where " + commandWhere.Substring(5);

            return result;
        }

        /// <summary>
        /// Filter parameters are passed straight to QueryAll; only sortExpression, skip and take
        /// change how the text is executed.
        /// </summary>
        public List<entities.Tarefa> GetAll(
            string chaves = null, 
            entities.Tarefa filtro = null, entities.Tarefa filtroDe = null, entities.Tarefa filtroAte = null, List<entities.Tarefa> filtroEm = null,
            string sortExpression = null, int? skip = null, int? take = null)
        {
            var commandText = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            List<Dictionary<string, object>> data = null;

            // Only when sort, skip and take are all absent does the unpaged reader run. If any one
            // is given, the paged overload receives the rest filled in. For example, take = 50
            // alone runs with skip 0, take 50 and [CriadoEm] desc supplied to ToDefault for the
            // missing sort.
            if (!sortExpression.ToHasValue() && skip == null && take == null)
                data = Command.ExecuteReader(commandText);
            else
                data = Command.ExecuteReader(commandText, sortExpression.ToDefault("[CriadoEm] desc"), skip ?? 0, take ?? 20);

            // Rows come back as dictionaries and are mapped by ConvertData, so the flattened
            // column names must match those read there.
            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// The count is taken over the same QueryAll text GetAll executes, ignoring sort and
        /// paging, so it gives the total that GetAll's pages are cut from.
        /// </summary>
        public int Count(string chaves = null, entities.Tarefa filtro = null, entities.Tarefa filtroDe = null, entities.Tarefa filtroAte = null, List<entities.Tarefa> filtroEm = null)
        {
            // The derived table needs the alias "sc" because SQL Server requires every subquery in
            // a from clause to be named.
            var commandText = $"select count(0) from ({QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm)}) sc";

            // The scalar is passed through ToInt32 with 0 as its argument before being returned.
            var result = Command.ExecuteScalar(commandText).ToInt32(0);

            return result;
        }

        /// <summary>
        /// The base call must run first. The CommandBuilder.AddTableFragment call that follows adds
        /// a fragment for this class's own TableName and ChangeKind, with columns beyond what the
        /// base writes.
        /// </summary>
        public override void BuildSaveCommand(entities.Tarefa entity)
        {
            base.BuildSaveCommand(entity);

            var table = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            //colunas adicionadas na clase corrente

            table.DataQuery.AddColumnItem("ID", entity.ID, true);
            // Written column names differ from the names read back: HorasPrevistas is stored as
            // HoursPlaned and Corpo as Text. Renaming a property means updating both this method
            // and ConvertData.
            table.DataQuery.AddColumnItem("HoursPlaned", entity.HorasPrevistas);
            table.DataQuery.AddColumnItem("Text", entity.Corpo);

            // A foreign key column is added only when its navigation object is non-null, so a null
            // navigation leaves that column out of the command. A non-null object with an empty ID
            // goes through ToNullIfEmpty before being written.
            if (entity.Empresa != null) table.DataQuery.AddColumnItem("BusinessPartnerID", entity.Empresa.ID.ToNullIfEmpty());
            if (entity.Solicitante != null) table.DataQuery.AddColumnItem("RequesterID", entity.Solicitante.ID.ToNullIfEmpty());
            if (entity.Projeto != null) table.DataQuery.AddColumnItem("ProjectID", entity.Projeto.ID.ToNullIfEmpty());
            if (entity.TarefaPai != null) table.DataQuery.AddColumnItem("ParentID", entity.TarefaPai.ID.ToNullIfEmpty());
            if (entity.Predecessora != null) table.DataQuery.AddColumnItem("PredecessorID", entity.Predecessora.ID.ToNullIfEmpty());
            if (entity.Categoria != null) table.DataQuery.AddColumnItem("TaskCategoryID", entity.Categoria.ID.ToNullIfEmpty());
            if (entity.Contato != null) table.DataQuery.AddColumnItem("ContactID", entity.Contato.ID.ToNullIfEmpty());
            if (entity.ObjetoContrato != null) table.DataQuery.AddColumnItem("ContractObjectID", entity.ObjetoContrato.ID.ToNullIfEmpty());
            if (entity.ObjetoRelacionado != null) table.DataQuery.AddColumnItem("ObjectID", entity.ObjetoRelacionado.ID.ToNullIfEmpty());
            if (entity.Chamado != null) table.DataQuery.AddColumnItem("Chamado.ID", entity.Chamado.ID.ToNullIfEmpty());
            // No branch here writes Codigo, Nome or the other descriptive fields of related
            // objects; only their IDs are persisted from this class.
            if (entity.Demanda != null) table.DataQuery.AddColumnItem("Demanda.ID", entity.Demanda.ID.ToNullIfEmpty());

            //clausula where

            table.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
        }

        /// <summary>
        /// Applies the same filters as GetAll, then hands the filtered text to the base GroupAll
        /// overload with the expression, grouping and order arrays. The result stays as raw row
        /// dictionaries instead of going through ConvertData.
        /// </summary>
        public List<Dictionary<string, object>> GroupAll(string chaves = null, entities.Tarefa filtro = null, entities.Tarefa filtroDe = null, entities.Tarefa filtroAte = null, List<entities.Tarefa> filtroEm = null, string[] expressoes = null, string[] agrupamentos = null, string[] ordem = null)
        {
            var commandText = QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);
            // This resolves to the base overload taking a command string, not a recursive call,
            // because the first argument is the built query text and no filter objects are passed.
            var result = GroupAll(commandText, expressoes, agrupamentos, ordem);
            return result;
        } 
    }
}

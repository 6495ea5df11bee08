/*
 * Reads, filters, counts and saves product records, along with the rows that hang off a product.
 * Every read starts from GetQuery, whose select keeps only the [CProduto] rows whose ID is
 * returned by dbo.GetItem for the current Credentials. ConvertData then turns each flat row, keyed
 * by dotted column names, into a nested entity. QueryAll wraps that select in a where clause built
 * from a search key and three filter objects, and the GetAll and Count overloads run the plain or
 * wrapped select through Command. Saving queues table fragments and raw SQL on CommandBuilder in a
 * fixed order, so child deletes come before parent deletes and SKU inserts come before the
 * barcodes that point at them, while the sub-entity methods forward to per-table helper objects.
 */
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ralmelio.data
{
    /// <summary>
    /// Passes ralmelio.data.Classe.Default.Produto to its base and overrides GetQuery and
    /// ConvertData, so the inherited read paths produce product entities. Query, Command,
    /// CommandBuilder, ChangeKind, TableName, Get and GetChangeKindFor are used below without being
    /// declared in this class.
    /// </summary>
    public class Produto : BaseObject<ralmelio.entities.Produto>
    {
        /// <summary>
        /// Helper data objects for the tables related to a product, one per field. Every
        /// constructor creates them, and they live as long as this object. The sub-entity methods
        /// at the end forward to them, and BuildDeleteCommand uses _codigoBarra to list a product's
        /// barcodes before it queues their deletes.
        /// </summary>
        private readonly Variante _variante;
        private readonly ColecaoProduto _colecaoProduto;
        private readonly GrupoProduto _grupoProduto;
        private readonly Fabricacao _fabricacao;
        private readonly MidiaProduto _midiaProduto;
        private readonly LookProduto _lookProduto;
        private readonly CombinacaoProduto _combinacaoProduto;
        private readonly SimilaridadeProduto _similaridadeProduto;
        private readonly SKU _sku;
        private readonly GrupoFiscalProdutoFilial _grupoFiscalProdutoFilial;
        private readonly PrecoProduto _precoProduto;
        private readonly CodigoBarra _codigoBarra;

        #region Constructors
        /// <summary>
        /// Supplies a DefaultSyncTaskProvider to the other constructor, which registers
        /// Classe.Default.Produto with the base class. The helper fields are then assigned in this
        /// body.
        /// </summary>
        public Produto(): this(new DefaultSyncTaskProvider())
        {
            _variante = new Variante();
            _colecaoProduto = new ColecaoProduto();
            _grupoProduto = new GrupoProduto();
            _fabricacao = new Fabricacao();
            _midiaProduto = new MidiaProduto();
            _lookProduto = new LookProduto();
            _combinacaoProduto = new CombinacaoProduto();
            _similaridadeProduto = new SimilaridadeProduto();
            _sku = new SKU();
            _grupoFiscalProdutoFilial = new GrupoFiscalProdutoFilial();
            _precoProduto = new PrecoProduto();
            _codigoBarra = new CodigoBarra();
        }

        /// <summary>
        /// Hands Classe.Default.Produto to the base constructor and creates one helper per related
        /// table. Because the fields are readonly, a constructor is the only place they can be
        /// assigned.
        /// </summary>
        public Produto(ISyncTaskProvider syncTaskProvider) : base(ralmelio.data.Classe.Default.Produto)
        {
            _variante = new Variante();
            _colecaoProduto = new ColecaoProduto();
            _grupoProduto = new GrupoProduto();
            _fabricacao = new Fabricacao();
            _midiaProduto = new MidiaProduto();
            _lookProduto = new LookProduto();
            _combinacaoProduto = new CombinacaoProduto();
            _similaridadeProduto = new SimilaridadeProduto();
            _sku = new SKU();
            _grupoFiscalProdutoFilial = new GrupoFiscalProdutoFilial();
            _precoProduto = new PrecoProduto();
            _codigoBarra = new CodigoBarra();
        }
        #endregion

        #region Returns Items
        //devolve a query de base p/ os selects
        protected override string GetQuery()
        {
            // The join to dbo.GetItem limits the result to the IDs that function returns for
            // Credentials, so every GetAll, Count and QueryAll result built on this select sees
            // only that set. Credentials is interpolated inside a quoted literal, and the outer
            // wrappers refer to this select's columns by the names it outputs.
            return $@"
                select a.*
                    from [CProduto] a 
                        join dbo.GetItem('{Credentials}') ai on a.ID = ai.ID
                ";
        }

        //converte os dados
        protected override List<ralmelio.entities.Produto> ConvertData(List<Dictionary<string, object>> data)
        {
            // Builds one entity per row dictionary, whose keys are flattened paths such as
            // "Fabricacao.Fornecedor.Empresa.ID". The Dictionary indexer throws
            // KeyNotFoundException when a key is absent, so the select must return every column
            // named here. Each nested object (Imagem, Tipo, Colecao, Fisco and the rest) is
            // created for every row, even when its ID column is empty, and the ToGuid, ToBoolean,
            // ToEnum and similar helpers decide how an empty cell becomes a value.
            var items = data.Select(item => new ralmelio.entities.Produto
            {
                ID = item["ID"].ToGuid(),
                Codigo = item["Codigo"]?.ToString(),
                Nome = item["Nome"]?.ToString(),
                Descricao = item["Descricao"]?.ToString(),
                Ativo = item["Ativo"].ToBoolean(),
                CriadoEm = item["CriadoEm"].ToDateTime(),
                CriadoPor = new ralmelio.entities.Usuario { ID = item["CriadoPor.ID"].ToGuid() },
                ModificadoEm = item["ModificadoEm"].ToDateTime(),
                ModificadoPor = new ralmelio.entities.Usuario { ID = item["ModificadoPor.ID"].ToGuid() },
                NivelAvaliacao = item["NivelAvaliacao"].ToInt32Nullable(),
                IndicaCadastroSimplificado = item["IndicaCadastroSimplificado"].ToBoolean(),
                Imagem = new ralmelio.entities.Arquivo
                {
                    ID = item["Imagem.ID"].ToGuid(),
                    Url = item["Imagem.Url"].ToString(),
                },
                Tipo = new ralmelio.entities.TipoProduto
                {
                    ID = item["Tipo.ID"].ToGuid(),
                    Codigo = item["Tipo.Codigo"]?.ToString(),
                    Nome = item["Tipo.Nome"]?.ToString(),
                },
                CadastradoEm = item["CadastradoEm"].ToDateTime(),
                CanalVenda = new ralmelio.entities.CanalVenda
                {
                    AFV = item["CanalVenda.AFV"].ToBoolean(),
                    B2B = item["CanalVenda.B2B"].ToBoolean(),
                    LojaVirtual = item["CanalVenda.LojaVirtual"].ToBoolean(),
                    Catalogo = item["CanalVenda.Catalogo"].ToBoolean(),
                    Franquia = item["CanalVenda.Franquia"].ToBoolean(),
                    Loja = item["CanalVenda.Loja"].ToBoolean(),
                },
                Colecao = new ralmelio.entities.Colecao
                {
                    ID = item["Colecao.ID"].ToGuid(),
                    Codigo = item["Colecao.Codigo"]?.ToString(),
                    Nome = item["Colecao.Nome"]?.ToString(),
                },
                Composicao = new ralmelio.entities.Composicao
                {
                    ID = item["Composicao.ID"].ToGuid(),
                    Codigo = item["Composicao.Codigo"]?.ToString(),
                    Nome = item["Composicao.Nome"]?.ToString(),
                },
                Dimensao = new ralmelio.entities.ProdutoDimensao
                {
                    Altura = item["ProdutoDimensao.Altura"].ToSingle(),
                    Comprimento = item["ProdutoDimensao.Comprimento"].ToSingle(),
                    Largura = item["ProdutoDimensao.Largura"].ToSingle(),
                },
                Fabricacao = new ralmelio.entities.Fabricacao
                {
                    ID = item["Fabricacao.ID"].ToGuid(),
                    Fornecedor = new ralmelio.entities.Fornecedor
                    {
                        Empresa = new ralmelio.entities.Empresa
                        {
                            ID = item["Fabricacao.Fornecedor.Empresa.ID"].ToGuid(),
                            Codigo = item["Fabricacao.Fornecedor.Empresa.Codigo"]?.ToString(),
                            Nome = item["Fabricacao.Fornecedor.Empresa.Nome"]?.ToString(),
                        },
                        NivelAvaliacao = item["Fabricacao.Fornecedor.NivelAvaliacao"].ToInt32Nullable(),
                    },
                    ReferenciaFabricante = item["Fabricacao.ReferenciaFabricante"]?.ToString(),
                },
                Fator = new ralmelio.entities.ProdutoFator
                {
                    Fashion = item["Fator.Fashion"].ToInt32Nullable(),
                    Qualidade = item["Fator.Qualidade"].ToInt32Nullable(),
                    Preco = item["Fator.Preco"].ToInt32Nullable(),
                },
                Fisco = new ralmelio.entities.ProdutoFisco
                {
                    NCM = new ralmelio.entities.NCM
                    {
                        ID = item["Fisco.NCM.ID"].ToGuid(),
                        Codigo = item["Fisco.NCM.Codigo"]?.ToString(),
                        Descricao = item["Fisco.Descricao"].ToString(),
                        Nome = item["Fisco.NCM.Nome"].ToString(),
                    },
                    GrupoFiscalProduto = new ralmelio.entities.GrupoFiscalProduto
                    {
                        ID = item["Fisco.GrupoFiscalProduto.ID"].ToGuid(),
                        Codigo = item["Fisco.GrupoFiscalProduto.Codigo"]?.ToString(),
                        Nome = item["Fisco.GrupoFiscalProduto.Nome"]?.ToString(),
                    },
                    GrupoComposicaoImposto = new ralmelio.entities.GrupoComposicaoImposto
                    {
                        ID = item["Fisco.GrupoComposicaoImposto.ID"].ToGuid(),
                        Codigo = item["Fisco.GrupoComposicaoImposto.Codigo"]?.ToString(),
                        Nome = item["Fisco.GrupoComposicaoImposto.Nome"]?.ToString(),
                    },
                    OrigemTributo = new ralmelio.entities.OrigemTributo
                    {
                        ID = item["Fisco.OrigemTributo.ID"].ToGuid(),
                        Codigo = item["Fisco.OrigemTributo.Codigo"]?.ToString(),
                        Nome = item["Fisco.OrigemTributo.Nome"]?.ToString(),
                    },
                    SituacaoTributaria = new ralmelio.entities.SituacaoTributaria
                    {
                        ID = item["Fisco.SituacaoTributaria.ID"].ToGuid(),
                        Codigo = item["Fisco.SituacaoTributaria.Codigo"]?.ToString(),
                        Nome = item["Fisco.SituacaoTributaria.Nome"]?.ToString(),
                    },
                    SubstituicaoTributaria = new ralmelio.entities.SubstituicaoTributaria
                    {
                        ID = item["Fisco.SubstituicaoTributaria.ID"].ToGuid(),
                        Codigo = item["Fisco.SubstituicaoTributaria.Codigo"].ToString(),
                        Nome = item["Fisco.SubstituicaoTributaria.Nome"].ToString(),
                    },
                    Descricao = item["Fisco.Descricao"].ToString(),
                },
                Genero = item["Genero"].ToEnumNullable<ProdutoGenero>(),
                Grade = new ralmelio.entities.Grade
                {
                    ID = item["Grade.ID"].ToGuid(),
                    Codigo = item["Grade.Codigo"]?.ToString(),
                    Nome = item["Grade.Nome"]?.ToString(),
                },
                Grupo = new ralmelio.entities.Grupo
                {
                    ID = item["Grupo.ID"].ToGuid(),
                    Codigo = item["Grupo.Codigo"]?.ToString(),
                    Nome = item["Grupo.Nome"]?.ToString(),
                },
                Subgrupo = new ralmelio.entities.Grupo
                {
                    ID = item["Subgrupo.ID"].ToGuid(),
                    Codigo = item["Subgrupo.Codigo"]?.ToString(),
                    Nome = item["Subgrupo.Nome"]?.ToString(),
                },
                Linha = new ralmelio.entities.Linha
                {
                    ID = item["Linha.ID"].ToGuid(),
                    Codigo = item["Linha.Codigo"]?.ToString(),
                    Nome = item["Linha.Nome"]?.ToString(),
                },
                Marca = new ralmelio.entities.Marca
                {
                    ID = item["Marca.ID"].ToGuid(),
                    Codigo = item["Marca.Codigo"]?.ToString(),
                    Nome = item["Marca.Nome"]?.ToString(),
                },
                Notas = new ralmelio.entities.ProdutoNota
                {
                    Garantia = item["Notas.Garantia"]?.ToString(),
                    Gerais = item["Notas.Gerais"]?.ToString(),
                    Tecnicas = item["Notas.Tecnicas"]?.ToString(),
                },
                Pack = new ralmelio.entities.ProdutoPack
                {
                    PossuiPack = item["Pack.PossuiPack"].ToBoolean(),
                },
                Peso = new ralmelio.entities.ProdutoPeso
                {
                    Bruto = item["Peso.Bruto"].ToSingle(),
                    Liquido = item["Peso.Liquido"].ToSingle(),
                },
                PossuiSKU = item["PossuiSKU"].ToBoolean(),
                Status = item["Status"].ToEnum(ProdutoStatus.Pendente),
                Temporada = item["Temporada"].ToEnumNullable<Temporada>(),
                Unidade = new ralmelio.entities.Unidade
                {
                    ID = item["Unidade.ID"].ToGuid(),
                    Codigo = item["Unidade.Codigo"]?.ToString(),
                    Nome = item["Unidade.Nome"]?.ToString(),
                },
                VariacaoPreco = item["VariacaoPreco"].ToEnum(default(ProdutoVariacaoPreco)),
                VariacaoCusto = item["VariacaoCusto"].ToEnum(default(ProdutoVariacaoPreco)),
                Custo1 = item["Custo1"].ToDecimal(),
                Custo2 = item["Custo2"].ToDecimal(),
                Custo3 = item["Custo3"].ToDecimal(),
                Custo4 = item["Custo4"].ToDecimal(),
                MapaPrecoPosicao = item["MapaPrecoPosicao"].ToString(),
            });

            // Select is deferred, so the row conversion, and any missing-key or conversion error,
            // happens here when ToList enumerates the data. An empty data list gives an empty
            // result list, not null.
            return items.ToList();
        }

        //escapa as aspas simples de um valor usado em literal sql
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value stays inside the SQL literal it is spliced
            // into: "Copo d'agua" becomes "Copo d''agua", which SQL Server reads back as the
            // original text. A null value stays null through ?., and string.Concat treats that
            // null as an empty string. The % and _ characters are left as they are, so inside a
            // like pattern they still act as wildcards.
            return value?.Replace("'", "''");
        }

        //devolve a query filtrada pelos critérios passados
        public string QueryAll(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm)
        {
            // Starts from the inherited select and wraps it rather than editing it, so the clauses
            // below compare the output column names of that select, including bracketed dotted
            // names such as [Marca.ID].
            var sql = this.Query;

            // The shared filters come from BuildPartialWhereBase. Each element of filtroEm is cast
            // to entities.Base so the list fits that method's parameter, and a null filtroEm is
            // passed on as null. Every clause added after this starts with " and ", and the wrap
            // at the end of the method relies on that prefix.
            var where = this.BuildPartialWhereBase(filtro, filtroDe, filtroAte, (filtroEm != null ? filtroEm.Select(a => (ralmelio.entities.Base)a).ToList() : null));

            // The search key is matched against the concatenation of several columns. Description,
            // manufacturer reference and composition name are coalesced to '' because in SQL Server
            // concatenating NULL normally yields NULL, which would make no row match.
            if (chaves.ToHasValue()) where += string.Concat(" and (Codigo + Nome + coalesce(Descricao, '') + coalesce([Fabricacao.ReferenciaFabricante], '') + coalesce([Composicao.Nome], '')) like '", EscapeSql(chaves.ToSqlSearchKey()), "'");

            // Each nested filter object is checked for null before its members are read, so a
            // filtro with only Marca set adds only brand clauses. Inside a group, an ID is
            // compared with =, a code with like and no added wildcard, and a name with like plus a
            // trailing %, which makes it a prefix match.
            if (filtro != null)
            {
                if (filtro.Marca != null)
                {
                    // ToHasValue gates the clause, so an empty Guid adds nothing. When set, the
                    // Guid is formatted straight into a quoted literal and compared for equality.
                    if (filtro.Marca.ID.ToHasValue()) where += string.Format(" and [Marca.ID] = '{0}'", filtro.Marca.ID);
                    // The code uses like with no added wildcard, so "M01" matches only "M01"
                    // unless the caller puts % or _ into the value.
                    if (filtro.Marca.Codigo.ToHasValue()) where += string.Concat(" and [Marca.Codigo] like '", EscapeSql(filtro.Marca.Codigo), "'");
                    // The name gets a trailing %, so "Ali" becomes like 'Ali%' and matches every
                    // brand name that starts with those three letters.
                    if (filtro.Marca.Nome.ToHasValue()) where += string.Concat(" and [Marca.Nome] like '", EscapeSql(filtro.Marca.Nome), "%'");
                }

                // The collection filter follows the same pattern as the brand filter: an exact ID,
                // a code pattern and a name prefix, each optional on its own.
                if (filtro.Colecao != null)
                {
                    if (filtro.Colecao.ID.ToHasValue()) where += string.Format(" and [Colecao.ID] = '{0}'", filtro.Colecao.ID);
                    if (filtro.Colecao.Codigo.ToHasValue()) where += string.Concat(" and [Colecao.Codigo] like '", EscapeSql(filtro.Colecao.Codigo), "'");
                    if (filtro.Colecao.Nome.ToHasValue()) where += string.Concat(" and [Colecao.Nome] like '", EscapeSql(filtro.Colecao.Nome), "%'");
                }

                // The flag is nullable: null adds no clause, while false still adds one.
                // string.Format writes the bool as True or False inside quotes, so the comparison
                // depends on the database converting that text to the column's type.
                if ((filtro.IndicaCadastroSimplificado != null))
                {
                    where += string.Format(" and [IndicaCadastroSimplificado] = '{0}'", filtro.IndicaCadastroSimplificado);
                }

                // Product type filter with the same ID, code and name-prefix rules as the groups
                // above.
                if (filtro.Tipo != null)
                {
                    if (filtro.Tipo.ID.ToHasValue()) where += string.Format(" and [Tipo.ID] = '{0}'", filtro.Tipo.ID);
                    if (filtro.Tipo.Codigo.ToHasValue()) where += string.Concat(" and [Tipo.Codigo] like '", EscapeSql(filtro.Tipo.Codigo), "'");
                    if (filtro.Tipo.Nome.ToHasValue()) where += string.Concat(" and [Tipo.Nome] like '", EscapeSql(filtro.Tipo.Nome), "%'");
                }

                if (filtro.Grupo != null)
                {
                    if (filtro.Grupo.ID.ToHasValue()) where += string.Format(" and [Grupo.ID] = '{0}'", filtro.Grupo.ID);
                    if (filtro.Grupo.Codigo.ToHasValue()) where += string.Concat(" and [Grupo.Codigo] like '", EscapeSql(filtro.Grupo.Codigo), "'");
                    if (filtro.Grupo.Nome.ToHasValue()) where += string.Concat(" and [Grupo.Nome] like '", EscapeSql(filtro.Grupo.Nome), "%'");
                }

                // Subgroup filters use the [Subgrupo.*] columns, which ConvertData maps into a
                // second Grupo-typed object separate from Grupo.
                if (filtro.Subgrupo != null)
                {
                    if (filtro.Subgrupo.ID.ToHasValue()) where += string.Format(" and [Subgrupo.ID] = '{0}'", filtro.Subgrupo.ID);
                    if (filtro.Subgrupo.Codigo.ToHasValue()) where += string.Concat(" and [Subgrupo.Codigo] like '", EscapeSql(filtro.Subgrupo.Codigo), "'");
                    if (filtro.Subgrupo.Nome.ToHasValue()) where += string.Concat(" and [Subgrupo.Nome] like '", EscapeSql(filtro.Subgrupo.Nome), "%'");
                }

                if (filtro.Linha != null)
                {
                    if (filtro.Linha.ID.ToHasValue()) where += string.Format(" and [Linha.ID] = '{0}'", filtro.Linha.ID);
                    if (filtro.Linha.Codigo.ToHasValue()) where += string.Concat(" and [Linha.Codigo] like '", EscapeSql(filtro.Linha.Codigo), "'");
                    if (filtro.Linha.Nome.ToHasValue()) where += string.Concat(" and [Linha.Nome] like '", EscapeSql(filtro.Linha.Nome), "%'");
                }

                // The grid filter matches on the [Grade.*] columns of the product row and does not
                // look at grid positions.
                if (filtro.Grade != null)
                {
                    if (filtro.Grade.ID.ToHasValue()) where += string.Format(" and [Grade.ID] = '{0}'", filtro.Grade.ID);
                    if (filtro.Grade.Codigo.ToHasValue()) where += string.Concat(" and [Grade.Codigo] like '", EscapeSql(filtro.Grade.Codigo), "'");
                    if (filtro.Grade.Nome.ToHasValue()) where += string.Concat(" and [Grade.Nome] like '", EscapeSql(filtro.Grade.Nome), "%'");
                }

                if (filtro.Composicao != null)
                {
                    if (filtro.Composicao.ID.ToHasValue()) where += string.Format(" and [Composicao.ID] = '{0}'", filtro.Composicao.ID);
                    if (filtro.Composicao.Codigo.ToHasValue()) where += string.Concat(" and [Composicao.Codigo] like '", EscapeSql(filtro.Composicao.Codigo), "'");
                    if (filtro.Composicao.Nome.ToHasValue()) where += string.Concat(" and [Composicao.Nome] like '", EscapeSql(filtro.Composicao.Nome), "%'");
                }

                // Fabricacao is checked here, so the ?. inside this block never short-circuits.
                if (filtro.Fabricacao != null)
                {
                    // The manufacturer reference uses an exact = match, unlike the like-based
                    // filters, and a whitespace-only value adds no clause.
                    if (!string.IsNullOrWhiteSpace(filtro.Fabricacao?.ReferenciaFabricante)) where += string.Concat(" and [Fabricacao.ReferenciaFabricante] = '", EscapeSql(filtro.Fabricacao?.ReferenciaFabricante), "'");
                    if (filtro.Fabricacao.Fornecedor?.Empresa != null)
                    {
                        // The supplier company name goes through ToSqlSearchKey, the same
                        // transform applied to the free-text key, and no % is appended here, so
                        // any wildcard comes from that transform.
                        if (filtro.Fabricacao.Fornecedor.Empresa.Nome.ToHasValue()) where += string.Concat(" and [Fabricacao.Fornecedor.Empresa.Nome] like '", EscapeSql(filtro.Fabricacao.Fornecedor.Empresa.Nome.ToSqlSearchKey()), "'");
                    }
                }

                // The enum is cast to int, so the clause compares the stored numeric code: a
                // Genero whose underlying value is 2 produces " and [Genero] = '2'".
                if (filtro.Genero.HasValue) where += string.Format(" and [Genero] = '{0}'", (int)filtro.Genero);

                // Each sales-channel flag is a separate optional filter. A null flag is skipped,
                // and a set flag adds [CanalVenda.X] = 'True' or 'False', so Loja = true together
                // with B2B = false keeps only rows that meet both.
                if (filtro.CanalVenda != null)
                {
                    if (filtro.CanalVenda.Loja != null) where += string.Format(" and [CanalVenda.Loja] = '{0}'", filtro.CanalVenda.Loja);
                    if (filtro.CanalVenda.Franquia != null) where += string.Format(" and [CanalVenda.Franquia] = '{0}'", filtro.CanalVenda.Franquia);
                    if (filtro.CanalVenda.LojaVirtual != null) where += string.Format(" and [CanalVenda.LojaVirtual] = '{0}'", filtro.CanalVenda.LojaVirtual);
                    if (filtro.CanalVenda.AFV != null) where += string.Format(" and [CanalVenda.AFV] = '{0}'", filtro.CanalVenda.AFV);
                    if (filtro.CanalVenda.B2B != null) where += string.Format(" and [CanalVenda.B2B] = '{0}'", filtro.CanalVenda.B2B);

                }

                // As with Genero, the numeric value of the status enum is what gets compared.
                if (filtro.Status.HasValue) where += string.Format(" and [Status] = '{0}'", (int)filtro.Status);

                if (filtro.Unidade != null)
                {
                    if (filtro.Unidade.ID.ToHasValue()) where += string.Format(" and [Unidade.ID] = '{0}'", filtro.Unidade.ID);
                    // The unit code uses = rather than like, so % or _ in it are compared as plain
                    // characters.
                    if (filtro.Unidade.Codigo.ToHasValue()) where += string.Concat(" and [Unidade.Codigo] = '", EscapeSql(filtro.Unidade.Codigo), "'");
                    if (filtro.Unidade.Nome.ToHasValue()) where += string.Concat(" and [Unidade.Nome] like '", EscapeSql(filtro.Unidade.Nome), "%'");
                }
                // The fiscal sub-filters test IDs against Guid.Empty directly and strings with
                // IsNullOrWhiteSpace. They then use = for the ID and the code and a prefix like
                // for the name, and each sub-object is optional.
                if (filtro.Fisco != null)
                {
                    // NCM filters read the [Fisco.NCM.*] columns, the same keys ConvertData reads
                    // for the NCM ID, code and name.
                    if (filtro.Fisco.NCM != null)
                    {
                        if (filtro.Fisco.NCM.ID != Guid.Empty) where += string.Format(" and [Fisco.NCM.ID] = '{0}'", filtro.Fisco.NCM.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Codigo)) where += string.Concat(" and [Fisco.NCM.Codigo] = '", EscapeSql(filtro.Fisco.NCM.Codigo), "'");
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.NCM.Nome)) where += string.Concat(" and [Fisco.NCM.Nome] like '", EscapeSql(filtro.Fisco.NCM.Nome), "%'");
                    }

                    if (filtro.Fisco.OrigemTributo != null)
                    {
                        if (filtro.Fisco.OrigemTributo.ID != Guid.Empty) where += string.Format(" and [Fisco.OrigemTributo.ID] = '{0}'", filtro.Fisco.OrigemTributo.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Codigo)) where += string.Concat(" and [Fisco.OrigemTributo.Codigo] = '", EscapeSql(filtro.Fisco.OrigemTributo.Codigo), "'");
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.OrigemTributo.Nome)) where += string.Concat(" and [Fisco.OrigemTributo.Nome] like '", EscapeSql(filtro.Fisco.OrigemTributo.Nome), "%'");
                    }

                    if (filtro.Fisco.SituacaoTributaria != null)
                    {
                        if (filtro.Fisco.SituacaoTributaria.ID != Guid.Empty) where += string.Format(" and [Fisco.SituacaoTributaria.ID] = '{0}'", filtro.Fisco.SituacaoTributaria.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Codigo)) where += string.Concat(" and [Fisco.SituacaoTributaria.Codigo] = '", EscapeSql(filtro.Fisco.SituacaoTributaria.Codigo), "'");
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SituacaoTributaria.Nome)) where += string.Concat(" and [Fisco.SituacaoTributaria.Nome] like '", EscapeSql(filtro.Fisco.SituacaoTributaria.Nome), "%'");
                    }

                    // Tax substitution filters follow the same ID, code and name-prefix rules as
                    // the other fiscal groups.
                    if (filtro.Fisco.SubstituicaoTributaria != null)
                    {
                        if (filtro.Fisco.SubstituicaoTributaria.ID != Guid.Empty) where += string.Format(" and [Fisco.SubstituicaoTributaria.ID] = '{0}'", filtro.Fisco.SubstituicaoTributaria.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Codigo)) where += string.Concat(" and [Fisco.SubstituicaoTributaria.Codigo] = '", EscapeSql(filtro.Fisco.SubstituicaoTributaria.Codigo), "'");
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.SubstituicaoTributaria.Nome)) where += string.Concat(" and [Fisco.SubstituicaoTributaria.Nome] like '", EscapeSql(filtro.Fisco.SubstituicaoTributaria.Nome), "%'");
                    }

                    if (filtro.Fisco.GrupoFiscalProduto != null)
                    {
                        if (filtro.Fisco.GrupoFiscalProduto.ID != Guid.Empty) where += string.Format(" and [Fisco.GrupoFiscalProduto.ID] = '{0}'", filtro.Fisco.GrupoFiscalProduto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Codigo)) where += string.Concat(" and [Fisco.GrupoFiscalProduto.Codigo] = '", EscapeSql(filtro.Fisco.GrupoFiscalProduto.Codigo), "'");
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoFiscalProduto.Nome)) where += string.Concat(" and [Fisco.GrupoFiscalProduto.Nome] like '", EscapeSql(filtro.Fisco.GrupoFiscalProduto.Nome), "%'");
                    }

                    // Tax composition group filter, last of the fiscal groups; the clauses still
                    // join with " and " like all the others.
                    if (filtro.Fisco.GrupoComposicaoImposto != null)
                    {
                        if (filtro.Fisco.GrupoComposicaoImposto.ID != Guid.Empty) where += string.Format(" and [Fisco.GrupoComposicaoImposto.ID] = '{0}'", filtro.Fisco.GrupoComposicaoImposto.ID);
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Codigo)) where += string.Concat(" and [Fisco.GrupoComposicaoImposto.Codigo] = '", EscapeSql(filtro.Fisco.GrupoComposicaoImposto.Codigo), "'");
                        if (!string.IsNullOrWhiteSpace(filtro.Fisco.GrupoComposicaoImposto.Nome)) where += string.Concat(" and [Fisco.GrupoComposicaoImposto.Nome] like '", EscapeSql(filtro.Fisco.GrupoComposicaoImposto.Nome), "%'");
                    }

                }
            }

            // filtroDe supplies inclusive lower bounds and filtroAte inclusive upper bounds, and
            // together they form a range. With a supplier rating of 2 in filtroDe and 4 in
            // filtroAte, the where gets >= '2' and <= '4', which keeps ratings 2 through 4.
            if (filtroDe != null)
            {
                // The registration date is rendered with ToSqlString before it is quoted, and the
                // bound includes the given value.
                if (filtroDe.CadastradoEm.HasValue) where += string.Format(" and [CadastradoEm] >= '{0}'", filtroDe.CadastradoEm.Value.ToSqlString());
                // The ?. chain means a filtroDe with no Fabricacao or Fornecedor adds no rating
                // bound, and no exception is thrown.
                if (filtroDe.Fabricacao?.Fornecedor?.NivelAvaliacao != null) where += string.Format(" and [Fabricacao.Fornecedor.NivelAvaliacao] >= '{0}'", filtroDe.Fabricacao.Fornecedor.NivelAvaliacao);

            }

            if (filtroAte != null)
            {
                // The upper date bound is inclusive, using the same ToSqlString rendering as the
                // lower bound, so one value in both filters selects exactly that registration
                // time.
                if (filtroAte.CadastradoEm.HasValue) where += string.Format(" and [CadastradoEm] <= '{0}'", filtroAte.CadastradoEm.Value.ToSqlString());
                if (filtroAte.Fabricacao?.Fornecedor?.NivelAvaliacao != null) where += string.Format(" and [Fabricacao.Fornecedor.NivelAvaliacao] <= '{0}'", filtroAte.Fabricacao.Fornecedor.NivelAvaliacao);
            }

            // Substring(5) cuts the leading " and " (space, a, n, d, space) before the text
            // follows "where". For example, " and [Status] = '1'" becomes "select * from (...) as
            // sw where [Status] = '1'". The alias sw lets the outer clauses name the inner
            // select's columns. When no clause was added at all, the select is returned unwrapped.
            if (!string.IsNullOrWhiteSpace(where)) sql = string.Format("select * from ({0}) as sw where {1}", sql, where.Substring(5));//remove o "and" extra que fica no inicio
            return sql;
        }

        //retorna uma lista de todos os registros
        public override List<ralmelio.entities.Produto> GetAll()
        {
            // Loads every row visible through dbo.GetItem with no paging, so memory use grows with
            // the number of products.
            string sql = this.Query;

            // ExecuteReader returns one dictionary per row, in the form ConvertData expects.
            var data = Command.ExecuteReader(sql);

            var items = this.ConvertData(data);

            return items;
        }

        //retorna uma lista de todos os registros 
        public override List<ralmelio.entities.Produto> GetAll(string sortExpression, int skip, int take)
        {
            string sql = this.Query;

            // Sorting and paging are passed to ExecuteReader alongside the select. An absent sort
            // expression falls back to "ModificadoEm desc", newest changes first, and skip and
            // take are passed through unchanged.
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var items = this.ConvertData(data);

            return items;
        }

        //retorna a contagem dos registros retornados pelo getall
        public override int Count()
        {
            // Counts the same rows GetAll returns by wrapping the select as a derived table named
            // sc, so any change to GetQuery changes both results alike.
            string sql = string.Format("select count(0) from ({0}) sc", this.Query);

            // ExecuteScalar returns the single count cell, which ToInt32 converts.
            var result = Command.ExecuteScalar(sql).ToInt32();

            return result;
        }


        //retorna uma lista dos registros de acordo com os critérios passados
        public virtual List<ralmelio.entities.Produto> GetAll(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm)
        {
            // Uses the same QueryAll as the paged overload and the filtered Count, so a page and
            // its total always describe the same filtered set.
            string sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            var data = Command.ExecuteReader(sql);

            var items = this.ConvertData(data);

            return items;
        }

        //retorna uma lista dos registros de acordo com os critérios passados 
        public virtual List<ralmelio.entities.Produto> GetAll(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm, string sortExpression, int skip, int take)
        {
            string sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // Same default sort and paging handoff as the unfiltered paged GetAll, applied here to
            // the filtered select.
            var data = Command.ExecuteReader(sql, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var items = this.ConvertData(data);

            return items;
        }

        //retorna a contagem dos registros de acordo com os critérios passados
        public virtual int Count(string chaves, ralmelio.entities.Produto filtro, ralmelio.entities.Produto filtroDe, ralmelio.entities.Produto filtroAte, List<ralmelio.entities.Produto> filtroEm)
        {
            string sql = this.QueryAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            // Wraps the filtered select so the count covers exactly the rows the filtered GetAll
            // would return.
            sql = string.Format("select count(0) from ({0}) sc", sql);

            var result = Command.ExecuteScalar(sql).ToInt32();

            return result;

        }
        #endregion

        #region Salvar

        public override ralmelio.entities.Produto Save(ralmelio.entities.Produto item)
        {
            // Adds nothing to the base save; the product-specific columns and child rows are
            // queued in BuildSaveCommand.
            return base.Save(item);
        }

        /// <summary>
        /// Queues everything needed to persist a product and its child collections: the product row
        /// first, then manufacturers, prices, variants with their SKUs, associations, similar
        /// products, media and barcodes. Fragments are added to CommandBuilder in that order, and
        /// raw delete SQL is queued ahead of the fragments it must precede. Child rows carry
        /// entity.ID as ProductID, so the product ID must already be set when this runs.
        /// </summary>
        public override void BuildSaveCommand(ralmelio.entities.Produto entity)
        {
            // The base method runs first, so whatever it queues comes before the product row
            // fragment.
            base.BuildSaveCommand(entity);

            // The product row uses TableName and ChangeKind, so whether the product itself is
            // inserted or updated is decided outside this method.
            var fragment = CommandBuilder.AddTableFragment(this.TableName, this.ChangeKind);
            fragment.DataQuery.AddColumnItem("ID", entity.ID, true);
            // For brand and type, ?. gives null when the sub-object is missing, and ToNullIfEmpty
            // is applied to the ID when it is present.
            fragment.DataQuery.AddColumnItem("BrandID", entity.Marca?.ID.ToNullIfEmpty());
            // OriginCode is written as the constant 0 on every save.
            fragment.DataQuery.AddColumnItem("OriginCode", 0);
            fragment.DataQuery.AddColumnItem("TypeOfProductID", entity.Tipo?.ID.ToNullIfEmpty());
            fragment.DataQuery.AddColumnItem("Anniversary", entity.CadastradoEm);
            // A null simplified-registration flag is written as false through GetValueOrDefault.
            fragment.DataQuery.AddColumnItem("IsSimplified", entity.IndicaCadastroSimplificado.GetValueOrDefault());

            // Column groups are written only when their sub-object is present. When CanalVenda is
            // null, none of the five Allowed columns appear in the fragment.
            if (entity.CanalVenda != null)
            {
                fragment.DataQuery.AddColumnItem("AllowedToSFA", entity.CanalVenda.AFV);
                fragment.DataQuery.AddColumnItem("AllowedToB2B", entity.CanalVenda.B2B);
                fragment.DataQuery.AddColumnItem("AllowedToB2C", entity.CanalVenda.LojaVirtual);
                fragment.DataQuery.AddColumnItem("AllowedToFranchising", entity.CanalVenda.Franquia);
                fragment.DataQuery.AddColumnItem("AllowedToStore", entity.CanalVenda.Loja);
            }
            if (entity.Colecao != null) fragment.DataQuery.AddColumnItem("CollectionOfProductID", entity.Colecao.ID.ToNullIfEmpty());
            if (entity.Composicao != null) fragment.DataQuery.AddColumnItem("CompositionOfProductID", entity.Composicao.ID.ToNullIfEmpty());
            if (entity.Dimensao != null)
            {
                fragment.DataQuery.AddColumnItem("Height", entity.Dimensao.Altura);
                fragment.DataQuery.AddColumnItem("Length", entity.Dimensao.Comprimento);
                fragment.DataQuery.AddColumnItem("Width", entity.Dimensao.Largura);
            }
            if (entity.Fabricacao != null)
            {
                fragment.DataQuery.AddColumnItem("ProductManufacturerID", entity.Fabricacao.ID.ToNullIfEmpty());
                fragment.DataQuery.AddColumnItem("ManufacturerProductCode", entity.Fabricacao.ReferenciaFabricante);
            }
            if (entity.Fator != null)
            {
                fragment.DataQuery.AddColumnItem("QualityLevel", entity.Fator.Qualidade);
                fragment.DataQuery.AddColumnItem("PriceLevel", entity.Fator.Preco);
                fragment.DataQuery.AddColumnItem("FashionLevel", entity.Fator.Fashion);
            }
            // Fiscal columns store codes for NCM, tax origin, situation and substitution, but IDs
            // for the two fiscal groups, matching the column names used here.
            if (entity.Fisco != null)
            {
                fragment.DataQuery.AddColumnItem("TaxDescription", entity.Fisco.Descricao);
                if (entity.Fisco.NCM != null) fragment.DataQuery.AddColumnItem("TaxClassificationCode", entity.Fisco.NCM.Codigo);
                if (entity.Fisco.OrigemTributo != null) fragment.DataQuery.AddColumnItem("TaxOriginCode", entity.Fisco.OrigemTributo.Codigo);
                if (entity.Fisco.SituacaoTributaria != null) fragment.DataQuery.AddColumnItem("TaxSituationCode", entity.Fisco.SituacaoTributaria.Codigo);
                if (entity.Fisco.SubstituicaoTributaria != null) fragment.DataQuery.AddColumnItem("TaxSubstitutionCode", entity.Fisco.SubstituicaoTributaria.Codigo);
                if (entity.Fisco.GrupoFiscalProduto != null) fragment.DataQuery.AddColumnItem("TaxGroupOfProductID", entity.Fisco.GrupoFiscalProduto.ID.ToNullIfEmpty());
                if (entity.Fisco.GrupoComposicaoImposto != null) fragment.DataQuery.AddColumnItem("TaxCompositionGroupID", entity.Fisco.GrupoComposicaoImposto.ID.ToNullIfEmpty());
            }
            // A null Genero is written as 0 by the ?? before the int cast.
            fragment.DataQuery.AddColumnItem("GenderCode", (int)(entity.Genero ?? 0));

            if (entity.Grade != null)
            {
                // Only an update has stored SKUs that a grid change could leave behind.
                // Get(entity.ID) loads the stored product to compare grid IDs: stored grid A
                // against new grid B counts as a change, and equal IDs skip the cleanup.
                if (this.ChangeKind == ChangeKind.Update)
                {
                    var old = this.Get(entity.ID);

                    if (entity.Grade?.ID != old.Grade?.ID)
                    {
                        // Clearing CodigosBarra makes the barcode loop at the end of this method
                        // skip, since the barcodes of this product's SKUs are removed by the SQL
                        // queued next.
                        entity.CodigosBarra = null;

                        // Barcodes are deleted before SKUs because they point at SKUs through
                        // SKUID. The reverse order would delete SKUs that barcode rows still
                        // reference.
                        this.CommandBuilder.AddConstantFragment($@"delete barcode where SKUID in 
                        (
                            select id from sku where ProductID = '{entity.ID}'
                        )
 
                        delete from sku where ProductID = '{entity.ID}'");
                    }
                }


                fragment.DataQuery.AddColumnItem("GridOfProductID", entity.Grade.ID.ToNullIfEmpty());
            }
            if (entity.Grupo != null) fragment.DataQuery.AddColumnItem("MainGroupOfProductID", entity.Grupo.ID.ToNullIfEmpty());
            if (entity.Subgrupo != null) fragment.DataQuery.AddColumnItem("SubgroupOfProductID", entity.Subgrupo.ID.ToNullIfEmpty());
            if (entity.Linha != null) fragment.DataQuery.AddColumnItem("LineOfProductID", entity.Linha.ID.ToNullIfEmpty());
            if (entity.Notas != null)
            {
                fragment.DataQuery.AddColumnItem("Warranty", entity.Notas.Garantia);
                fragment.DataQuery.AddColumnItem("Notes", entity.Notas.Gerais);
                fragment.DataQuery.AddColumnItem("TechnicalDetails", entity.Notas.Tecnicas);
            }
            if (entity.Pack != null) fragment.DataQuery.AddColumnItem("HasPack", entity.Pack.PossuiPack);
            if (entity.Peso != null)
            {
                fragment.DataQuery.AddColumnItem("GrossWeight", entity.Peso.Bruto);
                fragment.DataQuery.AddColumnItem("NetWeight", entity.Peso.Liquido);
            }

            // entity.Status.Value throws InvalidOperationException when Status is null, so a
            // product must carry a status before it is saved. The enum's numeric value is stored.
            fragment.DataQuery.AddColumnItem("StatusCode", (int)entity.Status.Value);
            // The nullable cast keeps null when there is no Temporada, instead of writing 0.
            fragment.DataQuery.AddColumnItem("SeasonableCode", (int?)entity.Temporada);
            if (entity.Unidade != null) fragment.DataQuery.AddColumnItem("UnitID", entity.Unidade.ID.ToNullIfEmpty());
            // A null variation enum becomes 0 through GetValueOrDefault.
            fragment.DataQuery.AddColumnItem("CostVariationCode", ((int?)entity.VariacaoCusto).GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("PriceVariationCode", ((int?)entity.VariacaoPreco).GetValueOrDefault());


            // Null costs are stored as 0, so an unset cost and a cost of zero look the same once
            // saved.
            fragment.DataQuery.AddColumnItem("Cost1", entity.Custo1.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("Cost2", entity.Custo2.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("Cost3", entity.Custo3.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("Cost4", entity.Custo4.GetValueOrDefault());
            fragment.DataQuery.AddColumnItem("PricePositionMap", entity.MapaPrecoPosicao);

            // The product fragment is keyed on ID, which the update and delete paths use to target
            // the row.
            fragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            // Makes sure the list exists, because the variant loop adds generated SKUs to it and
            // the barcode loop searches it with FirstOrDefault.
            if (entity.SKUs == null) entity.SKUs = new List<ralmelio.entities.SKU>();

            // The main Fabricacao is written to ProductManufacturer only when it has a supplier
            // company ID. GetChangeKindFor picks insert, update or delete for that record.
            if (entity.Fabricacao?.Fornecedor?.Empresa?.ID.ToNullIfEmpty() != null)
            {
                var change = this.GetChangeKindFor("ProductManufacturer", entity.Fabricacao);
                var quickFragment = this.CommandBuilder.AddTableFragment("ProductManufacturer", change);

                quickFragment.DataQuery.AddColumnItem("ID", entity.Fabricacao.ID);
                quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                quickFragment.DataQuery.AddColumnItem("SupplierID", entity.Fabricacao.Fornecedor.Empresa.ID);
                quickFragment.DataQuery.AddColumnItem("Code", entity.Fabricacao.ReferenciaFabricante);
            }

            // The extra manufacturers in Fabricacoes follow the same rule. An entry with no
            // supplier company ID is skipped entirely, not written with a null supplier.
            if (entity.Fabricacoes != null)
            {
                foreach (var item in entity.Fabricacoes)
                {
                    if (item.Fornecedor?.Empresa?.ID.ToNullIfEmpty() != null)
                    {
                        var change = this.GetChangeKindFor("ProductManufacturer", item);
                        var quickFragment = this.CommandBuilder.AddTableFragment("ProductManufacturer", change);

                        quickFragment.DataQuery.AddColumnItem("ID", item.ID);
                        quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                        quickFragment.DataQuery.AddColumnItem("SupplierID", item.Fornecedor.Empresa.ID);
                        quickFragment.DataQuery.AddColumnItem("Code", item.ReferenciaFabricante);
                    }
                }
            }

            if (entity.Precos != null)
            {
                foreach (var item in entity.Precos)
                {
                    // Each price gets its own change kind. TabelaPreco is read without ?., so
                    // every price item needs a table object.
                    var change = this.GetChangeKindFor("ProductPrice", item);
                    var quickFragment = this.CommandBuilder.AddTableFragment("ProductPrice", change);
                    
                    quickFragment.DataQuery.AddColumnItem("ID", item.ID, true);
                    quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                    quickFragment.DataQuery.AddColumnItem("PriceTableID", item.TabelaPreco.ID.ToNullIfEmpty());
                    quickFragment.DataQuery.AddColumnItem("Price1", item.Preco1);
                    quickFragment.DataQuery.AddColumnItem("Price2", item.Preco2);
                    quickFragment.DataQuery.AddColumnItem("Price3", item.Preco3);
                    quickFragment.DataQuery.AddColumnItem("Price4", item.Preco4);
                    // Promotion columns are written only when Promocao is present, and the start
                    // and finish dates only when its Periodo is present as well.
                    if (item.Promocao != null)
                    {
                        quickFragment.DataQuery.AddColumnItem("LimitDiscount", item.Promocao.LimiteDesconto);
                        quickFragment.DataQuery.AddColumnItem("Discount", item.Promocao.PercentualDesconto);
                        if (item.Promocao.Periodo != null)
                        {
                            quickFragment.DataQuery.AddColumnItem("StartedOn", item.Promocao.Periodo.Inicio);
                            quickFragment.DataQuery.AddColumnItem("FinishedOn", item.Promocao.Periodo.Termino);
                        }
                    }
                    if (item.Variante != null) quickFragment.DataQuery.AddColumnItem("ProductVariantID", item.Variante.ID.ToNullIfEmpty());
                    // Each price fragment is keyed on the price's own ID, not on the product ID.
                    quickFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }

            // Variants are handled one at a time: an optional raw delete, then the variant
            // fragment, then SKU generation or an SKU reload depending on the change kind.
            if (entity.Variantes != null)
            {
                foreach (var item in entity.Variantes)
                {
                    var change = this.GetChangeKindFor("ProductVariant", item);
                    // A deleted variant's barcodes and then SKUs are queued for deletion before the
                    // variant's own fragment is added. This keeps them from being left pointing at a
                    // missing variant.
                    if (change == ChangeKind.Delete)
                    {
                        // The SQL matches on productvariantid, so it removes every SKU of the
                        // variant and every barcode attached to those SKUs.
                        this.CommandBuilder.AddConstantFragment($@" delete barcode where SKUID in (select id from sku where productvariantid = '{item.ID}')
 delete SKU where productvariantid = '{item.ID}'");
                    }

                    var quickFragment = this.CommandBuilder.AddTableFragment("ProductVariant", change);

                    quickFragment.DataQuery.AddColumnItem("ID", item.ID, true);
                    quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                    quickFragment.DataQuery.AddColumnItem("Code", item.Codigo);
                    quickFragment.DataQuery.AddColumnItem("Name", item.Nome);
                    // VariantID is written only when a basic variant with a non-empty ID is
                    // linked; otherwise the column is left out of the fragment.
                    if (item.VarianteBasica != null && item.VarianteBasica.ID != Guid.Empty) quickFragment.DataQuery.AddColumnItem("VariantID", item.VarianteBasica.ID.ToNullIfEmpty());
                    if (item.PeriodoVendas != null)
                    {
                        // The sales period dates go through ToSqlString before they are added as
                        // column values.
                        quickFragment.DataQuery.AddColumnItem("StartOn", item.PeriodoVendas.Inicio.ToSqlString());
                        quickFragment.DataQuery.AddColumnItem("FinishOn", item.PeriodoVendas.Termino.ToSqlString());
                    }
                    quickFragment.DataQuery.AddColumnItem("Active", item.Ativa);
                    // Variant costs follow the product rule, with null stored as 0.
                    quickFragment.DataQuery.AddColumnItem("Cost1", item.Custo1.GetValueOrDefault());
                    quickFragment.DataQuery.AddColumnItem("Cost2", item.Custo2.GetValueOrDefault());
                    quickFragment.DataQuery.AddColumnItem("Cost3", item.Custo3.GetValueOrDefault());
                    quickFragment.DataQuery.AddColumnItem("Cost4", item.Custo4.GetValueOrDefault());
                    quickFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);



                    //NOTE: cria todos os SKUs da combinação do produto
                    if (change == ChangeKind.Insert && entity.Grade?.ID.ToNullIfEmpty() != null && (entity.Grade?.Posicoes != null))
                    {
                        // One SKU per grid position for each newly inserted variant. With a
                        // 3-position grid and 2 new variants, this loop runs for each variant and
                        // queues 6 SKU inserts in total, each also added to entity.SKUs.
                        foreach (var posicao in entity.Grade.Posicoes)
                        {
                            if (entity.SKUs == null) entity.SKUs = new List<ralmelio.entities.SKU>();

                            // Looks for a SKU already in entity.SKUs with this product, position
                            // and variant. When one is found, its ID is reused; otherwise a new
                            // Guid is generated. Existing SKUs need Posicao and Variante set,
                            // since their IDs are read without ?.
                            var exist = entity.SKUs?.FirstOrDefault(obj => obj.Produto?.ID == entity.ID && posicao.ID == obj.Posicao.ID && item.ID == obj.Variante.ID);

                            var sku = new ralmelio.entities.SKU
                            {
                                ID = exist == null ? Guid.NewGuid() : exist.ID,
                                Produto = new ralmelio.entities.Produto
                                {
                                    ID = entity.ID,
                                    Codigo = entity.Codigo,
                                    Nome = entity.Nome
                                },
                                Variante = new ralmelio.entities.Variante
                                {
                                    ID = item.ID,
                                    Codigo = item.Codigo,
                                    Nome = item.Nome,
                                },
                                Posicao = new ralmelio.entities.Posicao
                                {
                                    ID = posicao.ID,
                                    Codigo = posicao.Codigo,
                                    Nome = posicao.Nome
                                },
                            };

                            // Adding the SKU to entity.SKUs lets the barcode loop find it by
                            // product, variant and position and reuse its ID instead of queuing
                            // another SKU insert.
                            entity.SKUs.Add(sku);

                            // Each generated SKU is queued as an insert, right after the variant
                            // fragment it references through ProductVariantID.
                            var skuFragment = this.CommandBuilder.AddTableFragment("SKU", ChangeKind.Insert);
                            skuFragment.DataQuery.AddColumnItem("ID", sku.ID, true);
                            skuFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                            skuFragment.DataQuery.AddColumnItem("ProductVariantID", item.ID);
                            skuFragment.DataQuery.AddColumnItem("GridOfProductItemID", posicao.ID);
                        }
                    }
                    else if (change == ChangeKind.Update && entity.SKUs?.Any() == true)
                    {
                        // For an updated variant, when the caller supplied SKUs, the list is
                        // replaced by the SKUs stored for the product, so barcode matching uses
                        // database IDs. The reload filters by product ID only and runs again for
                        // each updated variant.
                        entity.SKUs = this.GetAllSKU(new ralmelio.entities.SKU
                        {
                            Produto = new ralmelio.entities.Produto
                            {
                                ID = entity.ID
                            }
                        });
                    }

                }
            }

            if (entity.Combinados != null)
            {
                foreach (var item in entity.Combinados)
                {
                    var change = this.GetChangeKindFor("ProductAssociation", item);
                    var quickFragment = this.CommandBuilder.AddTableFragment("ProductAssociation", change);

                    quickFragment.DataQuery.AddColumnItem("ID", item.ID, true);
                    quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                    // Combinado is read without ?., so every association item needs the associated
                    // product set.
                    quickFragment.DataQuery.AddColumnItem("ProductAssociationID", item.Combinado.ID);
                    quickFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }

            if (entity.Similares != null)
            {
                foreach (var item in entity.Similares)
                {
                    var change = this.GetChangeKindFor("ProductSimilar", item);
                    var quickFragment = this.CommandBuilder.AddTableFragment("ProductSimilar", change);

                    quickFragment.DataQuery.AddColumnItem("ID", item.ID, true);
                    quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                    // Similar must be set on every item for the same reason; the link row stores
                    // both product IDs.
                    quickFragment.DataQuery.AddColumnItem("ProductSimilarID", item.Similar.ID);
                    quickFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }

            if (entity.Midias != null)
            {
                foreach (var item in entity.Midias)
                {
                    if (item.Arquivo != null)
                    {
                        // The file is saved right away through a separate Arquivo object, and the
                        // returned object replaces item.Arquivo, so MediaID below uses the ID from
                        // that save.
                        var serv = new Arquivo();
                        item.Arquivo = serv.Save(item.Arquivo);
                    }

                    var change = this.GetChangeKindFor("ProductMedia", item);
                    var quickFragment = this.CommandBuilder.AddTableFragment("ProductMedia", change);
                    quickFragment.DataQuery.AddColumnItem("ID", item.ID, true);
                    quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                    quickFragment.DataQuery.AddColumnItem("Sequence", item.Sequencia);
                    // MediaID is null when the media has no Arquivo.
                    quickFragment.DataQuery.AddColumnItem("MediaID", item.Arquivo?.ID.ToNullIfEmpty() ?? item.Arquivo?.ID);
                    quickFragment.DataQuery.AddColumnItem("Title", item.Titulo);
                    quickFragment.DataQuery.AddColumnItem("TypeCode", (int)item.Tipo);
                    // A null embedded HTML value is stored as an empty string, not null.
                    quickFragment.DataQuery.AddColumnItem("MediaHTML", item.HtmlEmbutido ?? string.Empty);
                    quickFragment.DataQuery.AddColumnItem("AllowedToB2B", item.Exibir?.B2B);
                    quickFragment.DataQuery.AddColumnItem("AllowedToB2C", item.Exibir?.B2C);
                    quickFragment.DataQuery.AddColumnItem("Url", item.Url);
                    quickFragment.DataQuery.AddColumnItem("ProductVariantID", item.Variante?.ID);
                    // MainMedia is false when the flag is null, and Active is written as true on
                    // every save, including updates.
                    quickFragment.DataQuery.AddColumnItem("MainMedia", item.IndicaPrincipal.GetValueOrDefault());
                    quickFragment.DataQuery.AddColumnItem("Active", true);

                    quickFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }

            if (entity.CodigosBarra != null)
            {
                // A barcode marked Deleted gets a delete from GetChangeKindFor. The ToList snapshot
                // lets the loop run while SKU IDs are assigned on the items.
                foreach (var item in entity.CodigosBarra.ToList())
                {
                    // Barcodes of a variant marked Deleted are skipped, because that variant's
                    // delete SQL already removes them. item.SKU and its Variante must be set for
                    // this test.
                    if (entity.Variantes?.Any(o => o.Deleted && item.SKU.Variante.ID == o.ID) == true) continue;

                    var change = this.GetChangeKindFor("BarCode", item);
                    // Searches entity.SKUs, which by now may hold SKUs generated above or SKUs
                    // reloaded from the database, for the same product, variant and position.
                    var exists = entity.SKUs.FirstOrDefault(
                        a => a.Produto.ID == item.SKU.Produto.ID && a.Variante.ID == item.SKU.Variante.ID && a.Posicao.ID == item.SKU.Posicao.ID);

                    if (exists != null) item.SKU.ID = exists.ID;

                    // Example: a barcode for variant V at position P, with an empty SKU ID and no
                    // match, gets a new Guid. The SKU insert is queued before its barcode, which
                    // then points at that Guid. When a match was found, no SKU insert is queued.
                    if (item.SKU.ID == Guid.Empty)
                    {
                        item.SKU.ID = Guid.NewGuid();
                        var quickFragment = this.CommandBuilder.AddTableFragment("SKU", ChangeKind.Insert);
                        quickFragment.DataQuery.AddColumnItem("ID", item.SKU.ID, true);
                        quickFragment.DataQuery.AddColumnItem("ProductID", entity.ID);
                        quickFragment.DataQuery.AddColumnItem("ProductVariantID", item.SKU.Variante.ID);
                        quickFragment.DataQuery.AddColumnItem("GridOfProductItemID", item.SKU.Posicao.ID);
                    }

                    // The barcode fragment comes after any SKU insert it needs. Its change kind
                    // was taken before the SKU ID was assigned.
                    var quickFragment2 = this.CommandBuilder.AddTableFragment("BarCode", change);

                    quickFragment2.DataQuery.AddColumnItem("ID", item.ID, true);
                    // SKUID is the matched, generated or caller-supplied SKU ID at this point.
                    quickFragment2.DataQuery.AddColumnItem("SKUID", item.SKU.ID);
                    quickFragment2.DataQuery.AddColumnItem("Code", item.Codigo);
                    quickFragment2.DataQuery.AddColumnItem("TypeCode", (int)item.Tipo);
                    quickFragment2.DataQuery.AddColumnItem("Active", item.Ativo);
                    quickFragment2.DataQuery.AddWhereItem(new PairColumnValue("ID", item.ID), Conditional.Equal);
                }
            }
        }

        /// <summary>
        /// Deletes in child-to-parent order: each barcode of the product's SKUs, then the SKUs,
        /// then whatever the base delete queues for the product itself.
        /// </summary>
        public override void BuildDeleteCommand(ralmelio.entities.Produto entity)
        {
            // Barcodes are looked up now through _codigoBarra, filtered by product ID via
            // SKU.Produto, and one delete fragment keyed on ID is queued for each result.
            _codigoBarra.GetAll(new ralmelio.entities.CodigoBarra { SKU = new ralmelio.entities.SKU { Produto = new ralmelio.entities.Produto { ID = entity.ID } } })
                .ForEach(a => this.CommandBuilder.AddTableFragment("BarCode", ChangeKind.Delete).DataQuery.AddWhereItem("ID", a.ID));
            // A single fragment deletes every SKU whose ProductID matches, after all the barcode
            // deletes.
            this.CommandBuilder.AddTableFragment("SKU", ChangeKind.Delete).DataQuery.AddWhereItem("ProductID", entity.ID);
            // The base delete runs last, so the product is removed only after its barcodes and
            // SKUs.
            base.BuildDeleteCommand(entity);
        }

        #endregion

        #region Sub-Entidades

        //  Variante  //
        public virtual ralmelio.entities.Variante GetVariante(Guid id)
        {

            // The variant methods forward to _variante with their arguments unchanged and return
            // its results as they are.
            var result = _variante.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.Variante> GetAllVariante(ralmelio.entities.Variante filtro)
        {

            var result = _variante.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.Variante> GetAllVariante(ralmelio.entities.Variante filtro, string sortExpression, int skip, int take)
        {

            var result = _variante.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual int CountVariante(ralmelio.entities.Variante filtro)
        {

            var result = _variante.Count(filtro);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllVariante(ralmelio.entities.Variante filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _variante.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        /// <summary>
        /// Returns the object that _variante.Save gives back, which replaces the argument, so
        /// callers should use the returned instance.
        /// </summary>
        public ralmelio.entities.Variante SaveVariante(ralmelio.entities.Variante item)
        {
            item = _variante.Save(item);

            return item;
        }

        public void DeleteVariante(Guid id)
        {
            _variante.Delete(id);
        }

        public virtual ralmelio.entities.PrecoProduto GetPrecoProduto(Guid id)
        {
            // The price methods forward to _precoProduto in the same way as the variant methods.
            var result = _precoProduto.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.PrecoProduto> GetAllPrecoProduto(ralmelio.entities.PrecoProduto filtro)
        {
            var result = _precoProduto.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.PrecoProduto> GetAllPrecoProduto(ralmelio.entities.PrecoProduto filtro, string sortExpression, int skip, int take)
        {
            var result = _precoProduto.GetAll(filtro, sortExpression, skip, take);
            return result;
        }

        public virtual int CountPrecoProduto(ralmelio.entities.PrecoProduto filtro)
        {
            var result = _precoProduto.Count(filtro);

            return result;
        }

        public ralmelio.entities.PrecoProduto SavePrecoProduto(ralmelio.entities.PrecoProduto item)
        {
            item = _precoProduto.Save(item);

            return item;
        }

        public void DeletePrecoProduto(Guid id)
        {
            _precoProduto.Delete(id);
        }


        //  ColecaoProduto  //
        public virtual ralmelio.entities.Colecao GetColecao(Guid id)
        {
            // Reads the collection link record and returns only its Colecao. A link that is not
            // found gives null through ?..
            var result = _colecaoProduto.Get(id)?.Colecao;

            return result;
        }

        public virtual List<ralmelio.entities.Colecao> GetAllColecao(ralmelio.entities.ColecaoProduto filtro)
        {
            // Projects each link record to its Colecao. The result is null only when GetAll
            // returns null; otherwise its length equals the number of links.
            var result = _colecaoProduto.GetAll(filtro)?.Select(a => a.Colecao).ToList();

            return result;

        }

        public virtual List<ralmelio.entities.Colecao> GetAllColecao(ralmelio.entities.ColecaoProduto filtro, string sortExpression, int skip, int take)
        {

            var result = _colecaoProduto.GetAll(filtro, sortExpression, skip, take)?.Select(a => a.Colecao).ToList();

            return result;

        }

        public virtual int CountColecao(ralmelio.entities.ColecaoProduto filtro)
        {

            // Counts link records, which matches the length of the list GetAllColecao returns for
            // the same filter.
            var result = _colecaoProduto.Count(filtro);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllColecao(ralmelio.entities.ColecaoProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _colecaoProduto.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }
        //  GrupoProduto  //
        public virtual ralmelio.entities.Grupo GetGrupo(Guid id)
        {
            // Returns the Grupo of the group link record, or null when the record is not found.
            var result = _grupoProduto.Get(id)?.Grupo;

            return result;
        }

        public virtual List<ralmelio.entities.Grupo> GetAllGrupo(ralmelio.entities.GrupoProduto filtro)
        {
            var result = _grupoProduto.GetAll(filtro)?.Select(a => a.Grupo).ToList();

            return result;

        }

        public virtual List<ralmelio.entities.Grupo> GetAllGrupo(ralmelio.entities.GrupoProduto filtro, string sortExpression, int skip, int take)
        {

            var result = _grupoProduto.GetAll(filtro, sortExpression, skip, take)?.Select(a => a.Grupo).ToList();

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllGroup(ralmelio.entities.GrupoProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            // Grouping is done by _grupoProduto; the expressions, group-by terms and order are
            // passed through unchanged.
            var result = _grupoProduto.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public virtual int CountGrupo(ralmelio.entities.GrupoProduto filtro)
        {

            var result = _grupoProduto.Count(filtro);

            return result;

        }

        //  Fabricacao  //
        public virtual ralmelio.entities.Fabricacao GetFabricacao(Guid id)
        {

            // The manufacturing methods return Fabricacao records directly, with no projection.
            var result = _fabricacao.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.Fabricacao> GetAllFabricacao(ralmelio.entities.Fabricacao filtro)
        {

            var result = _fabricacao.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.Fabricacao> GetAllFabricacao(ralmelio.entities.Fabricacao filtro, string sortExpression, int skip, int take)
        {

            var result = _fabricacao.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllFabricacao(ralmelio.entities.Fabricacao filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _fabricacao.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public virtual int CountFabricacao(ralmelio.entities.Fabricacao filtro)
        {

            var result = _fabricacao.Count(filtro);

            return result;

        }

        //  MidiaProduto  //
        public virtual ralmelio.entities.MidiaProduto GetMidiaProduto(Guid id)
        {

            // The media methods forward to _midiaProduto and return MidiaProduto records without
            // projecting them.
            var result = _midiaProduto.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.MidiaProduto> GetAllMidiaProduto(ralmelio.entities.MidiaProduto filtro)
        {

            var result = _midiaProduto.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.MidiaProduto> GetAllMidiaProduto(ralmelio.entities.MidiaProduto filtro, string sortExpression, int skip, int take)
        {

            var result = _midiaProduto.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllMidiaProduto(ralmelio.entities.MidiaProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _midiaProduto.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public virtual int CountMidiaProduto(ralmelio.entities.MidiaProduto filtro)
        {

            var result = _midiaProduto.Count(filtro);

            return result;

        }

        //  LookProduto  //
        public virtual ralmelio.entities.Look GetLook(Guid id)
        {
            // Like the collection and group methods, this returns the Look of the link record, or
            // null when the record is not found.
            var result = _lookProduto.Get(id)?.Look;

            return result;
        }

        public virtual List<ralmelio.entities.Look> GetAllLook(ralmelio.entities.LookProduto filtro)
        {
            var result = _lookProduto.GetAll(filtro)?.Select(a => a.Look).ToList();

            return result;

        }

        public virtual List<ralmelio.entities.Look> GetAllLook(ralmelio.entities.LookProduto filtro, string sortExpression, int skip, int take)
        {

            var result = _lookProduto.GetAll(filtro, sortExpression, skip, take)?.Select(a => a.Look).ToList();

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllLook(ralmelio.entities.LookProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _lookProduto.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public virtual int CountLook(ralmelio.entities.LookProduto filtro)
        {

            var result = _lookProduto.Count(filtro);

            return result;

        }

        //  CombinacaoProduto  //
        public virtual ralmelio.entities.CombinacaoProduto GetCombinacao(Guid id)
        {

            // Returns the association record itself, not the associated product, unlike the
            // collection and look methods.
            var result = _combinacaoProduto.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.CombinacaoProduto> GetAllCombinacao(ralmelio.entities.CombinacaoProduto filtro)
        {

            var result = _combinacaoProduto.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.CombinacaoProduto> GetAllCombinacao(ralmelio.entities.CombinacaoProduto filtro, string sortExpression, int skip, int take)
        {

            var result = _combinacaoProduto.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllCombinacao(ralmelio.entities.CombinacaoProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _combinacaoProduto.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public virtual int CountCombinacao(ralmelio.entities.CombinacaoProduto filtro)
        {

            var result = _combinacaoProduto.Count(filtro);

            return result;

        }

        //  SimilaridadeProduto  //
        public virtual ralmelio.entities.SimilaridadeProduto GetSimilaridade(Guid id)
        {

            // Returns similarity records as _similaridadeProduto produces them.
            var result = _similaridadeProduto.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.SimilaridadeProduto> GetAllSimilaridade(ralmelio.entities.SimilaridadeProduto filtro)
        {

            var result = _similaridadeProduto.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.SimilaridadeProduto> GetAllSimilaridade(ralmelio.entities.SimilaridadeProduto filtro, string sortExpression, int skip, int take)
        {

            var result = _similaridadeProduto.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllSimilaridade(ralmelio.entities.SimilaridadeProduto filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _similaridadeProduto.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public virtual int CountSimilaridade(ralmelio.entities.SimilaridadeProduto filtro)
        {

            var result = _similaridadeProduto.Count(filtro);

            return result;

        }

        //  sku  //
        public virtual ralmelio.entities.SKU GetSKU(Guid id)
        {

            // SKU reads forward to _sku. GetAllSKU is also what BuildSaveCommand uses to reload a
            // product's stored SKUs.
            var result = _sku.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.SKU> GetAllSKU(ralmelio.entities.SKU filtro)
        {

            var result = _sku.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.SKU> GetAllSKU(ralmelio.entities.SKU filtro, string sortExpression, int skip, int take)
        {

            var result = _sku.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual int CountSKU(ralmelio.entities.SKU filtro)
        {

            var result = _sku.Count(filtro);

            return result;

        }

        public virtual List<Dictionary<string, object>> GroupAllSKU(ralmelio.entities.SKU filtro, string[] expressoes, string[] agrupamentos, string[] ordem)
        {
            var result = _sku.GroupAll(filtro, expressoes, agrupamentos, ordem);

            return result;
        }

        public ralmelio.entities.SKU SaveSKU(ralmelio.entities.SKU item)
        {
            item = _sku.Save(item);

            return item;
        }

        public void DeleteSKU(Guid id)
        {
            _sku.Delete(id);
        }

        public void DeleteAllSKU(Guid produtoID)
        {
            // Passes the product ID to _sku.DeleteAll, which acts on all SKUs for that product at
            // once.
            _sku.DeleteAll(produtoID);
        }

        //  CodigoBarra  //
        public virtual ralmelio.entities.CodigoBarra GetCodigoBarra(Guid id)
        {

            // Barcode reads forward to _codigoBarra, the same helper BuildDeleteCommand uses to
            // list barcodes.
            var result = _codigoBarra.Get(id);

            return result;
        }

        public virtual List<ralmelio.entities.CodigoBarra> GetAllCodigoBarra(ralmelio.entities.CodigoBarra filtro)
        {

            var result = _codigoBarra.GetAll(filtro);

            return result;

        }

        public virtual List<ralmelio.entities.CodigoBarra> GetAllCodigoBarra(ralmelio.entities.CodigoBarra filtro, string sortExpression, int skip, int take)
        {

            var result = _codigoBarra.GetAll(filtro, sortExpression, skip, take);

            return result;

        }

        public virtual int CountCodigoBarra(ralmelio.entities.CodigoBarra filtro)
        {

            var result = _codigoBarra.Count(filtro);

            return result;

        }

        public ralmelio.entities.CodigoBarra SaveCodigoBarra(ralmelio.entities.CodigoBarra item)
        {
            // Returns the barcode that _codigoBarra.Save gives back, which replaces the argument.
            item = _codigoBarra.Save(item);

            return item;
        }


        public void DeleteCodigoBarra(Guid id)
        {
            _codigoBarra.Delete(id);
        }
        #endregion

    }
}

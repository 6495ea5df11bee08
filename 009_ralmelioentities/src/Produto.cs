using System;
using System.Collections.Generic;

namespace ralmelio.entities
{
    public partial class Produto : Base
    {
        public DateTime? CadastradoEm { get; set; }
        public CanalVenda CanalVenda { get; set; }
        public List<CodigoBarra> CodigosBarra { get; set; }
        public Colecao Colecao { get; set; }
        /// <summary>
        /// Colecao, Fabricacao and Grupo each have both a single reference and a list, and nothing
        /// here keeps them in sync.
        /// </summary>
        public List<Colecao> Colecoes { get; set; }
        public List<CombinacaoProduto> Combinados { get; set; }
        public Composicao Composicao { get; set; }
        public string Cor { get; set; }
        /// <summary>
        /// Credentials is a non-nullable Guid.
        /// </summary>
        public Guid Credentials { get; set; }
        /// <summary>
        /// Custo1 to Custo4 are nullable decimals.
        /// </summary>
        public decimal? Custo1 { get; set; }
        public decimal? Custo2 { get; set; }
        public decimal? Custo3 { get; set; }
        public decimal? Custo4 { get; set; }
        public ProdutoDimensao Dimensao { get; set; }
        public double? EstoqueCritico { get; set; }
        public double? EstoqueIdeal { get; set; }
        public Fabricacao Fabricacao { get; set; }
        public List<Fabricacao> Fabricacoes { get; set; }
        public ProdutoFator Fator { get; set; }
        public ProdutoFisco Fisco { get; set; }
        public ProdutoGenero? Genero { get; set; }
        public Grade Grade { get; set; }
        public Grupo Grupo { get; set; }
        public List<Grupo> Grupos { get; set; }
        public bool? IndicaCadastroSimplificado { get; set; }
        public bool? IndicaIntegracao { get; set; }
        public Linha Linha { get; set; }
        public List<Look> Looks { get; set; }
        public string MapaPrecoPosicao { get; set; }
        public Marca Marca { get; set; }
        public List<MidiaProduto> Midias { get; set; }
        public ProdutoNota Notas { get; set; }
        public ProdutoPack Pack { get; set; }
        public ProdutoPeso Peso { get; set; }
        /// <summary>
        /// PossuiSKU is a plain bool, independent of whether SKUs is empty.
        /// </summary>
        public bool PossuiSKU { get; set; }
        public List<PrecoProduto> Precos { get; set; }
        public List<SKU> SKUs { get; set; }
        /// <summary>
        /// Saldo and SaldoOrigem are nullable doubles.
        /// </summary>
        public double? Saldo { get; set; }
        public double? SaldoOrigem { get; set; }
        public List<SimilaridadeProduto> Similares { get; set; }
        public ProdutoStatus? Status { get; set; }
        /// <summary>
        /// Subgrupo uses the Grupo type, like Grupo itself.
        /// </summary>
        public Grupo Subgrupo { get; set; }
        public string Tamanho { get; set; }
        public Temporada? Temporada { get; set; }
        public TipoProduto Tipo { get; set; }
        public Unidade Unidade { get; set; }
        /// <summary>
        /// VariacaoCusto and VariacaoPreco share a type, but only VariacaoPreco is marked nullable.
        /// </summary>
        public ProdutoVariacaoPreco VariacaoCusto { get; set; }
        public ProdutoVariacaoPreco? VariacaoPreco { get; set; }
        public List<Variante> Variantes { get; set; }
    }
}

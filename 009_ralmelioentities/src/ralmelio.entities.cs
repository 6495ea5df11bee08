using System;

namespace ralmelio.entities
{
    public enum Avaliacao
    {
        Ruim = -1,
        Neutra = 0,
        Boa = 1,
        Nulo = 2
    }

    public enum BancoTipo
    {
        Banco = 0,
        Factory = 1,
        Trade = 2,
        Proprio = 3
    }

    public enum BandeiraCartaoTipoOperacao
    {
        Débito = 0,
        Crédito = 1,
        Débito_e_crédito = 2,
        CreditoDebito = 2
    }

    public enum CategoriaFinanceiraTipo
    {
        Receita = 0,
        Despesa_fixa = 1,
        Despesa_variável = 2,
        Imposto = 3,
        Receber = 0,
        Pagar = 1,
        Despesa = 1,
        RecebePaga = 4,
        None = 5
    }

    public enum ChangeKind
    {
        Unknown = 0,
        Inserted = 1,
        Updated = 2,
        Deleted = 3,
        Insert = 1,
        INSERT = 1,
        Insertion = 1,
        Inclusion = 1,
        Add = 1,
        Added = 1,
        New = 1,
        Create = 1,
        AppendingItem = 1,
        Update = 2,
        Modify = 2,
        Modified = 2,
        Alter = 2,
        Delete = 3,
        Remove = 3,
        Removed = 3,
        Excluir = 3,
        RemovingItem = 3
    }

    public enum ClasseStatusMestre
    {
        Não_iniciado = 0,
        Iniciado = 1,
        Concluído = 2,
        Cancelado = 3,
        Aguardando = 4,
        Reprovado = 5,
        Suspenso = 6,
        Normal = 7,
        Conversar = 8
    }

    public enum CodigoBarraTipo
    {
        EAN13 = 0,
        Produto_Variante_Posicao = 1,
        EAN = 0
    }

    public enum ConsultaDinamicaOperadorComparativo
    {
        Igual_a = 0,
        Diferente_de = 1,
        Maior_que = 2,
        Maior_ou_igual_a = 3,
        Menor_que = 4,
        Menor_ou_igual_a = 5,
        Entre = 6,
        Contém = 7,
        IgualA = 0,
        Igual = 0,
        Diferente = 1,
        MaiorQue = 2,
        MaiorIgualA = 3,
        MenorQue = 4,
        MenorIgualA = 5,
        Contem = 7
    }

    public enum ConsultaDinamicaTipoExpressao
    {
        Agrupamento = 0,
        Funcao = 1,
        Agregada = 1,
        Condicao = 2
    }

    public enum ContaContabilGrupo
    {
        Ativo = 1,
        Passivo = 2,
        Receita = 3,
        Despesa = 4,
        ContaComum = 5
    }

    public enum ContaContabilTipo
    {
        Conta_Analítica = 0,
        Conta_Corrente = 1,
        Conta_Sintética = 2,
        Analítica = 0,
        Sintética = 2,
        Sintetica = 2,
        ContaCorrenteContabil = 1,
        Conta = 0,
        Credito = 3
    }

    public enum ContatoEstadoCivil
    {
        Solteiro = 0,
        Casado = 1,
        União_estável = 2,
        Divorciado = 3,
        Viúvo = 4,
        Outro = 5
    }

    public enum ContatoFuncao
    {
        Tomador_de_decisão = 0,
        Funcionário = 1,
        Influenciador = 2
    }

    public enum ContatoGenero
    {
        Masculino = 0,
        Feminino = 1
    }

    public enum Cor
    {
        Branco = 0,
        Vermelho = 1,
        Laranja = 2,
        Amarelo = 3,
        Verde = 4,
        Azul_petróleo = 5,
        Azul = 6,
        Azul_escuro = 7,
        Roxo = 8,
        Rosa = 9,
        Marrom = 10,
        Cinza = 11,
        Amarela = 3
    }

    public enum EmpresaCRT
    {
        Simples_Nacional = 1,
        Simples_Nacional_com_excesso_de_sublimite_da_receita_bruta = 2,
        Regime_Normal = 3
    }

    public enum EmpresaNumeroEmpregados
    {
        De_1_à_10 = 0,
        De_10_à_50 = 1,
        De_50_à_100 = 2,
        De_100_à_300 = 3,
        De_300_à_500 = 4,
        De_500_à_1000 = 5,
        Acima_de_1000 = 6
    }

    public enum EmpresaReceitaAnual
    {
        De_0_à_120_mil = 0,
        De_120_à_240_mil = 1,
        De_240_à_480_mil = 2,
        De_480_mil_à_1_mi = 3,
        De_1_à_10_mi = 4,
        Acima_de_10_mi = 5
    }

    public enum EmpresaTipoPropriedade
    {
        Pública = 0,
        Privada = 1,
        Capital_Misto = 2
    }

    public enum EnderecoTipo
    {
        Cobrança = 0,
        Entrega = 1,
        Principal = 2,
        Outros = 3,
        Cobranca = 0,
        CobrancaFaturamento = 0,
        Entrega_Cliente = 1,
        Unknow = 3,
        Comercial = 4,
        Escritorio = 5,
        Fiscal = 6,
        Empresa = 7,
        Endereco = 8,
        Simples = 9,
        Contatos = 10
    }

    public enum EntradaTipo
    {
        Fornecedor = 0,
        Transferência = 1
    }

    public enum EventoServicoAssincronoStatus
    {
        Normal = 0,
        Em_execução = 1,
        Aguardando_próxima_execucao = 2,
        Crítico = 3
    }

    public enum EventoServicoIntegracaoStatus
    {
        Normal = 0,
        Em_execução = 1,
        Aguardando_próxima_execucao = 2,
        Crítico = 3,
        Iniciado = 1,
        Concluido = 0,
        ConcluidoComErroCritico = 3,
        ConcluidoPendencias = 4,
        Cancelado = 5,
        Falha = 6
    }

    public enum IndicadorDRE
    {
        Receita_Bruta = 0,
        Dedução = 1,
        Receita_Líquida = 2,
        Custo_Variável = 3,
        Custo_Fixo = 4,
        Lucro_Bruto = 5,
        Despesas = 6,
        Resultado_Operacional_Bruto = 7,
        Imposto_de_Renda = 8,
        Resultado_Operacional_Líquido = 9
    }

    public enum IndicadorOperacao
    {
        Compra = 0,
        Devolução = 1,
        Retorno_de_mercadorias_enviadas = 2,
        Guia_para_faturamento_futuro = 3,
        Guia_de_devolução_para_faturas_negativas = 4,
        Outra = 5,
        Envio_de_mercadorias_a_retornar = 6,
        Transferência = 7,
        Venda = 8,
        TRANSFERENCIA = 7,
        Entrada = 9,
        ENTRADA = 10
    }

    public enum IndicadorTipoMovimentacao
    {
        Entrada = 0,
        Saída = 1
    }

    public enum IndicadorTipoPedidoAtacado
    {
        Pronta_Entrega = 0,
        Make_to_Order = 1,
        Normal = 2,
        Ambos = 3
    }

    public enum ImpostoIncidencia
    {
        Agregar_ao_valor_total_da_NF = 1,
        Descontar_do_valor_total_da_NF = 2,
        Destacar_valor_do_imposto = 3,
        Desembutir_e_agregar_valor_do_imposto = 4,
        Embutir_e_destacar_valor_do_imposto = 5,
        Agregar_somente_no_total_da_NF = 6
    }

    public enum LiquidacaoCartaoTipo
    {
        Liquidação_Nominal = 0,
        Abatimento_de_Taxa = 1,
        Estorno = 2,
        Recebimento = 0,
        Abatimento = 1
    }

    public enum LiquidacaoChequeTipo
    {
        Liquidação_Nominal = 0,
        Devolução = 1,
        Liquidacao = 0,
        Devolucao = 1,
        Acerto = 2
    }

    public enum LiquidacaoTituloTipo
    {
        Liquidação_Nominal = 0,
        Abatimento = 1,
        Cancelamento = 2,
        Multa = 3,
        Juros = 4,
        Custas = 5,
        Despesas = 6,
        Estorno = 7,
        Liquidacao = 0,
        Pagamento = 0,
        Desconto = 8,
        DescontoCondicional = 9,
        DescontoIncondicional = 10,
        AbatimentoAte = 11,
        AbatimentoComMulta = 12,
        AbatimentoPorDevolucao = 13,
        ProtestoSemEncargos = 14,
        Atualizacao = 15,
        AcrescimoPorMultaAtraso = 16,
        AcrescimoPorJurosAtraso = 17
    }

    public enum Mercado
    {
        Varejo = 0,
        Atacado = 1,
        Atacado_e_Varejo = 2,
        AmbosOsMercados = 2,
        Interno = 3,
        MercadoInterno = 4,
        Consumidor = 5,
        DoisOuCincoCentavos = 6
    }

    public enum MidiaProdutoTipo
    {
        Foto = 0,
        Video = 1,
        HtmlEmbutido = 2,
        UrlExterna = 3,
        Imagem = 0
    }

    public enum MigrateTipoAmbiente
    {
        Homologação = 2,
        Produção = 1,
        Homologacao = 2
    }

    public enum MigratecRegTribISSQN
    {
        Não_disponível = 0,
        Microempresa_Municipal = 1,
        Estimativa = 2,
        Sociedade_de_Profissionais = 3,
        Cooperativa = 4,
        Microempresário_Individual = 5
    }

    public enum NotaFiscalOrigem
    {
        Venda = 1,
        Troca = 2,
        Saída = 3,
        Consumível = 4,
        Entrada = 5,
        Reserva = 6,
        Cancelamento_de_venda = 7,
        Trocas_do_dia = 8,
        Retorno_de_reserva = 9,
        Venda_ao_consumidor = 10,
        Entrada_para_conserto = 11,
        Remessa_do_conserto = 12,
        Devolução_do_conserto = 13,
        Apuração_do_IPI = 14,
        Complementar = 15,
        NFe = 16,
        Importada = 17
    }

    public enum NotaFiscalSefazFinalidade
    {
        Nota_Fiscal = 1,
        Nota_Fiscal_Complementar = 2,
        Ajuste = 3,
        Devolução = 4,
        Normal = 1,
        NFe = 1
    }

    public enum NotaFiscalSefazStatus
    {
        Não_enviada = 1,
        Aguardando_envio = 2,
        Enviada = 3,
        Rejeitada = 4,
        Autorizada = 5,
        Aguardando_envio_de_inutilização = 52,
        Documento_inutilizado = 59,
        Aguardando_envio_de_cancelamento = 42,
        Nota_cancelada = 49,
        Uso_denegado = 70,
        NaoEnviado = 1,
        Emitida = 5,
        Cancelada = 49,
        AguardandoCancelamento = 42,
        AguardandoInutilizacao = 52,
        Inutilizada = 59,
        Validada = 71,
        EmContingencia = 72,
        SemNfce = 73
    }

    public enum NotaFiscalSefazTipoEmissao
    {
        Normal = 1,
        Contingência_FS_IA = 2,
        Contingência_SCAN = 3,
        Contingência_DPEC = 4,
        Contingência_FS_DA = 5,
        Contingência_SVC_AN = 6,
        Contingência_SVC_RS = 7,
        NFe = 1
    }

    public enum PedidoAtacadoStatus
    {
        Pré_pedido = 0,
        Fechado = 1,
        Enviado = 2,
        Em_estudo = 3,
        Aprovado = 4,
        Reprovado = 5,
        Faturado_parcial = 6,
        Faturado = 7,
        Aberto = 8
    }

    public enum PedidoCompraStatus
    {
        Pré_pedido = 0,
        Fechado = 1,
        Enviado = 2,
        Em_estudo = 3,
        Aprovado = 4,
        Reprovado = 5,
        Recebido_parcial = 6,
        Recebido = 7,
        Cancelado = 8,
        Pendente = 9
    }

    public enum PedidoVarejoStatus
    {
        Aberto = 0,
        Concluído = 1,
        Cancelado = 2,
        Faturado = 3,
        Suspenso = 4,
        Editando = 5
    }

    public enum PedidoVarejoTipo
    {
        Pré_Venda = 0,
        Loja = 1,
        Consignação = 2,
        Pocket = 3,
        Loja_virtual = 4,
        Lista = 5,
        Presente = 6,
        Bruto = 7
    }

    public enum Prioridade
    {
        Alta = 0,
        Normal = 1,
        Baixa = 2
    }

    public enum ProdutoGenero
    {
        Masculido = 0,
        Feminino = 1,
        Unissex = 2,
    }

    public enum ProdutoStatus
    {
        Em_desenvolvimento = 0,
        Em_aprovação = 1,
        Aprovado = 2,
        Reprovado = 3,
        Desenvolvimento = 0,
        Pendente = 4
    }

    public enum ProdutoVariacaoPreco
    {
        Produto,
        Produto_e_Variante,
        Produto_e_posição_de_grade,
        Produto_e_variante_e_posição_de_grade,
        Unico = 0,
        ProdutoVariante = 1,
        PorVariante = 1,
        PorTamanho = 2,
        MapaPosicao = 2,
        ProdutoVarianteEPosicao = 3,
        PorVarianteTamanho = 3,
        VariacaoPreco = 4
    }

    public enum Regime
    {
        Competencia = 0,
        Caixa = 1
    }

    public enum RomaneioTipoOrigem
    {
        Fornecedor = 0,
        Transferencia = 1,
        Venda = 2
    }

    public enum ServicoAssincronoFrequencia
    {
        Intervalo = 0,
        Horas_do_dia = 1,
        Diario = 1
    }

    public enum ServicoIntegracaoDirecao
    {
        ERP3_para_Core = 0,
        Core_para_ERP3 = 1,
        Core_para_POS = 2,
        POS_para_Core = 3,
        ArquivoParaLoja = 4,
        Loja = 5,
        LojaMatriz = 6
    }

    public enum ServicoIntegracaoFrequencia
    {
        Intervalo = 0,
        Horas_do_dia = 1,
        Diaria = 1
    }

    public enum ServicoIntegracaoTipoOrigemDestino
    {
        Loja = 0,
        Terceiro = 1,
        Core = 2,
        Franquia = 3,
        Manager = 4,
        Temporario = 5,
        CentralDeCompra = 6,
        CoreAdmin = 7,
        NotaEntrada = 8
    }

    public enum StatusItemChange
    {
        ItemChange,
        Synchronized
    }

    public enum StatusProcess
    {
        Ok = 0,
        Erro = 1,
        ErroCrítico = 2,
        Ocupado = 3,
        Success = 0,
        Sincronizado = 0,
        Error = 1,
        Failure = 1,
        Failed = 1,
        Falha = 1,
        Exception = 1,
        InternalError = 1,
        SystemError = 1,
        API = 1,
        ErrorIntegration = 1,
        ErroIntegration = 1,
        ErrorProcess = 1,
        ProcessError = 1,
        ERRO_DESCONHECIDO = 1,
        ErroServidor = 1,
        ErroInternalServer = 1,
        ErroTecnico = 1,
        ExceptionNotImplement = 1,
        ExceptionInternalError = 1,
        ProcessedError = 1,
        SincronizadoComErro = 1,
        ProcessadoComFalha = 1,
        Critico = 2,
        Critical = 2,
        FatalError = 2,
        SaveFatal = 2,
        Warning = 4,
        Alert = 4,
        ErroTemporario = 4,
        SaveError = 4,
        IncorrectExec = 4,
        BusinessError = 5,
        Business = 5,
        BusinessException = 5,
        ErrorBusiness = 5,
        ERRO_DE_NEGOCIO = 5,
        ErroDeNegocio = 5,
        ProcessedBusinessError = 5,
        ContraintValidacao = 5,
        ErrorValidacao = 5,
        MessageToUser = 5,
        Send = 5,
        BadRequest = 5,
        Restrict = 5,
        Negado = 5,
        Negativo = 5,
        Recusado = 5,
        Rejected = 5,
        Pending = 6,
        NotProcess = 0,
        Info = 7
    }

    [Serializable]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.portalfiscal.inf.br/nfe")]
    public enum TAmb
    {
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2
    }

    public enum EntradaStatus
    {
        Aberta = 0,
        EmAberto = 0,
        Cancelado = 1
    }

    public enum RomaneioStatus
    {
        Aberto = 0,
        Aberta = 0,
        PreNew = 0,
        Encerrada = 1,
        Finish = 1
    }

    public enum SaidaStatus
    {
        Aberta = 0,
        Aberto = 0
    }

    public enum StatusImpressaoEtiqueta
    {
        Novo = 0,
        Pendente = 0
    }

    public enum StatusPedidoAbastecimento
    {
        Aberto = 0,
        Cancelado = 1
    }

    public enum Temporada
    {
        Sempre = 0,
        Todas = 0,
        AnoTodo = 0
    }

    public enum TipoDescontoProgressivo
    {
        Nenhum = 0
    }

    public enum TipoEmissaoSefaz
    {
        Normal = 0
    }

    public enum TipoFrete
    {
        Indefinido = 0,
        Nenhum = 1,
        SemFrete = 1,
        CIFFOB = 2
    }

    public enum TipoPagamento
    {
        Nenhum = 0,
        Dinheiro = 1,
        Money = 1,
        BoletoBancario = 2,
        Boleto = 2,
        DepositoEmConta = 3,
        Duplicata = 4,
        ReciboDePagamento = 5,
        CartaoDeCredito = 6,
        CartaoDeDebito = 7,
        CartaoPrivate = 8,
        CartaoLoja = 9,
        ChequeaVista = 10,
        ChequeaPrazoClientedaLoja = 11,
        Credito = 12,
        Outros = 13,
        Todos = 14
    }

    public enum TransitoStatus
    {
        Novo = 0,
        Acao = 1
    }

    public enum UsuarioPerfil
    {
        Publico = 0,
        Operador = 1
    }

    public enum FiltrosQtdes
    {
        Todos = 0,
        CriticoAbaixo = 1,
        CriticoMeio = 2
    }

    public enum VendaVarejoStatus
    {
        Digitada = 0,
        Ativo = 0,
        Attended = 0,
        Confirmada = 1,
        Concluida = 1,
        Facturado = 2,
        Cancelado = 3
    }

    public interface IAvaliacaoConsumidorVisitable
    {
        void Accept(IAvaliacaoConsumidorVisitor visitor);
    }

    public interface IAvaliacaoConsumidorVisitor
    {
        void visit(AvaliacaoVendedor avaliacao);
        void visit(AvaliacaoFilial avaliacao);
        void visit(AvaliacaoCampanhaCRM avaliacao);
        void visit(AvaliacaoProduto avaliacao);
    }
}

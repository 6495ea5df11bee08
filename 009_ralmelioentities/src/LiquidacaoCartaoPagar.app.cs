namespace ralmelio.entities
{
    // Filtro dos relatórios de liquidações do back office (ReportFinanceiro), como nas liquidações de títulos.
    public partial class LiquidacaoCartaoPagar
    {
        public bool? IndicaAbatimento { get; set; }
    }
}

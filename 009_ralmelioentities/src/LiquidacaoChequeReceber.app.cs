namespace ralmelio.entities
{
    // Filtro dos relatórios de liquidações do back office (ReportFinanceiro), como nas liquidações de títulos.
    public partial class LiquidacaoChequeReceber
    {
        public bool? IndicaAbatimento { get; set; }
    }
}

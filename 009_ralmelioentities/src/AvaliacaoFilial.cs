namespace ralmelio.entities
{
    public partial class AvaliacaoFilial : AvaliacaoConsumidor
    {
        public Filial Filial { get; set; }

        /// <summary>
        /// Double dispatch: visitor.visit resolves to the AvaliacaoFilial overload.
        /// </summary>
        public override void Accept(IAvaliacaoConsumidorVisitor visitor) => visitor.visit(this);
    }
}

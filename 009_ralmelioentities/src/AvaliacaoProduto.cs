namespace ralmelio.entities
{
    public partial class AvaliacaoProduto : AvaliacaoConsumidor
    {
        public Produto Produto { get; set; }

        /// <summary>
        /// Double dispatch: visitor.visit resolves to the AvaliacaoProduto overload.
        /// </summary>
        public override void Accept(IAvaliacaoConsumidorVisitor visitor) => visitor.visit(this);
    }
}

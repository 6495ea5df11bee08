namespace ralmelio.entities
{
    public partial class AvaliacaoVendedor : AvaliacaoConsumidor
    {
        /// <summary>
        /// Vendedor starts as an empty instance, so it is never null unless a caller sets it to
        /// null.
        /// </summary>
        public Vendedor Vendedor { get; set; } = new Vendedor();

        public override void Accept(IAvaliacaoConsumidorVisitor visitor) => visitor.visit(this);
    }
}

namespace ralmelio.entities
{
    public partial class AvaliacaoCampanhaCRM : AvaliacaoConsumidor
    {
        public CampanhaCRM CampanhaCRM { get; set; }

        /// <summary>
        /// The visit overload taking AvaliacaoCampanhaCRM is chosen at compile time from this typed
        /// this.
        /// </summary>
        public override void Accept(IAvaliacaoConsumidorVisitor visitor) => visitor.visit(this);
    }
}

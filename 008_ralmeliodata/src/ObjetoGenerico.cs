using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Relies entirely on the base class behaviour, configured with Classe.Default.ObjetoGenerico.
    /// </summary>
    public class ObjetoGenerico : BaseObject<ralmelio.entities.ObjetoGenerico>
    {
        public ObjetoGenerico(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base(commandBuilder, syncTaskProvider, Classe.Default.ObjetoGenerico) { }
        public ObjetoGenerico() : base(Classe.Default.ObjetoGenerico) { }
    }
}

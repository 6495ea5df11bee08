/*
 * Binds the base sync converter to ComposticaoImposto as both input and output type.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ComposicaoImpostoDataConverte:SyncDataConverter<ComposticaoImposto, ComposticaoImposto>
    {
		public ComposicaoImpostoDataConverte() : base()
		{

		}
    }
}

/*
 * Binds the base sync converter to ClassificacaoTributariaIBSCBS as both input and output type,
 * with no added logic.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class ClassificacaoTributariaIBSCBSDataConverte:SyncDataConverter<ClassificacaoTributariaIBSCBS, ClassificacaoTributariaIBSCBS>
    {
		public ClassificacaoTributariaIBSCBSDataConverte():base()
		{

		}
    }
}

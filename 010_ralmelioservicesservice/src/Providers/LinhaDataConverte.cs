/*
 * Declares the Linha converter, using Linha as both type arguments.
 */
using ralmelio.services.service.Infra;
using ralmelio.entities;

namespace ralmelio.services.service.Providers
{
    public class LinhaDataConverte : SyncDataConverter<Linha, Linha>
    {
    }
}

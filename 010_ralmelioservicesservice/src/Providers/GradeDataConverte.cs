/*
 * Declares the Grade-to-Grade converter with no members beyond SyncDataConverter.
 */
using ralmelio.entities;
using ralmelio.services.service.Infra;

namespace ralmelio.services.service.Providers
{
    public class GradeDataConverte : SyncDataConverter<Grade, Grade>
    {
    }
}

/*
 * Builds daily and overall sums of integration-event record counts by passing the caller's keys,
 * filter and date range, plus arrays of SQL terms, to data.EventoServicoIntegracao.GroupAll. The
 * arrays read as select, grouping and ordering terms.
 */
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.analytics
{
    public class EventoServicoIntegracao : Base
    {
        public List<Dictionary<string, object>> GroupAllPorDia(string chaves, entities.EventoServicoIntegracao filtro, entities.FaixaDatas periodoExecucao)
        {
            var d = new data.EventoServicoIntegracao();
            // datediff(d, 0, CriadoEm) counts whole days from the base date, and convert turns
            // that back into a datetime with no time part, so all events of one day fall in one
            // group; coalesce reports 0 rather than null.
            var s = new string[]
            {
                "[CriadoEm] = convert(datetime, datediff(d, 0, CriadoEm))",
                "[RegistrosPendentes] = coalesce(sum([RegistrosPendentes]), 0)",
                "[RegistrosProcessados] = coalesce(sum([RegistrosProcessados]), 0)",
                "[RegistrosNaoProcessados] = coalesce(sum([RegistrosNaoProcessados]), 0)"
            };
            var s1 = new string[] { "convert(datetime, datediff(d, 0, CriadoEm))" };
            var s2 = new string[] { "1" };
            var outs = d.GroupAll(chaves, filtro, periodoExecucao, s, s1, s2);
            return outs;
        }

        public Dictionary<string, object> GroupAllTotais(string chaves, entities.EventoServicoIntegracao filtro, entities.FaixaDatas periodoExecucao)
        {
            var d = new data.EventoServicoIntegracao();
            var s = new string[]
            {
                "[RegistrosPendentes] = sum([RegistrosPendentes])",
                "[RegistrosProcessados] = sum([RegistrosProcessados])",
                "[RegistrosNaoProcessados] = sum([RegistrosNaoProcessados])"
            };
            // With no coalesce here, a sum over no values stays null; FirstOrDefault takes the
            // single totals row, and a null or empty result gives null.
            var outs = d.GroupAll(chaves, filtro, periodoExecucao, s, null, null)?.FirstOrDefault();
            return outs;
        }
    }
}

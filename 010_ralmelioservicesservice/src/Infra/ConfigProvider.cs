/*
 * Holds the tokens and base addresses for a source and a destination, together with a register
 * count, an origin type code and an origin code, as plain settable properties filled from the
 * constructor.
 */
using ralmelio.entities;

namespace ralmelio.services.service.Infra
{
    //Configuração da tarefa
    public class ConfigProvider
    {
        /// <summary>
        /// The destination token is the second parameter, after the source token. Values are stored
        /// as given, with no check for null, blank or range.
        /// </summary>
        public ConfigProvider(
            string tokensource,
            string tokendestino,
            string basesource,
            string basedestino,
            int registerNumber,
            ServicoIntegracaoTipoOrigemDestino codetype,
            string origemcode)
        {
            TokenDestino = tokendestino;
            TokenSource = tokensource;
            BaseSource = basesource;
            BaseDestino = basedestino;
            RegisterNumber = registerNumber;
            TypeCode = codetype;
            OrigemCode = origemcode;
        }

        public string TokenDestino { get; set; }
        public string TokenSource { get; set; }
        public string BaseSource { get; set; }
        public string BaseDestino { get; set; }
        public int RegisterNumber { get; set; }
        public string OrigemCode { get; set; }
        public ServicoIntegracaoTipoOrigemDestino TypeCode { get; set; }
    }
}

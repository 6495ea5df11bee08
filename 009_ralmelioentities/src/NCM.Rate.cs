using Newtonsoft.Json;

namespace ralmelio.entities
{
    public partial class NCM
    {
        /// <summary>
        /// The IPI rate under the name the save writes ([TaxClassification].[Rate]); the same
        /// value the views read back as AliquotaIPI.
        /// </summary>
        [JsonIgnore]
        public double? Rate
        {
            get => AliquotaIPI;
            set => AliquotaIPI = value;
        }
    }
}

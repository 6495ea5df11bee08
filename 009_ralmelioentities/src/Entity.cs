using System;

namespace ralmelio.entities
{
    /// <summary>
    /// Root of every entity: the row identifier and the deletion mark the data layer reads.
    /// </summary>
    public partial class Entity
    {
        public Guid ID { get; set; }
        public bool Deleted { get; set; }
    }
}

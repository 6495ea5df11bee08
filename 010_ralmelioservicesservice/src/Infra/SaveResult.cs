/*
 * Collects SaveItem outcomes between a start and end time; HasErros is true when any item failed,
 * and false for an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.services.service.Infra
{
    public class SaveResult
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public SaveResult()
        {
            Items = new List<SaveItem>();
        }

        public List<SaveItem> Items { get; set; }

        public virtual bool HasErros()
        {
            return Items.Any(i => i.Status == SaveStatus.Fail);
        }
    }
}

/*
 * Outcome of one change: its kind, entity id and code, success or failure, HTTP status and raw
 * response body.
 */
using System;
using System.Net;
using ralmelio.entities;

namespace ralmelio.services.service.Infra
{
    public class SaveItem
    {
        public ChangeKind ChangeKind { get; set; }
        public SaveStatus Status { get; set; }
        public Guid EntityID { get; set; }
        public String EntityCode { get; set; }
        public string Response { get; set; }
        public HttpStatusCode Code { get; set; }
    }
}

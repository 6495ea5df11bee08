namespace ralmelio.biz.InvoiCyRecepcao {
    using System.ComponentModel;
    using System.Net;
    using System.Text;
    using System.Web.Services.Protocols;
    using System.Xml;
    using System.Xml.Serialization;

    // SOAP client of the InvoiCy reception service (arecepcao.aspx), written from its callers: Migrate.EnviarSefaz
    // sets Url, fills InvoiCy {Cabecalho, Dados/DadosItem {Documento, Parametros}, Informacoes} and calls Execute,
    // which posts it as a document/literal SOAP 1.1 request (Execute/Invoicyrecepcao, namespace "InvoiCy") and reads
    // Invoicyretorno {Mensagem/MensagemItem {Codigo, Descricao, Documentos/DocumentosItem {Documento}}} from the reply.
    // The envelope is written and read with XmlSerializer over HttpWebRequest rather than SoapHttpClientProtocol:
    // under Mono that class reads its settings through System.Web's configuration, which then takes
    // ConfigurationManager over from the application's own configuration file outside a web site.
    public partial class recepcao : Component {
        const string Namespace = "InvoiCy";
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public string Url { get; set; }

        public int Timeout { get; set; } = 100000;

        public Invoicyretorno Execute(InvoiCy Invoicyrecepcao) {
            var envelope = new StringBuilder();
            using (var writer = XmlWriter.Create(envelope, new XmlWriterSettings { OmitXmlDeclaration = true })) {
                writer.WriteStartElement("soap", "Envelope", Soap);
                writer.WriteStartElement("Body", Soap);
                writer.WriteStartElement("Execute", Namespace);
                new XmlSerializer(typeof(InvoiCy), new XmlRootAttribute("Invoicyrecepcao") { Namespace = Namespace }).Serialize(writer, Invoicyrecepcao);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            var request = (HttpWebRequest)WebRequest.Create(this.Url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"InvoiCyaction/ARECEPCAO.Execute\"";
            request.Timeout = this.Timeout;
            var body = Encoding.UTF8.GetBytes(envelope.ToString());
            using (var stream = request.GetRequestStream())
                stream.Write(body, 0, body.Length);

            XmlDocument reply = new XmlDocument();
            try {
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                    reply.Load(stream);
            }
            catch (WebException ex) when (ex.Response != null && (ex.Response.ContentType ?? "").Contains("xml")) {
                using (var stream = ex.Response.GetResponseStream())
                    reply.Load(stream);
                var fault = reply.GetElementsByTagName("faultstring", "")[0];
                throw new SoapException(fault?.InnerText ?? ex.Message, SoapException.ServerFaultCode, ex);
            }

            var retorno = reply.GetElementsByTagName("Invoicyretorno", Namespace)[0];
            if (retorno == null)
                throw new SoapException("Resposta sem Invoicyretorno.", SoapException.ServerFaultCode);
            return (Invoicyretorno)new XmlSerializer(typeof(Invoicyretorno), new XmlRootAttribute("Invoicyretorno") { Namespace = Namespace })
                .Deserialize(new XmlNodeReader(retorno));
        }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class InvoiCy {
        public InvoiCyRecepcaoCabecalho Cabecalho { get; set; }

        [XmlArrayItem("DadosItem", IsNullable = false)]
        public InvoiCyRecepcaoDadosItem[] Dados { get; set; }

        public InvoiCyRecepcaoInformacoes Informacoes { get; set; }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class InvoiCyRecepcaoCabecalho {
        public string EmpPK { get; set; }
        public string EmpCK { get; set; }
        public string EmpCO { get; set; }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class InvoiCyRecepcaoDadosItem {
        public string Documento { get; set; }
        public string Parametros { get; set; }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class InvoiCyRecepcaoInformacoes {
        public string Texto { get; set; }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class Invoicyretorno {
        [XmlArrayItem("MensagemItem", IsNullable = false)]
        public InvoicyretornoMensagemItem[] Mensagem { get; set; }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class InvoicyretornoMensagemItem {
        public int Codigo { get; set; }
        public string Descricao { get; set; }

        [XmlArrayItem("DocumentosItem", IsNullable = false)]
        public InvoicyretornoMensagemItemDocumentosItem[] Documentos { get; set; }
    }

    [XmlType(Namespace = "InvoiCy")]
    public partial class InvoicyretornoMensagemItemDocumentosItem {
        public string Documento { get; set; }
    }

    public partial class ExecuteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;

        internal ExecuteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) {
            this.results = results;
        }

        public Invoicyretorno Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Invoicyretorno)(this.results[0]));
            }
        }
    }
}

namespace ralmelio.biz.InvoiCyRecepcao {
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    // SOAP client of the InvoiCy reception service (operation Execute), with the members Migrate.EnviarSefaz uses.
    [WebServiceBinding(Name = "recepcaoSoapBinding", Namespace = "InvoiCy")]
    public partial class recepcao : SoapHttpClientProtocol {

        [SoapDocumentMethod("InvoiCyaction/ARECEPCAO.Execute", RequestNamespace = "InvoiCy", ResponseNamespace = "InvoiCy", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("Invoicyretorno")]
        public Invoicyretorno Execute(InvoiCy Invoicyrecepcao) {
            object[] results = this.Invoke("Execute", new object[] { Invoicyrecepcao });
            return ((Invoicyretorno)(results[0]));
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

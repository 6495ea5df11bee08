// Stand-in for the InvoiCy NF-e gateway (https://app.invoicy.com.br/arecepcao.aspx and its
// homologation twin), the SOAP service ralmelio.biz's InvoiCyRecepcao.recepcao calls through
// Migrate.EnviarSefaz. It answers the operation Execute on http://127.0.0.1:8090/ (any path) from
// the documents sent, and serves the schema files under /xsd/ and the authorized documents under
// /documentos/<chave>.xml|.pdf (the links the replies carry).
//   dotnet invoicy.dll [--port 8090] [--xsd <folder>]
// Documents (DadosItem/Documento) by root element:
//   Envio        emission: authorizes (situation 100) a document whose key fields are sound and
//                whose totals add up; totals that differ give rejection 564/610, a number already
//                used 204, a voided number 206.
//   EnvioEvento  cancellation (event 110111) of an authorized key: 135, unknown key 217, already
//                cancelled 573.
//   Inutilizacao voiding of a number range: 102, a number of the range already used 241, voided 256.
//   Consulta     status of a key or number: 100 authorized, 101 cancelled (with its event), 102 voided,
//                217 unknown.
// A document the gateway cannot take (not XML, unknown layout, a key field missing or malformed, such
// as an emitter CNPJ whose check digits fail) is refused at the message level: Mensagem Codigo 300
// (XML mal formado), 301 (leiaute não reconhecido) or 302 (campo inválido) with its Descricao, instead
// of 100 (processed). State (authorized, cancelled, voided numbers) lives in memory.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace InvoiCyStandIn;

static class Program
{
    const string Ns = "InvoiCy";
    static readonly XNamespace NFe = "http://www.portalfiscal.inf.br/nfe";
    static readonly object Lock = new();
    static readonly Dictionary<string, Nota> Notas = new();              // by access key
    static readonly Dictionary<string, string> Numeros = new();          // cnpj|mod|serie|numero -> key or "INUT"
    static long _protocolo = DateTime.UtcNow.Ticks % 1000000000;
    static string _xsd;

    class Nota
    {
        public string Chave, Modelo, Numero, Serie, Protocolo, Xml, Pdf, CancelamentoXml;
        public DateTime Autorizacao;
    }

    class Falha : Exception
    {
        public int Codigo;
        public Falha(int codigo, string descricao) : base(descricao) { Codigo = codigo; }
    }

    static int Main(string[] args)
    {
        var port = 8090;
        _xsd = Path.Combine(AppContext.BaseDirectory, "xsd");
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--xsd") _xsd = args[i + 1];
        }
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"invoicy stand-in on http://127.0.0.1:{port}/");
        while (true)
        {
            var context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(_ => Atender(context));
        }
    }

    static void Atender(HttpListenerContext context)
    {
        try
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            if (context.Request.HttpMethod == "GET" && path.StartsWith("/xsd/"))
            {
                var file = Path.Combine(_xsd, Path.GetFileName(path));
                if (File.Exists(file)) Responder(context, 200, "text/xml", File.ReadAllBytes(file));
                else Responder(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            }
            else if (context.Request.HttpMethod == "GET" && path.StartsWith("/documentos/"))
            {
                var name = Path.GetFileName(path);
                Nota nota;
                lock (Lock) Notas.TryGetValue(Path.GetFileNameWithoutExtension(name), out nota);
                if (nota == null) Responder(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                else if (name.EndsWith(".pdf")) Responder(context, 200, "application/pdf", Convert.FromBase64String(nota.Pdf));
                else Responder(context, 200, "text/xml", Convert.FromBase64String(nota.Xml));
            }
            else if (context.Request.HttpMethod == "POST")
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                Responder(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Execute(XDocument.Parse(body), BaseUrl(context))));
            }
            else Responder(context, 405, "text/plain", Encoding.UTF8.GetBytes("method not allowed"));
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex);
            var fault = $"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>{System.Security.SecurityElement.Escape(ex.Message)}</faultstring></soap:Fault></soap:Body></soap:Envelope>";
            try { Responder(context, 500, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(fault)); } catch { }
        }
    }

    static string BaseUrl(HttpListenerContext context) => $"http://{context.Request.Url.Authority}";

    static void Responder(HttpListenerContext context, int status, string type, byte[] content)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = content.Length;
        context.Response.OutputStream.Write(content, 0, content.Length);
        context.Response.Close();
    }

    static XElement Filho(XElement e, string name) => e?.Elements().FirstOrDefault(a => a.Name.LocalName == name);
    static string Valor(XElement e, params string[] path)
    {
        foreach (var p in path) e = Filho(e, p);
        return e?.Value.Trim();
    }

    // The SOAP request: Envelope/Body/Execute/Invoicyrecepcao {Cabecalho, Dados/DadosItem*{Documento, Parametros}, Informacoes}.
    static string Execute(XDocument envelope, string baseUrl)
    {
        var recepcao = envelope.Descendants().FirstOrDefault(a => a.Name.LocalName == "Invoicyrecepcao")
            ?? throw new InvalidOperationException("Invoicyrecepcao não informado.");
        XNamespace ns = Ns;
        var mensagem = new XElement(ns + "Mensagem");
        foreach (var item in Filho(recepcao, "Dados")?.Elements().Where(a => a.Name.LocalName == "DadosItem") ?? Enumerable.Empty<XElement>())
        {
            var parametros = Parametros(Valor(item, "Parametros"));
            int codigo;
            string descricao;
            XElement documento;
            try
            {
                documento = Processar(Valor(item, "Documento"), parametros, baseUrl);
                codigo = 100;
                descricao = "Documento processado";
            }
            catch (Falha falha)
            {
                codigo = falha.Codigo;
                descricao = falha.Message;
                documento = new XElement("Documento", new XElement("Situacao", new XElement("SitCodigo", falha.Codigo), new XElement("SitDescricao", falha.Message)));
            }
            mensagem.Add(new XElement(ns + "MensagemItem",
                new XElement(ns + "Codigo", codigo),
                new XElement(ns + "Descricao", descricao),
                new XElement(ns + "Documentos", new XElement(ns + "DocumentosItem", new XElement(ns + "Documento", documento.ToString(SaveOptions.DisableFormatting))))));
        }
        if (!mensagem.HasElements)
            mensagem.Add(new XElement(ns + "MensagemItem", new XElement(ns + "Codigo", 301), new XElement(ns + "Descricao", "Nenhum documento enviado.")));

        XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        var resposta = new XDocument(new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
            new XElement(soap + "Body", new XElement(ns + "ExecuteResponse", new XElement(ns + "Invoicyretorno", mensagem)))));
        return "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + resposta.ToString(SaveOptions.DisableFormatting);
    }

    static Dictionary<string, bool> Parametros(string xml)
    {
        var result = new Dictionary<string, bool>();
        if (string.IsNullOrWhiteSpace(xml)) return result;
        try
        {
            foreach (var e in XElement.Parse(xml).Elements()) result[e.Name.LocalName] = e.Value.Trim() == "S";
        }
        catch (System.Xml.XmlException) { }
        return result;
    }

    static XElement Processar(string texto, Dictionary<string, bool> parametros, string baseUrl)
    {
        XElement doc;
        try { doc = XElement.Parse(texto ?? ""); }
        catch (System.Xml.XmlException ex) { throw new Falha(300, "XML mal formado: " + ex.Message); }

        lock (Lock)
        {
            switch (doc.Name.LocalName)
            {
                case "Envio": return Emissao(doc, parametros, baseUrl);
                case "EnvioEvento": return Cancelamento(doc, parametros);
                case "Inutilizacao": return Inutilizacao(doc, parametros);
                case "Consulta": return Consulta(doc, parametros, baseUrl);
                default: throw new Falha(301, $"Leiaute não reconhecido: {doc.Name.LocalName}.");
            }
        }
    }

    static string Campo(XElement doc, string nome, string formato, params string[] path)
    {
        var valor = Valor(doc, path);
        if (string.IsNullOrEmpty(valor)) throw new Falha(302, $"Campo {nome} não informado.");
        if (!System.Text.RegularExpressions.Regex.IsMatch(valor, "^(" + formato + ")$")) throw new Falha(302, $"Campo {nome} inválido: '{valor}'.");
        return valor;
    }

    static string Cnpj(XElement doc, params string[] path)
    {
        var cnpj = Campo(doc, path.Last(), "[0-9]{14}", path);
        int Dv(string s, int[] pesos) { var r = s.Select((c, i) => (c - '0') * pesos[i]).Sum() % 11; return r < 2 ? 0 : 11 - r; }
        var d1 = Dv(cnpj[..12], new[] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });
        var d2 = Dv(cnpj[..12] + d1, new[] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 });
        if (cnpj.Distinct().Count() == 1 || cnpj[12] - '0' != d1 || cnpj[13] - '0' != d2)
            throw new Falha(302, $"CNPJ do emissor inválido: {cnpj}.");
        return cnpj;
    }

    static string Modelo(XElement doc) =>
        Campo(doc, "ModeloDocumento", "NFe|NFCe", "ModeloDocumento") == "NFe" ? "55" : "65";

    static decimal Decimal(XElement e, params string[] path) =>
        decimal.TryParse(Valor(e, path), NumberStyles.Number, CultureInfo.InvariantCulture, out var v) ? v : 0m;

    static string Protocolo(string tpAmb, string cUF) =>
        tpAmb + cUF.PadLeft(2, '0')[..2] + DateTime.Now.ToString("yy") + (++_protocolo % 10000000000).ToString("0000000000");

    static string DigitoChave(string chave43)
    {
        int soma = 0, peso = 2;
        for (var i = chave43.Length - 1; i >= 0; i--) { soma += (chave43[i] - '0') * peso; peso = peso < 9 ? peso + 1 : 2; }
        var resto = soma % 11;
        return (resto < 2 ? 0 : 11 - resto).ToString();
    }

    static XElement Situacao(int codigo, string descricao) =>
        new XElement("Situacao", new XElement("SitCodigo", codigo), new XElement("SitDescricao", descricao));

    static XElement Rejeicao(string modelo, string numero, string serie, int codigo, string descricao) =>
        new XElement("Documento", new XElement("DocModelo", modelo), new XElement("DocNumero", numero), new XElement("DocSerie", serie), Situacao(codigo, descricao));

    static XElement Emissao(XElement doc, Dictionary<string, bool> parametros, string baseUrl)
    {
        var modelo = Modelo(doc);
        if (Valor(doc, "ide", "mod") != modelo) throw new Falha(302, "Campo mod difere do ModeloDocumento.");
        var cnpj = Cnpj(doc, "emit", "CNPJ_emit");
        var cUF = Campo(doc, "cUF", "[0-9]{2}", "ide", "cUF");
        var serie = Campo(doc, "serie", "[0-9]{1,3}", "ide", "serie");
        var numero = Campo(doc, "nNF", "[1-9][0-9]{0,8}", "ide", "nNF");
        var cNF = Campo(doc, "cNF", "[0-9]{1,8}", "ide", "cNF").PadLeft(8, '0');
        var tpEmis = Campo(doc, "tpEmis", "[1-9]", "ide", "tpEmis");
        var tpAmb = Campo(doc, "tpAmb", "[12]", "ide", "tpAmb");
        if (!DateTime.TryParse(Valor(doc, "ide", "dhEmi"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var emissao))
            throw new Falha(302, "Campo dhEmi inválido.");
        var itens = Filho(doc, "det")?.Elements().Where(a => a.Name.LocalName == "detItem").ToList() ?? new List<XElement>();
        if (itens.Count == 0) throw new Falha(302, "Documento sem itens (det).");

        var chave43 = cUF + emissao.ToString("yyMM") + cnpj + modelo + serie.PadLeft(3, '0') + numero.PadLeft(9, '0') + tpEmis + cNF;
        var chave = chave43 + DigitoChave(chave43);
        // A number already used: the same key is a duplicate (204), another key a duplicate with a different key (539).
        var numeroChave = $"{cnpj}|{modelo}|{serie}|{numero}";
        if (Numeros.TryGetValue(numeroChave, out var usado))
            return usado == "INUT"
                ? Rejeicao(modelo, numero, serie, 206, "Rejeição: NF-e já está inutilizada na Base de dados da SEFAZ")
                : usado == chave ? Rejeicao(modelo, numero, serie, 204, $"Rejeição: Duplicidade de NF-e [chNFe:{usado}]")
                : Rejeicao(modelo, numero, serie, 539, $"Rejeição: Duplicidade de NF-e com diferença na Chave de Acesso [chNFe:{usado}]");

        // Totals: the products' sum, then the invoice total from its parts.
        var total = Filho(Filho(doc, "total"), "ICMStot");
        var somaProdutos = itens.Sum(a => Decimal(a, "prod", "vProd"));
        if (somaProdutos != Decimal(total, "vProd_ttlnfe"))
            return Rejeicao(modelo, numero, serie, 564, "Rejeição: Total do Produto / Serviço difere do somatório dos itens");
        var vNF = Decimal(total, "vProd_ttlnfe") - Decimal(total, "vDesc_ttlnfe") + Decimal(total, "vFrete_ttlnfe")
                  + Decimal(total, "vSeg_ttlnfe") + Decimal(total, "vOutro") + Decimal(total, "vIPI_ttlnfe");
        if (vNF != Decimal(total, "vNF"))
            return Rejeicao(modelo, numero, serie, 610, "Rejeição: Total da NF difere do somatório dos Valores compõe o valor Total da NF.");

        var nota = new Nota
        {
            Chave = chave, Modelo = modelo, Numero = numero, Serie = serie,
            Protocolo = Protocolo(tpAmb, cUF), Autorizacao = DateTime.Now
        };
        var infNFe = new XElement(NFe + "infNFe", new XAttribute("Id", "NFe" + chave), new XAttribute("versao", "4.00"),
            doc.Elements().Where(a => a.Name.LocalName != "ModeloDocumento" && a.Name.LocalName != "Versao").Select(Qualificar));
        // The authorized XML has no Signature element, unlike a real nfeProc, whose NFe is signed,
        // so nothing that reads it can check a signature.
        var proc = new XElement(NFe + "nfeProc", new XAttribute("versao", "4.00"),
            new XElement(NFe + "NFe", infNFe),
            new XElement(NFe + "protNFe", new XAttribute("versao", "4.00"), new XElement(NFe + "infProt",
                new XElement(NFe + "tpAmb", tpAmb), new XElement(NFe + "chNFe", chave),
                new XElement(NFe + "dhRecbto", nota.Autorizacao.ToString("yyyy-MM-ddTHH:mm:ss")),
                new XElement(NFe + "nProt", nota.Protocolo), new XElement(NFe + "cStat", 100),
                new XElement(NFe + "xMotivo", "Autorizado o uso da NF-e"))));
        nota.Xml = Base64(proc.ToString(SaveOptions.DisableFormatting));
        nota.Pdf = Convert.ToBase64String(Danfe(modelo == "55" ? "DANFE" : "DANFE NFC-e", chave, numero, serie, nota.Protocolo, Decimal(total, "vNF")));
        Notas[chave] = nota;
        Numeros[numeroChave] = chave;

        return Documento(nota, 100, "Autorizado o uso da NF-e", parametros, baseUrl);
    }

    static XElement Qualificar(XElement e) =>
        new XElement(NFe + e.Name.LocalName, e.HasElements ? e.Elements().Select(Qualificar) : (object)e.Value);

    static XElement Documento(Nota nota, int codigo, string descricao, Dictionary<string, bool> parametros, string baseUrl)
    {
        bool P(string nome) => parametros.TryGetValue(nome, out var v) && v;
        var eventos = new XElement("Eventos");
        if (nota.CancelamentoXml != null)
            eventos.Add(new XElement("EventosItem",
                new XElement("DocEvenSeq", 1), new XElement("DocEveTp", 110111), new XElement("cStat", 135),
                new XElement("DocEveDescricao", "Cancelamento"), new XElement("DocEveId", "ID110111" + nota.Chave + "01"),
                new XElement("DocEveXML", nota.CancelamentoXml)));
        return new XElement("Documento",
            new XElement("DocModelo", nota.Modelo),
            new XElement("DocNumero", nota.Numero),
            new XElement("DocSerie", nota.Serie),
            new XElement("DocChaAcesso", nota.Chave),
            new XElement("DocProtocolo", nota.Protocolo),
            new XElement("DocDhAut", nota.Autorizacao.ToString("yyyy-MM-ddTHH:mm:ss")),
            P("XMLCompleto") ? new XElement("DocXML", nota.Xml) : null,
            P("XMLLink") ? new XElement("DocXMLLink", $"{baseUrl}/documentos/{nota.Chave}.xml") : null,
            P("PDFBase64") ? new XElement("DocPDF", nota.Pdf) : null,
            P("PDFLink") ? new XElement("DocPDFLink", $"{baseUrl}/documentos/{nota.Chave}.pdf") : null,
            Situacao(codigo, descricao),
            P("Eventos") ? eventos : null);
    }

    static XElement Cancelamento(XElement doc, Dictionary<string, bool> parametros)
    {
        var modelo = Modelo(doc);
        var evento = Filho(doc, "Evento") ?? throw new Falha(302, "Campo Evento não informado.");
        var cnpj = Cnpj(evento, "NtfCnpjEmissor");
        var chave = Campo(evento, "ChaAcesso", "[0-9]{44}", "ChaAcesso");
        if (DigitoChave(chave[..43]) != chave[43..]) throw new Falha(302, $"Chave de acesso inválida: {chave}.");
        var tipo = Campo(evento, "EveTp", "[0-9]{6}", "EveInf", "EveTp");
        if (tipo != "110111") throw new Falha(302, $"Evento {tipo} não suportado.");
        var justificativa = Valor(evento, "EveInf", "Evedet", "EvexJust") ?? "";
        var numero = Valor(evento, "NtfNumero");
        var serie = Valor(evento, "NtfSerie");
        var tpAmb = Valor(evento, "tpAmb");

        // No cancellation deadline is checked here: any authorized key can be cancelled at any
        // later time, whereas SEFAZ refuses a cancellation sent past its deadline.
        if (!Notas.TryGetValue(chave, out var nota) || chave.Substring(6, 14) != cnpj)
            return Rejeicao(modelo, numero, serie, 217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
        if (nota.CancelamentoXml != null)
            return Rejeicao(modelo, numero, serie, 573, "Rejeição: Duplicidade de Evento");
        if (justificativa.Length < 15)
            return Rejeicao(modelo, numero, serie, 491, "Rejeição: O tpEvento informado inválido");

        var protocolo = Protocolo(tpAmb, chave[..2]);
        var registro = DateTime.Now;
        var proc = new XElement(NFe + "procEventoNFe", new XAttribute("versao", "1.00"),
            new XElement(NFe + "evento", new XElement(NFe + "infEvento", new XAttribute("Id", "ID110111" + chave + "01"),
                new XElement(NFe + "tpAmb", tpAmb), new XElement(NFe + "CNPJ", cnpj), new XElement(NFe + "chNFe", chave),
                new XElement(NFe + "tpEvento", 110111), new XElement(NFe + "nSeqEvento", 1),
                new XElement(NFe + "detEvento", new XElement(NFe + "descEvento", "Cancelamento"), new XElement(NFe + "nProt", nota.Protocolo), new XElement(NFe + "xJust", justificativa)))),
            new XElement(NFe + "retEvento", new XElement(NFe + "infEvento",
                new XElement(NFe + "cStat", 135), new XElement(NFe + "xMotivo", "Evento registrado e vinculado a NF-e"),
                new XElement(NFe + "chNFe", chave), new XElement(NFe + "tpEvento", 110111),
                new XElement(NFe + "dhRegEvento", registro.ToString("yyyy-MM-ddTHH:mm:ss")), new XElement(NFe + "nProt", protocolo))));
        nota.CancelamentoXml = Base64(proc.ToString(SaveOptions.DisableFormatting));

        bool P(string nome) => parametros.TryGetValue(nome, out var v) && v;
        return new XElement("Documento",
            new XElement("DocModelo", nota.Modelo), new XElement("DocNumero", nota.Numero), new XElement("DocSerie", nota.Serie),
            new XElement("DocChaAcesso", chave), new XElement("DocProtocolo", protocolo),
            new XElement("DocDhAut", registro.ToString("yyyy-MM-ddTHH:mm:ss")),
            P("XMLCompleto") ? new XElement("DocXML", nota.CancelamentoXml) : null,
            Situacao(135, "Evento registrado e vinculado a NF-e"));
    }

    static XElement Inutilizacao(XElement doc, Dictionary<string, bool> parametros)
    {
        var modelo = Modelo(doc);
        var cnpj = Cnpj(doc, "CnpjEmissor");
        var tpAmb = Campo(doc, "tpAmb", "[12]", "tpAmb");
        var inicial = long.Parse(Campo(doc, "NumeroInicial", "[0-9]{1,9}", "NumeroInicial"));
        var final = long.Parse(Campo(doc, "NumeroFinal", "[0-9]{1,9}", "NumeroFinal"));
        var serie = (Valor(doc, "Serie") ?? "").TrimStart('0');
        if (serie == "") serie = "0";
        var justificativa = Valor(doc, "Justificativa") ?? "";
        if (inicial < 1 || final < inicial) throw new Falha(302, $"Faixa de numeração inválida: {inicial} a {final}.");
        if (final - inicial >= 10000)
            return Rejeicao(modelo, inicial.ToString(), serie, 201, "Rejeição: Número máximo de numeração a inutilizar ultrapassou o limite");
        if (justificativa.Length < 15) throw new Falha(302, "Justificativa deve ter no mínimo 15 caracteres.");

        for (var n = inicial; n <= final; n++)
            if (Numeros.TryGetValue($"{cnpj}|{modelo}|{serie}|{n}", out var usado))
                return usado == "INUT"
                    ? Rejeicao(modelo, n.ToString(), serie, 256, "Rejeição: Uma NF-e da faixa já está inutilizada na Base de dados da SEFAZ")
                    : Rejeicao(modelo, n.ToString(), serie, 241, "Rejeição: Um número da faixa já foi utilizado");
        for (var n = inicial; n <= final; n++) Numeros[$"{cnpj}|{modelo}|{serie}|{n}"] = "INUT";

        var protocolo = Protocolo(tpAmb, "91");   // 91: the national environment, as the range has no state
        var data = DateTime.Now;
        var proc = new XElement(NFe + "ProcInutNFe", new XAttribute("versao", "4.00"),
            new XElement(NFe + "inutNFe", new XElement(NFe + "infInut",
                new XElement(NFe + "tpAmb", tpAmb), new XElement(NFe + "CNPJ", cnpj), new XElement(NFe + "mod", modelo),
                new XElement(NFe + "serie", serie), new XElement(NFe + "nNFIni", inicial), new XElement(NFe + "nNFFin", final),
                new XElement(NFe + "xJust", justificativa))),
            new XElement(NFe + "retInutNFe", new XElement(NFe + "infInut",
                new XElement(NFe + "cStat", 102), new XElement(NFe + "xMotivo", "Inutilização de número homologado"),
                new XElement(NFe + "dhRecbto", data.ToString("yyyy-MM-ddTHH:mm:ss")), new XElement(NFe + "nProt", protocolo))));

        bool P(string nome) => parametros.TryGetValue(nome, out var v) && v;
        return new XElement("Documento",
            new XElement("DocModelo", modelo), new XElement("DocNumero", inicial), new XElement("DocSerie", serie),
            new XElement("DocProtocolo", protocolo), new XElement("DocDhAut", data.ToString("yyyy-MM-ddTHH:mm:ss")),
            P("XMLCompleto") ? new XElement("DocXML", Base64(proc.ToString(SaveOptions.DisableFormatting))) : null,
            Situacao(102, "Inutilização de número homologado"));
    }

    static XElement Consulta(XElement doc, Dictionary<string, bool> parametros, string baseUrl)
    {
        var modelo = Modelo(doc);
        var cnpj = Cnpj(doc, "CnpjEmissor");
        var chave = Valor(doc, "ChaveAcesso");
        var numero = (Valor(doc, "NumeroInicial") ?? "").TrimStart('0');
        var serie = (Valor(doc, "Serie") ?? "").TrimStart('0');
        if (serie == "") serie = "0";
        if (string.IsNullOrEmpty(chave) && string.IsNullOrEmpty(numero))
            throw new Falha(302, "Informe a chave de acesso ou o número do documento.");

        if (string.IsNullOrEmpty(chave) || !Notas.ContainsKey(chave))
            Numeros.TryGetValue($"{cnpj}|{modelo}|{serie}|{numero}", out chave);
        if (chave == "INUT")
            return new XElement("Documento", new XElement("DocModelo", modelo), new XElement("DocNumero", numero), new XElement("DocSerie", serie),
                Situacao(102, "Inutilização de número homologado"));
        if (chave == null || !Notas.TryGetValue(chave, out var nota))
            return Rejeicao(modelo, numero, serie, 217, "Rejeição: NF-e não consta na base de dados da SEFAZ");
        return nota.CancelamentoXml != null
            ? Documento(nota, 101, "Cancelamento de NF-e homologado", parametros, baseUrl)
            : Documento(nota, 100, "Autorizado o uso da NF-e", parametros, baseUrl);
    }

    static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

    // A one-page PDF (the DANFE's identifying lines) built by hand: header, one content stream, xref.
    static byte[] Danfe(string titulo, string chave, string numero, string serie, string protocolo, decimal total)
    {
        var linhas = new[] { titulo, $"Numero {numero} Serie {serie}", $"Chave de acesso {chave}", $"Protocolo {protocolo}", $"Valor total {total.ToString("0.00", CultureInfo.InvariantCulture)}" };
        var texto = new StringBuilder("BT /F1 11 Tf 40 800 Td 14 TL");
        foreach (var l in linhas) texto.Append($" ({l}) '");
        texto.Append(" ET");
        var objetos = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {texto.Length} >>\nstream\n{texto}\nendstream",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var posicoes = new List<int>();
        for (var i = 0; i < objetos.Length; i++)
        {
            posicoes.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objetos[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objetos.Length + 1}\n0000000000 65535 f \n");
        foreach (var p in posicoes) pdf.Append($"{p:0000000000} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objetos.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}

/*
 * Builds a lookup table that maps integer rejection status codes to Portuguese message texts about
 * NF-e processing by SEFAZ. The class exposes it through one static getter-only property. Each
 * read creates a new Dictionary<int, string>, fills it one indexer assignment at a time and
 * returns it, so no state is kept between calls and each caller gets its own instance. Keys run
 * from 106 to 999 with many numbers missing, and every value starts with the same "Rejeição: "
 * prefix. Callers look a code up in the returned dictionary; nothing here formats, validates or
 * interprets the texts.
 */
using System.Collections.Generic;

namespace ralmelio.biz.infra.api
{
    public static partial class Migrate
    {
        /// <summary>
        /// This is a getter-only static property rather than a field, so every read such as
        /// Migrate.MotivosRejeicao[217] runs the whole getter and builds the complete table just to
        /// return one entry. Code that looks up many codes, for example while walking a list of
        /// returned statuses, should read the property once into a local and query that local.
        /// Otherwise it pays the full build cost on every lookup. The ContainsKey-then-index
        /// pattern written against the property builds the table twice.
        /// </summary>
        public static Dictionary<int, string> MotivosRejeicao
        {
            // The getter takes no input and reads no outside state, so its result depends only on
            // the assignments below. Two reads give dictionaries with equal contents but distinct
            // identities. Comparing them by reference gives false. Changes made to one never
            // appear in the other or in any later read.
            get
            {
                // The dictionary is created without an initial capacity or a custom comparer. Keys
                // use the default integer equality, and the table grows by internal resizing as
                // entries are added on each build. Filling uses the indexer rather than Add, so a
                // key written twice would silently keep the later text instead of throwing. Before
                // adding a new code, check that its number is not already assigned elsewhere in
                // this list, or the earlier message is lost without any error.
                var motivos = new Dictionary<int, string>();
                // Key 106 is the lowest code in the table. Reading a code that has no entry
                // through the indexer, for example motivos[100], throws KeyNotFoundException.
                // Callers that may receive codes outside this table should use TryGetValue and
                // decide for themselves what text to show when it returns false.
                motivos[106] = "Rejeição: Lote não localizado";
                motivos[110] = "Rejeição: Uso denegado";
                motivos[201] = "Rejeição: Número máximo de numeração a inutilizar ultrapassou o limite";
                motivos[202] = "Rejeição: Falha no reconhecimento da autoria ou integridade do arquivo digital";
                motivos[203] = "Rejeição: Emissor não habilitado para emissão de NF-e";
                // Bracketed segments, such as the one at the end of this text, are part of the
                // stored string and are returned exactly as written. The getter applies no
                // formatting or replacement, so a caller that wants other content in that position
                // must build the final message itself. None of the texts contain braces, so
                // passing one to string.Format as the format string returns it unchanged rather
                // than throwing FormatException.
                motivos[204] = "Rejeição: Duplicidade de NF-e [nRec:999999999999999]";
                motivos[205] = "Rejeição: NF-e está denegada na base de dados da SEFAZ [nRec:999999999999999]";
                motivos[206] = "Rejeição: NF-e já está inutilizada na Base de dados da SEFAZ";
                motivos[207] = "Rejeição: CNPJ do emitente inválido";
                motivos[208] = "Rejeição: CNPJ do destinatário inválido";
                motivos[209] = "Rejeição: IE do emitente inválida";
                motivos[210] = "Rejeição: IE do destinatário inválida";
                motivos[211] = "Rejeição: IE do substituto inválida";
                motivos[212] = "Rejeição: Data de emissão NF-e posterior a data de recebimento";
                motivos[213] = "Rejeição: CNPJ-Base do Emitente difere do CNPJ-Base do Certificado Digital";
                motivos[214] = "Rejeição: Tamanho da mensagem excedeu o limite estabelecido";
                motivos[215] = "Rejeição: Falha no schema XML";
                motivos[216] = "Rejeição: Chave de Acesso difere da cadastrada";
                // Worked lookup: after var t = Migrate.MotivosRejeicao; the call
                // t.TryGetValue(217, out var msg) returns true and msg holds this text. The call
                // t.TryGetValue(300, out msg) returns false and sets msg to null, because no line
                // here assigns key 300.
                motivos[217] = "Rejeição: NF-e não consta na base de dados da SEFAZ";
                motivos[218] = "Rejeição: NF-e já está cancelada na base de dados da SEFAZ [nRec:999999999999999]";
                motivos[219] = "Rejeição: Circulação da NF-e verificada";
                motivos[220] = "Rejeição: Prazo de Cancelamento superior ao previsto na Legislação";
                motivos[221] = "Rejeição: Confirmado o recebimento da NF-e pelo destinatário";
                motivos[222] = "Rejeição: Protocolo de Autorização de Uso difere do cadastrado";
                motivos[223] = "Rejeição: CNPJ do transmissor do lote difere do CNPJ do transmissor da consulta";
                motivos[224] = "Rejeição: A faixa inicial é maior que a faixa final";
                motivos[225] = "Rejeição: Falha no Schema XML do lote de NFe";
                // Keys are unique but meanings can overlap. This entry and 247 both describe the
                // emitter's UF diverging from the authorizing UF, one by UF code and one by
                // abbreviation. Matching on the number is the only reliable way to tell such
                // entries apart; a substring search on the text for "diverge da UF autorizadora"
                // hits both, along with 248 to 250.
                motivos[226] = "Rejeição: Código da UF do Emitente diverge da UF autorizadora";
                motivos[227] = "Rejeição: Erro na Chave de Acesso - Campo Id – falta a literal NFe";
                motivos[228] = "Rejeição: Data de Emissão muito atrasada";
                // Keys 229 to 234 form three steps (not informed, not registered, not linked to
                // the CNPJ) for the emitter's IE and then the recipient's IE in the same order.
                // Entries 621 to 624 later cover registration and linkage against a CPF instead. A
                // change to one of these wordings may need matching changes in its counterparts so
                // that related messages stay consistent.
                motivos[229] = "Rejeição: IE do emitente não informada";
                motivos[230] = "Rejeição: IE do emitente não cadastrada";
                motivos[231] = "Rejeição: IE do emitente não vinculada ao CNPJ";
                motivos[232] = "Rejeição: IE do destinatário não informada";
                motivos[233] = "Rejeição: IE do destinatário não cadastrada";
                motivos[234] = "Rejeição: IE do destinatário não vinculada ao CNPJ";
                motivos[235] = "Rejeição: Inscrição SUFRAMA inválida";
                motivos[236] = "Rejeição: Chave de Acesso com dígito verificador inválido";
                motivos[237] = "Rejeição: CPF do destinatário inválido";
                motivos[238] = "Rejeição: Cabeçalho - Versão do arquivo XML superior a Versão vigente";
                motivos[239] = "Rejeição: Cabeçalho - Versão do arquivo XML não suportada";
                motivos[240] = "Rejeição: Cancelamento/Inutilização - Irregularidade Fiscal do Emitente";
                motivos[241] = "Rejeição: Um número da faixa já foi utilizado";
                motivos[242] = "Rejeição: Cabeçalho - Falha no Schema XML";
                motivos[243] = "Rejeição: XML Mal Formado";
                motivos[244] = "Rejeição: CNPJ do Certificado Digital difere do CNPJ da Matriz e do CNPJ do Emitente";
                motivos[245] = "Rejeição: CNPJ Emitente não cadastrado";
                motivos[246] = "Rejeição: CNPJ Destinatário não cadastrado";
                motivos[247] = "Rejeição: Sigla da UF do Emitente diverge da UF autorizadora";
                motivos[248] = "Rejeição: UF do Recibo diverge da UF autorizadora";
                motivos[249] = "Rejeição: UF da Chave de Acesso diverge da UF autorizadora";
                motivos[250] = "Rejeição: UF diverge da UF autorizadora";
                motivos[251] = "Rejeição: UF/Município destinatário não pertence a SUFRAMA";
                motivos[252] = "Rejeição: Ambiente informado diverge do Ambiente de recebimento";
                motivos[253] = "Rejeição: Digito Verificador da chave de acesso composta inválida";
                motivos[254] = "Rejeição: NF-e complementar não possui NF referenciada";
                motivos[255] = "Rejeição: NF-e complementar possui mais de uma NF referenciada";
                motivos[256] = "Rejeição: Uma NF-e da faixa já está inutilizada na Base de dados da SEFAZ";
                motivos[257] = "Rejeição: Solicitante não habilitado para emissão da NF-e";
                motivos[258] = "Rejeição: CNPJ da consulta inválido";
                motivos[259] = "Rejeição: CNPJ da consulta não cadastrado como contribuinte na UF";
                motivos[260] = "Rejeição: IE da consulta inválida";
                motivos[261] = "Rejeição: IE da consulta não cadastrada como contribuinte na UF";
                motivos[262] = "Rejeição: UF não fornece consulta por CPF";
                motivos[263] = "Rejeição: CPF da consulta inválido";
                motivos[264] = "Rejeição: CPF da consulta não cadastrado como contribuinte na UF";
                motivos[265] = "Rejeição: Sigla da UF da consulta difere da UF do Web Service";
                motivos[266] = "Rejeição: Série utilizada não permitida no Web Service";
                motivos[267] = "Rejeição: NF Complementar referencia uma NF-e inexistente";
                motivos[268] = "Rejeição: NF Complementar referencia outra NF-e Complementar";
                motivos[269] = "Rejeição: CNPJ Emitente da NF Complementar difere do CNPJ da NF Referenciada";
                motivos[270] = "Rejeição: Código Município do Fato Gerador: dígito inválido";
                motivos[271] = "Rejeição: Código Município do Fato Gerador: difere da UF do emitente";
                motivos[272] = "Rejeição: Código Município do Emitente: dígito inválido";
                motivos[273] = "Rejeição: Código Município do Emitente: difere da UF do emitente";
                motivos[274] = "Rejeição: Código Município do Destinatário: dígito inválido";
                motivos[275] = "Rejeição: Código Município do Destinatário: difere da UF do Destinatário";
                motivos[276] = "Rejeição: Código Município do Local de Retirada: dígito inválido";
                motivos[277] = "Rejeição: Código Município do Local de Retirada: difere da UF do Local de Retirada";
                motivos[278] = "Rejeição: Código Município do Local de Entrega: dígito inválido";
                motivos[279] = "Rejeição: Código Município do Local de Entrega: difere da UF do Local de Entrega";
                // Keys 280 to 286 and 290 to 296 are two parallel runs whose texts differ only in
                // the word after Certificado, Transmissor versus Assinatura, with the same
                // suffixes in the same order. For example, 284 and 294 both end in "revogado".
                // Code that groups certificate problems by range should keep both runs aligned if
                // either is extended.
                motivos[280] = "Rejeição: Certificado Transmissor inválido";
                motivos[281] = "Rejeição: Certificado Transmissor Data Validade";
                motivos[282] = "Rejeição: Certificado Transmissor sem CNPJ";
                motivos[283] = "Rejeição: Certificado Transmissor - erro Cadeia de Certificação";
                motivos[284] = "Rejeição: Certificado Transmissor revogado";
                motivos[285] = "Rejeição: Certificado Transmissor difere ICP-Brasil";
                motivos[286] = "Rejeição: Certificado Transmissor erro no acesso a LCR";
                motivos[287] = "Rejeição: Código Município do FG - ISSQN: dígito inválido";
                motivos[288] = "Rejeição: Código Município do FG - Transporte: dígito inválido";
                motivos[289] = "Rejeição: Código da UF informada diverge da UF solicitada";
                motivos[290] = "Rejeição: Certificado Assinatura inválido";
                motivos[291] = "Rejeição: Certificado Assinatura Data Validade";
                motivos[292] = "Rejeição: Certificado Assinatura sem CNPJ";
                motivos[293] = "Rejeição: Certificado Assinatura - erro Cadeia de Certificação";
                motivos[294] = "Rejeição: Certificado Assinatura revogado";
                motivos[295] = "Rejeição: Certificado Assinatura difere ICP-Brasil";
                motivos[296] = "Rejeição: Certificado Assinatura erro no acesso a LCR";
                motivos[297] = "Rejeição: Assinatura difere do calculado";
                motivos[298] = "Rejeição: Assinatura difere do padrão do Sistema";
                // Key 299 closes an unbroken run that starts at 201: every integer from 201
                // through 299 has an entry. That makes it the longest gap-free span in the table.
                // Key 300 has no entry, so the next assignment starts at 301.
                motivos[299] = "Rejeição: XML da área de cabeçalho com codificação diferente de UTF-8";
                // Keys 301 to 303 carry a second label, "Uso Denegado", after the common prefix,
                // and key 110 uses the same words in lowercase. A caller classifying results by
                // text needs a case-insensitive check to match all four, because an ordinal
                // comparison treats "denegado" and "Denegado" as different.
                motivos[301] = "Rejeição: Uso Denegado: Irregularidade fiscal do emitente";
                motivos[302] = "Rejeição: Uso Denegado: Irregularidade fiscal do destinatário";
                motivos[303] = "Rejeição: Uso Denegado: Destinatário não habilitado a operar na UF";
                motivos[304] = "Rejeição: Pedido de Cancelamento para NF-e com evento da Suframa";
                // The table jumps from 304 to 321 and then skips 322, so keys are missing even
                // inside a single hundred block. Never assume a code exists because its neighbours
                // do. Test each code with TryGetValue or ContainsKey on a dictionary read once.
                motivos[321] = "Rejeição: NF-e de devolução de mercadoria não possui documento fiscal referenciado";
                motivos[323] = "Rejeição: CNPJ autorizado para download inválido";
                motivos[324] = "Rejeição: CNPJ do destinatário já autorizado para download";
                motivos[325] = "Rejeição: CPF autorizado para download inválido";
                motivos[326] = "Rejeição: CPF do destinatário já autorizado para download";
                motivos[327] = "Rejeição: CFOP inválido para NF-e com finalidade de devolução de mercadoria";
                motivos[328] = "Rejeição: CFOP de devolução de mercadoria para NF-e que não tem finalidade de devolução de mercadoria";
                motivos[329] = "Rejeição: Número da DI /DSI inválido";
                motivos[330] = "Rejeição: Informar o Valor da AFRMM na importação por via marítima";
                motivos[331] = "Rejeição: Informar o CNPJ do adquirente ou do encomendante nesta forma de importação";
                motivos[332] = "Rejeição: CNPJ do adquirente ou do encomendante da importação inválido";
                motivos[333] = "Rejeição: Informar a UF do adquirente ou do encomendante nesta forma de importação";
                motivos[334] = "Rejeição: Número do processo de drawback não informado na importação";
                motivos[335] = "Rejeição: Número do processo de drawback na importação inválido";
                motivos[336] = "Rejeição: Informado o grupo de exportação no item para CFOP que não é de exportação";
                motivos[337] = "Rejeição: Não informado o grupo de exportação no item";
                motivos[338] = "Rejeição: Número do processo de drawback não informado na exportação";
                motivos[339] = "Rejeição: Número do processo de drawback na exportação inválido";
                motivos[340] = "Rejeição: Não informado o grupo de exportação indireta no item";
                motivos[341] = "Rejeição: Número do registro de exportação inválido";
                motivos[342] = "Rejeição: Chave de Acesso informada na Exportação Indireta com DV inválido";
                motivos[343] = "Rejeição: Modelo da NF-e informada na Exportação Indireta diferente de 55";
                motivos[344] = "Rejeição: Duplicidade de NF-e informada na Exportação Indireta (Chave de Acesso informada mais de uma vez)";
                motivos[345] = "Rejeição: Chave de Acesso informada na Exportação Indireta não consta como NF-e referenciada";
                motivos[346] = "Rejeição: Somatório das quantidades informadas na Exportação Indireta não corresponde a quantidade total do item";
                motivos[347] = "Rejeição: Descrição do Combustível diverge da descrição adotada pela ANP";
                motivos[348] = "Rejeição: NFC-e com grupo RECOPI";
                motivos[349] = "Rejeição: Número RECOPI não informado";
                motivos[350] = "Rejeição: Número RECOPI inválido";
                // Keys 351 to 353 all concern CST=51 and each states a different arithmetic
                // relation in words. The dictionary performs none of these calculations; it only
                // returns the sentence for whichever code the caller supplies.
                motivos[351] = "Rejeição: Valor do ICMS da Operação no CST=51 difere do produto BC e Alíquota";
                motivos[352] = "Rejeição: Valor do ICMS Diferido no CST=51 difere do produto Valor ICMS Operação e percentual diferimento";
                motivos[353] = "Rejeição: Valor do ICMS no CST=51 não corresponde a diferença do ICMS operação e ICMS diferido";
                motivos[354] = "Rejeição: Informado grupo de devolução de tributos para NF-e que não tem finalidade de devolução de mercadoria";
                motivos[355] = "Rejeição: Informar o local de saída do Pais no caso da exportação";
                motivos[356] = "Rejeição: Informar o local de saída do Pais somente no caso da exportação";
                // Like the other bracketed segments, "[nRef: xxx]" is literal text with no caller
                // value substituted. The strings returned for 357 and 358 therefore end with
                // exactly those characters, brackets included.
                motivos[357] = "Rejeição: Chave de Acesso do grupo de Exportação Indireta inexistente [nRef: xxx]";
                motivos[358] = "Rejeição: Chave de Acesso do grupo de Exportação Indireta cancelada ou denegada [nRef: xxx]";
                motivos[359] = "Rejeição: NF-e de venda a Órgão Público sem informar a Nota de Empenho";
                motivos[360] = "Rejeição: NF-e com Nota de Empenho inválida para a UF.";
                motivos[361] = "Rejeição: NF-e com Nota de Empenho inexistente na UF.";
                motivos[362] = "Rejeição: Venda de combustível sem informação do Transportador";
                // Key 363 has no entry between this line and the previous one. Because the indexer
                // throws on a missing key, a loop such as for (var c = 350; c <= 370; c++)
                // Console.WriteLine(t[c]); would print 350 through 362 and then fail at c = 363.
                motivos[364] = "Rejeição: Total do valor da dedução do ISS difere do somatório dos itens";
                motivos[365] = "Rejeição: Total de outras retenções difere do somatório dos itens";
                motivos[366] = "Rejeição: Total do desconto incondicionado ISS difere do somatório dos itens";
                motivos[367] = "Rejeição: Total do desconto condicionado ISS difere do somatório dos itens";
                motivos[368] = "Rejeição: Total de ISS retido difere do somatório dos itens";
                motivos[369] = "Rejeição: Não informado o grupo avulsa na emissão pelo Fisco";
                motivos[370] = "Rejeição: Nota Fiscal Avulsa com tipo de emissão inválido";
                // After 370 the next key is 401, so codes 371 to 400 have no entry. From here the
                // 4xx keys are scattered up to 494, with several small missing ranges in between.
                motivos[401] = "Rejeição: CPF do remetente inválido";
                motivos[402] = "Rejeição: XML da área de dados com codificação diferente de UTF-8";
                motivos[403] = "Rejeição: O grupo de informações da NF-e avulsa é de uso exclusivo do Fisco";
                motivos[404] = "Rejeição: Uso de prefixo de namespace não permitido";
                motivos[405] = "Rejeição: Código do país do emitente: dígito inválido";
                motivos[406] = "Rejeição: Código do país do destinatário: dígito inválido";
                motivos[407] = "Rejeição: O CPF só pode ser informado no campo emitente para a NF-e avulsa";
                motivos[408] = "Rejeição: Evento não disponível para Autor pessoa física";
                // Entries 409 to 411 name SOAP header elements and fields such as nfeCabecMsg, cUF
                // and versaoDados only inside string literals. Renaming identifiers in code does
                // not change these messages, and searching the code for those names also finds
                // these texts.
                motivos[409] = "Rejeição: Campo cUF inexistente no elemento nfeCabecMsg do SOAP Header";
                motivos[410] = "Rejeição: UF informada no campo cUF não é atendida pelo Web Service";
                motivos[411] = "Rejeição: Campo versaoDados inexistente no elemento nfeCabecMsg do SOAP Header";
                // Keys 412 to 416 and 419 are missing around this pair. After 420 the table
                // resumes at 450, so 421 to 449 also return false from TryGetValue.
                motivos[417] = "Rejeição: Total do ICMS superior ao valor limite estabelecido";
                motivos[418] = "Rejeição: Total do ICMS ST superior ao valor limite estabelecido";
                motivos[420] = "Rejeição: Cancelamento para NF-e já cancelada";
                motivos[450] = "Rejeição: Modelo da NF-e diferente de 55";
                motivos[451] = "Rejeição: Processo de emissão informado inválido";
                motivos[452] = "Rejeição: Tipo Autorizador do Recibo diverge do Órgão Autorizador";
                motivos[453] = "Rejeição: Ano de inutilização não pode ser superior ao Ano atual";
                // The year 2006 here, like other numbers inside these values (the 7-day limit in
                // 501, the 900-999 range in 503, the 0-899 range in 554), is only part of the
                // message. Nothing in this getter compares a year, series or deadline with these
                // limits; it only returns the text for the key it is asked about.
                motivos[454] = "Rejeição: Ano de inutilização não pode ser inferior a 2006";
                motivos[455] = "Rejeição: Órgão Autor do evento diferente da UF da Chave de Acesso";
                motivos[461] = "Rejeição: Informado percentual de Gás Natural na mistura para produto diferente de GLP";
                motivos[465] = "Rejeição: Número de Controle da FCI inexistente";
                motivos[466] = "Rejeição: Evento com Tipo de Autor incompatível";
                motivos[467] = "Rejeição: Dados da NF-e divergentes do EPEC";
                motivos[468] = "Rejeição: NF-e com Tipo Emissão = 4, sem EPEC correspondente";
                motivos[471] = "Rejeição: Informado NCM=00 indevidamente";
                motivos[476] = "Rejeição: Código da UF diverge da UF da primeira NF-e do Lote";
                motivos[477] = "Rejeição: Código do órgão diverge do órgão do primeiro evento do Lote";
                motivos[478] = "Rejeição: Local da entrega não informado para faturamento direto de veículos novos";
                motivos[484] = "Rejeição: Chave de Acesso com tipo de emissão diferente de 4 (posição 35 da Chave de Acesso)";
                motivos[485] = "Rejeição: Duplicidade de numeração do EPEC (Modelo, CNPJ, Série e Número)";
                motivos[489] = "Rejeição: CNPJ informado inválido (DV ou zeros)";
                motivos[490] = "Rejeição: CPF informado inválido (DV ou zeros)";
                motivos[491] = "Rejeição: O tpEvento informado inválido";
                motivos[492] = "Rejeição: O verEvento informado inválido";
                motivos[493] = "Rejeição: Evento não atende o Schema XML específico";
                motivos[494] = "Rejeição: Chave de Acesso inexistente";
                // Key 501 opens the 5xx block after 494, so 495 to 500 are missing. From here
                // through 525 every integer is present; then 526 is missing and the run continues
                // from 527 to 565.
                motivos[501] = "Rejeição: Pedido de Cancelamento intempestivo (NF-e autorizada a mais de 7 dias)";
                motivos[502] = "Rejeição: Erro na Chave de Acesso - Campo Id não corresponde à concatenação dos campos correspondentes";
                motivos[503] = "Rejeição: Série utilizada fora da faixa permitida no SCAN (900-999)";
                motivos[504] = "Rejeição: Data de Entrada/Saída posterior ao permitido";
                motivos[505] = "Rejeição: Data de Entrada/Saída anterior ao permitido";
                motivos[506] = "Rejeição: Data de Saída menor que a Data de Emissão";
                motivos[507] = "Rejeição: O CNPJ do destinatário/remetente não deve ser informado em operação com o exterior";
                motivos[508] = "Rejeição: CNPJ do destinatário com conteúdo nulo só é válido em operação com exterior";
                // The curly quotation marks around 9999999 are ordinary characters inside the
                // string, not C# delimiters. Key 572 uses the same kind of marks. An equality or
                // Contains test written with straight quotes will not match these two values,
                // although lookup by key is unaffected.
                motivos[509] = "Rejeição: Informado código de município diferente de “9999999” para operação com o exterior";
                motivos[510] = "Rejeição: Operação com Exterior e Código País destinatário é 1058 (Brasil) ou não informado";
                motivos[511] = "Rejeição: Não é de Operação com Exterior e Código País destinatário difere de 1058 (Brasil)";
                motivos[512] = "Rejeição: CNPJ do Local de Retirada inválido";
                motivos[513] = "Rejeição: Código Município do Local de Retirada deve ser 9999999 para UF retirada = EX";
                motivos[514] = "Rejeição: CNPJ do Local de Entrega inválido";
                motivos[515] = "Rejeição: Código Município do Local de Entrega deve ser 9999999 para UF entrega = EX";
                // This text and several nearby ones (517, 545, 565, 567 and 568) use an en dash
                // rather than a hyphen after "schema XML". String equality or StartsWith checks
                // written with a plain hyphen will not match these values, though reading them by
                // key works as usual.
                motivos[516] = "Rejeição: Falha no schema XML – inexiste a tag raiz esperada para a mensagem";
                motivos[517] = "Rejeição: Falha no schema XML – inexiste atributo versao na tag raiz da mensagem";
                motivos[518] = "Rejeição: CFOP de entrada para NF-e de saída";
                motivos[519] = "Rejeição: CFOP de saída para NF-e de entrada";
                motivos[520] = "Rejeição: CFOP de Operação com Exterior e UF destinatário difere de EX";
                motivos[521] = "Rejeição: CFOP de Operação Estadual e UF do emitente difere da UF do destinatário para destinatário contribuinte do ICMS.";
                motivos[522] = "Rejeição: CFOP de Operação Estadual e UF emitente difere da UF remetente para remetente contribuinte do ICMS.";
                motivos[523] = "Rejeição: CFOP não é de Operação Estadual e UF emitente igual a UF destinatário.";
                motivos[524] = "Rejeição: CFOP de Operação com Exterior e não informado NCM";
                motivos[525] = "Rejeição: CFOP de Importação e não informado dados da DI";
                motivos[527] = "Rejeição: Operação de Exportação com informação de ICMS incompatível";
                motivos[528] = "Rejeição: Valor do ICMS difere do produto BC e Alíquota";
                motivos[529] = "Rejeição: NCM de informação obrigatória para produto tributado pelo IPI";
                motivos[530] = "Rejeição: Operação com tributação de ISSQN sem informar a Inscrição Municipal";
                motivos[531] = "Rejeição: Total da BC ICMS difere do somatório dos itens";
                motivos[532] = "Rejeição: Total do ICMS difere do somatório dos itens";
                motivos[533] = "Rejeição: Total da BC ICMS-ST difere do somatório dos itens";
                motivos[534] = "Rejeição: Total do ICMS-ST difere do somatório dos itens";
                motivos[535] = "Rejeição: Total do Frete difere do somatório dos itens";
                motivos[536] = "Rejeição: Total do Seguro difere do somatório dos itens";
                motivos[537] = "Rejeição: Total do Desconto difere do somatório dos itens";
                motivos[538] = "Rejeição: Total do IPI difere do somatório dos itens";
                // The bracketed segments in this value are returned as written, which makes it one
                // of the longest texts in the table. Any display that shows messages in a fixed
                // width must truncate or wrap on its own, because nothing here shortens values.
                motivos[539] = "Rejeição: Duplicidade de NF-e com diferença na Chave de Acesso [chNFe: 99999999999999999999999999999999999999999999][nRec:999999999999999]";
                motivos[540] = "Rejeição: CPF do Local de Retirada inválido";
                motivos[541] = "Rejeição: CPF do Local de Entrega inválido";
                motivos[542] = "Rejeição: CNPJ do Transportador inválido";
                motivos[543] = "Rejeição: CPF do Transportador inválido";
                motivos[544] = "Rejeição: IE do Transportador inválida";
                motivos[545] = "Rejeição: Falha no schema XML – versão informada na versaoDados do SOAPHeader diverge da versão da mensagem";
                // This text and the one under key 227 differ only in the dash before "Campo Id":
                // 227 has a hyphen there and this entry an en dash. A reverse map from text to
                // code treats them as distinct strings, while a reader sees the same message under
                // two codes.
                motivos[546] = "Rejeição: Erro na Chave de Acesso – Campo Id – falta a literal NFe";
                motivos[547] = "Rejeição: Dígito Verificador da Chave de Acesso da NF-e Referenciada inválido";
                motivos[548] = "Rejeição: CNPJ da NF referenciada inválido.";
                motivos[549] = "Rejeição: CNPJ da NF referenciada de produtor inválido.";
                motivos[550] = "Rejeição: CPF da NF referenciada de produtor inválido.";
                motivos[551] = "Rejeição: IE da NF referenciada de produtor inválido.";
                motivos[552] = "Rejeição: Dígito Verificador da Chave de Acesso do CT-e Referenciado inválido";
                // Key 553 repeats the wording of 452 except for lowercase "autorizador" and
                // "recibo" and a trailing period. An ordinal comparison sees different strings,
                // and even a case-insensitive one still differs by the period. Only the numeric
                // key identifies which entry a message came from.
                motivos[553] = "Rejeição: Tipo autorizador do recibo diverge do Órgão Autorizador.";
                motivos[554] = "Rejeição: Série difere da faixa 0-899";
                motivos[555] = "Rejeição: Tipo autorizador do protocolo diverge do Órgão Autorizador.";
                motivos[556] = "Rejeição: Justificativa de entrada em contingência não deve ser informada para tipo de emissão normal.";
                motivos[557] = "Rejeição: A Justificativa de entrada em contingência deve ser informada.";
                motivos[558] = "Rejeição: Data de entrada em contingência posterior a data de recebimento.";
                motivos[559] = "Rejeição: UF do Transportador não informada";
                motivos[560] = "Rejeição: CNPJ base do emitente difere do CNPJ base da primeira NF-e do lote recebido";
                motivos[561] = "Rejeição: Mês de Emissão informado na Chave de Acesso difere do Mês de Emissão da NF-e";
                motivos[562] = "Rejeição: Código Numérico informado na Chave de Acesso difere do Código Numérico da NF-e [chNFe:99999999999999999999999999999999999999999999]";
                motivos[563] = "Rejeição: Já existe pedido de Inutilização com a mesma faixa de inutilização";
                motivos[564] = "Rejeição: Total do Produto / Serviço difere do somatório dos itens";
                motivos[565] = "Rejeição: Falha no schema XML – inexiste a tag raiz esperada para o lote de NF-e";
                // Key 566 is missing between 565 and this entry, so the 527 to 565 run ends there
                // and a new one starts at 567.
                motivos[567] = "Rejeição: Falha no schema XML – versão informada na versaoDados do SOAPHeader diverge da versão do lote de NF-e";
                motivos[568] = "Rejeição: Falha no schema XML – inexiste atributo versao na tag raiz do lote de NF-e";
                motivos[569] = "Rejeição: Data de entrada em contingência muito atrasada";
                motivos[570] = "Rejeição: Tipo de Emissão 3, 6 ou 7 só é válido nas contingências SCAN/SVC";
                motivos[571] = "Rejeição: O tpEmis informado diferente de 3 para contingência SCAN";
                motivos[572] = "Rejeição: Erro Atributo ID do evento não corresponde a concatenação dos campos (“ID” + tpEvento + chNFe + nSeqEvento)";
                motivos[573] = "Rejeição: Duplicidade de Evento";
                motivos[574] = "Rejeição: O autor do evento diverge do emissor da NF-e";
                motivos[575] = "Rejeição: O autor do evento diverge do destinatário da NF-e";
                motivos[576] = "Rejeição: O autor do evento não é um órgão autorizado a gerar o evento";
                motivos[577] = "Rejeição: A data do evento não pode ser menor que a data de emissão da NF-e";
                motivos[578] = "Rejeição: A data do evento não pode ser maior que a data do processamento";
                motivos[579] = "Rejeição: A data do evento não pode ser menor que a data de autorização para NF-e não emitida em contingência";
                motivos[580] = "Rejeição: O evento exige uma NF-e autorizada";
                // Keys 581 to 586 have no entry, so a status in that range goes to the TryGetValue
                // false branch rather than producing a message.
                motivos[587] = "Rejeição: Usar somente o namespace padrão da NF-e";
                motivos[588] = "Rejeição: Não é permitida a presença de caracteres de edição no início/fim da mensagem ou entre as tags da mensagem";
                motivos[589] = "Rejeição: Número do NSU informado superior ao maior NSU da base de dados da SEFAZ";
                motivos[590] = "Rejeição: Informado CST para emissor do Simples Nacional (CRT=1)";
                motivos[591] = "Rejeição: Informado CSOSN para emissor que não é do Simples Nacional (CRT diferente de 1)";
                motivos[592] = "Rejeição: A NF-e deve ter pelo menos um item de produto sujeito ao ICMS";
                motivos[593] = "Rejeição: CNPJ-Base consultado difere do CNPJ-Base do Certificado Digital";
                motivos[594] = "Rejeição: O número de sequencia do evento informado é maior que o permitido";
                motivos[595] = "Rejeição: Obrigatória a informação da justificativa do evento.";
                motivos[596] = "Rejeição: Evento apresentado fora do prazo: [prazo vigente]";
                motivos[597] = "Rejeição: CFOP de Importação e não informado dados de IPI";
                motivos[598] = "Rejeição: NF-e emitida em ambiente de homologação com Razão Social do destinatário diferente de NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                motivos[599] = "Rejeição: CFOP de Importação e não informado dados de II";
                // Key 600 is missing, and 601 starts an unbroken run that reaches 635. The totals
                // checks from 601 to 610 each name a different total; 602/603 and 608/609 differ
                // only in whether the items are subject to ICMS or ISSQN.
                motivos[601] = "Rejeição: Total do II difere do somatório dos itens";
                motivos[602] = "Rejeição: Total do PIS difere do somatório dos itens sujeitos ao ICMS";
                motivos[603] = "Rejeição: Total do COFINS difere do somatório dos itens sujeitos ao ICMS";
                motivos[604] = "Rejeição: Total do vOutro difere do somatório dos itens";
                motivos[605] = "Rejeição: Total do vISS difere do somatório do vProd dos itens sujeitos ao ISSQN";
                motivos[606] = "Rejeição: Total do vBC do ISS difere do somatório dos itens";
                motivos[607] = "Rejeição: Total do ISS difere do somatório dos itens";
                motivos[608] = "Rejeição: Total do PIS difere do somatório dos itens sujeitos ao ISSQN";
                motivos[609] = "Rejeição: Total do COFINS difere do somatório dos itens sujeitos ao ISSQN";
                motivos[610] = "Rejeição: Total da NF difere do somatório dos Valores compõe o valor Total da NF.";
                motivos[611] = "Rejeição: cEAN inválido";
                motivos[612] = "Rejeição: cEANTrib inválido";
                // Keys 613 and 620 hold identical strings. Inverting the table with
                // ToDictionary(kv => kv.Value, kv => kv.Key) therefore throws ArgumentException
                // when it reaches the second of them, and a reverse lookup by text cannot tell
                // which code produced the message. If an inverse is needed, group by value or use
                // ToLookup so that one text can map to several codes.
                motivos[613] = "Rejeição: Chave de Acesso difere da existente em BD";
                motivos[614] = "Rejeição: Chave de Acesso inválida (Código UF inválido)";
                motivos[615] = "Rejeição: Chave de Acesso inválida (Ano menor que 06 ou Ano maior que Ano corrente)";
                motivos[616] = "Rejeição: Chave de Acesso inválida (Mês menor que 1 ou Mês maior que 12)";
                motivos[617] = "Rejeição: Chave de Acesso inválida (CNPJ zerado ou dígito inválido)";
                motivos[618] = "Rejeição: Chave de Acesso inválida (modelo diferente de 55 e 65)";
                motivos[619] = "Rejeição: Chave de Acesso inválida (número NF = 0)";
                motivos[620] = "Rejeição: Chave de Acesso difere da existente em BD";
                motivos[621] = "Rejeição: CPF Emitente não cadastrado";
                motivos[622] = "Rejeição: IE emitente não vinculada ao CPF";
                motivos[623] = "Rejeição: CPF Destinatário não cadastrado";
                motivos[624] = "Rejeição: IE Destinatário não vinculada ao CPF";
                motivos[625] = "Rejeição: Inscrição SUFRAMA deve ser informada na venda com isenção para ZFM";
                motivos[626] = "Rejeição: CFOP de operação isenta para ZFM diferente do previsto";
                motivos[627] = "Rejeição: O valor do ICMS desonerado deve ser informado";
                motivos[628] = "Rejeição: Total da NF superior ao valor limite estabelecido pela SEFAZ [Limite]";
                motivos[629] = "Rejeição: Valor do Produto difere do produto Valor Unitário de Comercialização e Quantidade Comercial";
                motivos[630] = "Rejeição: Valor do Produto difere do produto Valor Unitário de Tributação e Quantidade Tributável";
                motivos[631] = "Rejeição: CNPJ-Base do Destinatário difere do CNPJ-Base do Certificado Digital";
                motivos[632] = "Rejeição: Solicitação fora de prazo, a NF-e não está mais disponível para download";
                motivos[633] = "Rejeição: NF-e indisponível para download devido a ausência de Manifestação do Destinatário";
                motivos[634] = "Rejeição: Destinatário da NF-e não tem o mesmo CNPJ raiz do solicitante do download";
                motivos[635] = "Rejeição: NF-e com mesmo número e série já transmitida e aguardando processamento";
                // The backslash-escaped quotes here and in 651 put straight double-quote
                // characters into the value; the backslashes are not stored. Keys 652 and 659 are
                // missing, so not every code between 650 and 663 is present.
                motivos[650] = "Rejeição: Evento de \"Ciência da Emissão\" para NF-e Cancelada ou Denegada";
                motivos[651] = "Rejeição: Evento de \"Desconhecimento da Operação\" para NF-e Cancelada ou Denegada";
                motivos[653] = "Rejeição: NF-e Cancelada, arquivo indisponível para download";
                motivos[654] = "Rejeição: NF-e Denegada, arquivo indisponível para download";
                motivos[655] = "Rejeição: Evento de Ciência da Emissão informado após a manifestação final do destinatário";
                motivos[656] = "Rejeição: Consumo Indevido";
                motivos[657] = "Rejeição: Código do Órgão diverge do órgão autorizador";
                motivos[658] = "Rejeição: UF do destinatário da Chave de Acesso diverge da UF autorizadora";
                motivos[660] = "Rejeição: CFOP de Combustível e não informado grupo de combustível da NF-e";
                motivos[661] = "Rejeição: NF-e já existente para o número do EPEC informado";
                motivos[662] = "Rejeição: Numeração do EPEC está inutilizada na Base de Dados da SEFAZ";
                motivos[663] = "Rejeição: Alíquota do ICMS com valor superior a 4 por cento na operação de saída interestadual com produtos importados";
                // After 663 the table resumes at this key, so 664 to 677 have no entry. Keys 678
                // to 691 then run without gaps.
                motivos[678] = "Rejeição: NF referenciada com UF diferente da NF-e complementar";
                motivos[679] = "Rejeição: Modelo da NF-e referenciada diferente de 55";
                motivos[680] = "Rejeição: Duplicidade de NF-e referenciada (Chave de Acesso referenciada mais de uma vez)";
                motivos[681] = "Rejeição: Duplicidade de NF Modelo 1 referenciada (CNPJ, Modelo, Série e Número)";
                motivos[682] = "Rejeição: Duplicidade de NF de Produtor referenciada (IE, Modelo, Série e Número)";
                motivos[683] = "Rejeição: Modelo do CT-e referenciado diferente de 57";
                motivos[684] = "Rejeição: Duplicidade de Cupom Fiscal referenciado (Modelo, Número de Ordem e COO)";
                motivos[685] = "Rejeição: Total do Valor Aproximado dos Tributos difere do somatório dos itens";
                motivos[686] = "Rejeição: NF Complementar referencia uma NF-e cancelada";
                motivos[687] = "Rejeição: NF Complementar referencia uma NF-e denegada";
                motivos[688] = "Rejeição: NF referenciada de Produtor com IE inexistente [nRef: xxx]";
                motivos[689] = "Rejeição: NF referenciada de Produtor com IE não vinculada ao CNPJ/CPF informado [nRef: xxx]";
                motivos[690] = "Rejeição: Pedido de Cancelamento para NF-e com CT-e";
                motivos[691] = "Rejeição: Chave de Acesso da NF-e diverge da Chave de Acesso do EPEC";
                // Keys 692 to 699 are missing, and 700 starts the largest stretch of 7xx codes.
                // Between 700 and 796 the only missing numbers are 722, 744, 747 and 761.
                motivos[700] = "Rejeição: Mensagem de Lote versão 3.xx. Enviar para o Web Service nfeAutorizacao";
                motivos[701] = "Rejeição: NF-e não pode utilizar a versão 3.00";
                motivos[702] = "Rejeição: NFC-e não é aceita pela UF do Emitente";
                motivos[703] = "Rejeição: Data-Hora de Emissão posterior ao horário de recebimento";
                motivos[704] = "Rejeição: NFC-e com Data-Hora de emissão atrasada";
                motivos[705] = "Rejeição: NFC-e com data de entrada/saída";
                motivos[706] = "Rejeição: NFC-e para operação de entrada";
                motivos[707] = "Rejeição: NFC-e para operação interestadual ou com o exterior";
                motivos[708] = "Rejeição: NFC-e não pode referenciar documento fiscal";
                motivos[709] = "Rejeição: NFC-e com formato de DANFE inválido";
                motivos[710] = "Rejeição: NF-e com formato de DANFE inválido";
                motivos[711] = "Rejeição: NF-e com contingência off-line";
                motivos[712] = "Rejeição: NFC-e com contingência off-line para a UF";
                motivos[713] = "Rejeição: Tipo de Emissão diferente de 6 ou 7 para contingência da SVC acessada";
                motivos[714] = "Rejeição: NFC-e com contingência DPEC inexistente";
                motivos[715] = "Rejeição: NFC-e com finalidade inválida";
                motivos[716] = "Rejeição: NFC-e em operação não destinada a consumidor final";
                motivos[717] = "Rejeição: NFC-e em operação não presencial";
                motivos[718] = "Rejeição: NFC-e não deve informar IE de Substituto Tributário";
                motivos[719] = "Rejeição: NF-e sem a identificação do destinatário";
                motivos[720] = "Rejeição: Na operação com Exterior deve ser informada tag idEstrangeiro";
                motivos[721] = "Rejeição: Operação interestadual deve informar CNPJ ou CPF.";
                motivos[723] = "Rejeição: Operação interna com idEstrangeiro informado deve ser para consumidor final";
                motivos[724] = "Rejeição: NF-e sem o nome do destinatário";
                motivos[725] = "Rejeição: NFC-e com CFOP inválido";
                motivos[726] = "Rejeição: NF-e sem a informação de endereço do destinatário";
                motivos[727] = "Rejeição: Operação com Exterior e UF diferente de EX";
                motivos[728] = "Rejeição: NF-e sem informação da IE do destinatário";
                motivos[729] = "Rejeição: NFC-e com informação da IE do destinatário";
                motivos[730] = "Rejeição: NFC-e com Inscrição Suframa";
                motivos[731] = "Rejeição: CFOP de operação com Exterior e idDest <> 3";
                motivos[732] = "Rejeição: CFOP de operação interestadual e idDest <> 2";
                motivos[733] = "Rejeição: CFOP de operação interna e idDest <> 1";
                motivos[734] = "Rejeição: NFC-e com Unidade de Comercialização inválida";
                motivos[735] = "Rejeição: NFC-e com Unidade de Tributação inválida";
                motivos[736] = "Rejeição: NFC-e com grupo de Veículos novos";
                motivos[737] = "Rejeição: NFC-e com grupo de Medicamentos";
                motivos[738] = "Rejeição: NFC-e com grupo de Armamentos";
                motivos[739] = "Rejeição: NFC-e com grupo de Combustível";
                motivos[740] = "Rejeição: NFC-e com CST 51-Diferimento";
                motivos[741] = "Rejeição: NFC-e com Partilha de ICMS entre UF";
                motivos[742] = "Rejeição: NFC-e com grupo do IPI";
                motivos[743] = "Rejeição: NFC-e com grupo do II";
                motivos[745] = "Rejeição: NF-e sem grupo do PIS";
                motivos[746] = "Rejeição: NFC-e com grupo do PIS-ST";
                motivos[748] = "Rejeição: NF-e sem grupo da COFINS";
                motivos[749] = "Rejeição: NFC-e com grupo da COFINS-ST";
                // Keys 750 to 752 end in a "[Limite]" segment, as do 628 and 780. Nothing here
                // fills that segment, so the returned string shows it exactly as written.
                motivos[750] = "Rejeição: NFC-e com valor total superior ao permitido para destinatário não identificado (Código) [Limite]";
                motivos[751] = "Rejeição: NFC-e com valor total superior ao permitido para destinatário não identificado (Nome) [Limite]";
                motivos[752] = "Rejeição: NFC-e com valor total superior ao permitido para destinatário não identificado (Endereço) [Limite]";
                motivos[753] = "Rejeição: NFC-e com Frete";
                motivos[754] = "Rejeição: NFC-e com dados do Transportador";
                motivos[755] = "Rejeição: NFC-e com dados de Retenção do ICMS no Transporte";
                motivos[756] = "Rejeição: NFC-e com dados do veículo de Transporte";
                motivos[757] = "Rejeição: NFC-e com dados de Reboque do veículo de Transporte";
                motivos[758] = "Rejeição: NFC-e com dados do Vagão de Transporte";
                motivos[759] = "Rejeição: NFC-e com dados da Balsa de Transporte";
                motivos[760] = "Rejeição: NFC-e com dados de cobrança (Fatura, Duplicata)";
                motivos[762] = "Rejeição: NFC-e com dados de compras (Empenho, Pedido, Contrato)";
                motivos[763] = "Rejeição: NFC-e com dados de aquisição de Cana";
                motivos[764] = "Rejeição: Solicitada resposta síncrona para Lote com mais de uma NF-e (indSinc=1)";
                motivos[765] = "Rejeição: Lote só poderá conter NF-e ou NFC-e";
                motivos[766] = "Rejeição: NFC-e com CST 50-Suspensão";
                motivos[767] = "Rejeição: NFC-e com somatório dos pagamentos diferente do total da Nota Fiscal";
                motivos[768] = "Rejeição: NF-e não deve possuir o grupo de Formas de Pagamento";
                motivos[769] = "Rejeição: A critério da UF NFC-e deve possuir o grupo de Formas de Pagamento";
                motivos[770] = "Rejeição: NFC-e autorizada há mais de 24 horas.";
                motivos[771] = "Rejeição: Operação Interestadual e UF de destino com EX";
                motivos[772] = "Rejeição: Operação Interestadual e UF de destino igual à UF do emitente";
                motivos[773] = "Rejeição: Operação Interna e UF de destino difere da UF do emitente";
                motivos[774] = "Rejeição: NFC-e com indicador de item não participante do total";
                motivos[775] = "Rejeição: Modelo da NFC-e diferente de 65";
                motivos[776] = "Rejeição: Solicitada resposta síncrona para UF que não disponibiliza este atendimento (indSinc=1)";
                motivos[777] = "Rejeição: Obrigatória a informação do NCM completo";
                motivos[778] = "Rejeição: Informado NCM inexistente";
                motivos[779] = "Rejeição: NFC-e com NCM incompatível";
                motivos[780] = "Rejeição: Total da NFC-e superior ao valor limite estabelecido pela SEFAZ [Limite]";
                // This entry parallels 203, with NFC-e in place of NF-e, and 782/783 follow the
                // same pattern for SCAN and SVC. Callers that branch on document model must choose
                // the code themselves; the table stores the two variants as separate, unrelated
                // entries.
                motivos[781] = "Rejeição: Emissor não habilitado para emissão da NFC-e";
                motivos[782] = "Rejeição: NFC-e não é autorizada pelo SCAN";
                motivos[783] = "Rejeição: NFC-e não é autorizada pela SVC";
                motivos[784] = "Rejeição: NFC-e não permite o evento de Carta de Correção";
                motivos[785] = "Rejeição: NFC-e com entrega a domicílio não permitida pela UF";
                motivos[786] = "Rejeição: NFC-e de entrega a domicílio sem dados do Transportador";
                motivos[787] = "Rejeição: NFC-e de entrega a domicílio sem a identificação do destinatário";
                motivos[788] = "Rejeição: NFC-e de entrega a domicílio sem o endereço do destinatário";
                motivos[789] = "Rejeição: NFC-e para destinatário contribuinte de ICMS";
                motivos[790] = "Rejeição: Operação com Exterior para destinatário Contribuinte de ICMS";
                motivos[791] = "Rejeição: NF-e com indicação de destinatário isento de IE, com a informação da IE do destinatário";
                motivos[792] = "Rejeição: Informada a IE do destinatário para operação com destinatário no Exterior";
                motivos[793] = "Rejeição: Informado Capítulo do NCM inexistente";
                motivos[794] = "Rejeição: NF-e com indicativo de NFC-e com entrega a domicílio";
                motivos[795] = "Rejeição: Total do ICMS desonerado difere do somatório dos itens";
                motivos[796] = "Rejeição: Empresa sem Chave de Segurança para o QR-Code";
                // Key 999 is the highest entry and stands alone after 796, so codes 797 to 998
                // have no entry. Its text asks for the error message captured when an exception
                // was handled, but only this fixed sentence is stored. A caller reporting an error
                // under 999 has to append the exception message itself.
                motivos[999] = "Rejeição: Erro não catalogado (informar a mensagem de erro capturado no tratamento da exceção)";
                // The local instance is returned directly, without a read-only wrapper, so the
                // caller receives a writable Dictionary and may add, change or remove entries.
                // Those edits affect only that caller's copy, and the next read of the property
                // rebuilds the table from these assignments.
                return motivos;
            }
        }
    }
}

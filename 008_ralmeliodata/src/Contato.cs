/*
 * Maps contact records between the database and entities.Contato objects. GetQuery supplies a
 * derived table over CContato, limited to the IDs that dbo.GetItem returns for the current
 * Credentials. QueryAll starts from the inherited Query and wraps it with keyword and filter
 * clauses, then GetAll and Count run the SQL. ConvertData turns each flat row, whose column names
 * are dotted paths, into a nested contact graph. Saves and deletes run no SQL here:
 * BuildSaveCommand and BuildDeleteCommand add fragments to the shared CommandBuilder for the
 * contact table plus Customer, Seller, Supplier and Address, while password reads and writes run
 * at once through Command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralmelio.entities;

namespace ralmelio.data
{
    /// <summary>
    /// Data access for contacts, built on BaseObject with Classe.Default.Contato as its class.
    /// Besides the contact row it writes the customer, seller and supplier rows that share the
    /// contact's ID, and it forwards address calls to an Endereco instance.
    /// </summary>
    public class Contato : BaseObject<entities.Contato>
    {
        /// <summary>
        /// Helper that handles the address methods near the end of the class. It is created in both
        /// constructors from the CommandBuilder and SyncTaskProvider the base holds, so its work
        /// goes through the same builder as this contact.
        /// </summary>
        private readonly Endereco _endereco;

        /// <summary>
        /// The base call runs first, so CommandBuilder and SyncTaskProvider already hold the passed
        /// instances when the address helper is built from them.
        /// </summary>
        public Contato(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider)
            : base(commandBuilder, syncTaskProvider, Classe.Default.Contato)
        {
            _endereco = new Endereco(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Uses the base constructor that takes only the class, then builds the address helper from
        /// whatever CommandBuilder and SyncTaskProvider that base constructor set up.
        /// </summary>
        public Contato()
            : base(Classe.Default.Contato)
        {
            _endereco = new Endereco(CommandBuilder, SyncTaskProvider);
        }

        /// <summary>
        /// Returns the SQL inside parentheses, so callers can embed it as a derived table, as
        /// QueryAll and Count do.
        /// </summary>
        protected override string GetQuery()
        {
            // The join with dbo.GetItem keeps only CContato rows whose ID the function returns for
            // Credentials. Credentials is formatted straight into the SQL text.
            return
                string.Format(
                    @"
                (select a.*
                    from [CContato] a 
                        join dbo.GetItem('{0}') ai on a.ID = ai.ID)
                ", Credentials);
        }

        /// <summary>
        /// Builds one entity per row from the reader output. Each row is a dictionary keyed by
        /// column name, where a dotted name such as "EnderecoCobranca.Cidade.Nome" fills the
        /// matching nested object.
        /// </summary>
        protected override List<entities.Contato> ConvertData(List<Dictionary<string, object>> data)
        {
            // Every key is read with the Dictionary indexer, so a column missing from the row
            // throws KeyNotFoundException instead of yielding null. Text fields use ?.ToString()
            // and stay null for a null value. Nested objects such as Empresa, Cliente and Vendedor
            // are always created, even when all their columns are null. Enderecos starts as an
            // empty list, and Cliente.UltimoPedidoVarejo as an empty PedidoVarejo. Both password
            // fields fall back to string.Empty, so they are never null. Phone parts and
            // Vendedor.Filial.CodigoLoja are read with ToString() and no null check, so they need
            // a non-null value. Trailing whitespace is trimmed from the phone parts.
            var result =
                data.Select(item => new entities.Contato
                    {
                        ID = item["ID"].ToGuid(),
                        Codigo = item["Codigo"]?.ToString(),
                        Nome = item["Nome"]?.ToString(),
                        Descricao = item["Descricao"]?.ToString(),
                        Ativo = item["Ativo"].ToBoolean(),
                        CriadoEm = item["CriadoEm"].ToDateTime(),
                        Aniversario = item["CadastradoEm"]?.ToDateTime(),
                        CriadoPor = new entities.Usuario {ID = item["CriadoPor.ID"].ToGuid()},
                        ModificadoEm = item["ModificadoEm"].ToDateTime(),
                        ModificadoPor = new entities.Usuario {ID = item["ModificadoPor.ID"].ToGuid()},
                        NomeCompleto = item["NomeCompleto"]?.ToString(),
                        CPF = item["CPF"]?.ToString(),
                        IndicaEmpresa = item["IndicaEmpresa"]?.ToBoolean(),
                        Cargo = item["Cargo"]?.ToString(),
                        Conjuge = item["Conjuge"]?.ToString(),
                        Departamento = item["Departamento"]?.ToString(),
                        OrigemCadastro = item["OrigemCadastro"]?.ToString(),
                        Nascimento = item["Nascimento"].ToDateTimeNullable(),
                        EstadoCivil = item["EstadoCivil"].ToEnumNullable<entities.ContatoEstadoCivil>(),
                        Funcao = item["Funcao"].ToEnumNullable<entities.ContatoFuncao>(),
                        Genero = item["Genero"].ToEnumNullable<entities.ContatoGenero>(),
                        Assistente =
                            new entities.ContatoComercial
                            {
                                Nome = item["Assistente.Nome"]?.ToString(),
                                Telefone =
                                    new entities.Telefone
                                    {
                                        DDD = item["Assistente.Telefone.DDD"]?.ToString(),
                                        Numero = item["Assistente.Telefone.Numero"]?.ToString()
                                    }
                            },
                        Gerente = new entities.ContatoComercial
                        {
                            Nome = item["Gerente.Nome"]?.ToString(),
                            Telefone =
                                new entities.Telefone
                                {
                                    DDD = item["Gerente.Telefone.DDD"]?.ToString(),
                                    Numero = item["Gerente.Telefone.Numero"]?.ToString()
                                }
                        },
                        Email = item["Email"]?.ToString(),
                        Empresa =
                            new entities.Empresa
                            {
                                ID = item["Empresa.ID"].ToGuid(),
                                Codigo = item["Empresa.Codigo"]?.ToString(),
                                Nome = item["Empresa.Nome"]?.ToString(),
                                Descricao = item["Empresa.Descricao"]?.ToString(),
                                RazaoSocial = item["Empresa.RazaoSocial"]?.ToString(),
                                CNPJ = item["Empresa.CNPJ"]?.ToString(),
                                InscricaoEstadual = item["Empresa.InscricaoEstadual"]?.ToString()
                            },
                        EnderecoCobranca =
                            new entities.Endereco
                            {
                                ID = item["EnderecoCobranca.ID"].ToGuid(),
                                Tipo = item["EnderecoCobranca.Tipo"].ToEnum(entities.EnderecoTipo.Cobranca),
                                Nome = item["EnderecoCobranca.Nome"]?.ToString(),
                                Linha1 = item["EnderecoCobranca.Linha1"]?.ToString(),
                                Linha2 = item["EnderecoCobranca.Linha2"]?.ToString(),
                                Linha3 = item["EnderecoCobranca.Linha3"]?.ToString(),
                                Bairro = item["EnderecoCobranca.Bairro"]?.ToString(),
                                Cep = item["EnderecoCobranca.CEP"]?.ToString(),
                                Cidade =
                                    new entities.Cidade
                                    {
                                        Nome = item["EnderecoCobranca.Cidade.Nome"]?.ToString(),
                                        CodigoIBGE = item["EnderecoCobranca.Cidade.CodigoIBGE"]?.ToString()
                                    },
                                Estado =
                                    new entities.Estado
                                    {
                                        Nome = item["EnderecoCobranca.Estado.Nome"]?.ToString(),
                                        Sigla = item["EnderecoCobranca.Estado.Nome"]?.ToString(),
                                        CodigoIBGE = item["EnderecoCobranca.Estado.CodigoIBGE"]?.ToString()
                                    },
                                Latitude = item["EnderecoCobranca.Latitude"].ToDouble(),
                                Longitude = item["EnderecoCobranca.Longitude"].ToDouble(),
                                Pais = item["EnderecoCobranca.Pais"]?.ToString()
                            },
                        EnderecoEntrega =
                            new entities.Endereco
                            {
                                ID = item["EnderecoEntrega.ID"].ToGuid(),
                                Tipo = item["EnderecoEntrega.Tipo"].ToEnum(entities.EnderecoTipo.Cobranca),
                                Nome = item["EnderecoEntrega.Nome"]?.ToString(),
                                Linha1 = item["EnderecoEntrega.Linha1"]?.ToString(),
                                Linha2 = item["EnderecoEntrega.Linha2"]?.ToString(),
                                Linha3 = item["EnderecoEntrega.Linha3"]?.ToString(),
                                Bairro = item["EnderecoEntrega.Bairro"]?.ToString(),
                                Cep = item["EnderecoEntrega.CEP"]?.ToString(),
                                Cidade =
                                    new entities.Cidade
                                    {
                                        Nome = item["EnderecoEntrega.Cidade.Nome"]?.ToString(),
                                        CodigoIBGE = item["EnderecoEntrega.Cidade.CodigoIBGE"]?.ToString()
                                    },
                                Estado =
                                    new entities.Estado
                                    {
                                        Nome = item["EnderecoEntrega.Estado.Nome"]?.ToString(),
                                        Sigla = item["EnderecoEntrega.Estado.Nome"]?.ToString(),
                                        CodigoIBGE = item["EnderecoEntrega.Estado.CodigoIBGE"]?.ToString()
                                    },
                                Latitude = item["EnderecoEntrega.Latitude"].ToDouble(),
                                Longitude = item["EnderecoEntrega.Longitude"].ToDouble(),
                                Pais = item["EnderecoEntrega.Pais"]?.ToString()
                            },
                        Enderecos = new List<entities.Endereco>(),
                        RG = item["RG"]?.ToString(),
                        IndicaCliente = item["IndicaCliente"].ToBoolean(),
                        IndicaFornecedor = item["IndicaFornecedor"].ToBoolean(),
                        IndicaVendedor = item["IndicaVendedor"].ToBoolean(),
                        Telefones = new entities.ContatoTelefone
                        {
                            Celular =
                                new entities.Telefone
                                {
                                    DDD = (item["Telefones.Celular.DDD"]).ToString().TrimEnd(),
                                    Numero = (item["Telefones.Celular.Numero"]).ToString().TrimEnd()
                                },
                            Comercial =
                                new entities.Telefone
                                {
                                    DDD = (item["Telefones.Comercial.DDD"]).ToString().TrimEnd(),
                                    Numero = (item["Telefones.Comercial.Numero"]).ToString().TrimEnd()
                                },
                            Outro =
                                new entities.Telefone
                                {
                                    DDD = (item["Telefones.Outro.DDD"]).ToString().TrimEnd(),
                                    Numero = (item["Telefones.Outro.Numero"]).ToString().TrimEnd()
                                },
                            Residencial =
                                new entities.Telefone
                                {
                                    DDD = (item["Telefones.Residencial.DDD"]).ToString().TrimEnd(),
                                    Numero = (item["Telefones.Residencial.Numero"]).ToString().TrimEnd()
                                },
                            Fax =
                                new entities.Telefone
                                {
                                    DDD = (item["Telefones.Fax.DDD"]).ToString().TrimEnd(),
                                    Numero = (item["Telefones.Fax.Numero"]).ToString().TrimEnd()
                                }
                        },
                        WebSite = item["WebSite"]?.ToString(),
                        Cliente = new entities.Cliente
                        {
                            Ativo = item["Cliente.Ativo"].ToBoolean(),
                            BloqueioComercial = new entities.ClienteBloqueio
                            {
                                BloqueadoEm =
                                    item["Cliente.BloqueioComercial.BloqueadoEm"].ToDateTimeNullable(),
                                PossuiBloqueio =
                                    item["Cliente.BloqueioComercial.PossuiBloqueio"].ToBoolean()
                            },
                            BloqueioExpedicao = new entities.ClienteBloqueio
                            {
                                BloqueadoEm =
                                    item["Cliente.BloqueioExpedicao.BloqueadoEm"].ToDateTimeNullable(),
                                PossuiBloqueio =
                                    item["Cliente.BloqueioExpedicao.PossuiBloqueio"].ToBoolean()
                            },
                            BloqueioFaturamento = new entities.ClienteBloqueio
                            {
                                BloqueadoEm =
                                    item["Cliente.BloqueioFaturamento.BloqueadoEm"].ToDateTimeNullable(),
                                PossuiBloqueio = item["Cliente.BloqueioFaturamento.PossuiBloqueio"].ToBoolean()
                            },
                            CondicaoPagamento =
                                new entities.CondicaoPagamento
                                {
                                    ID = item["Cliente.CondicaoPagamento.ID"].ToGuid(),
                                    Codigo = item["Cliente.CondicaoPagamento.Codigo"]?.ToString(),
                                    Nome = item["Cliente.CondicaoPagamento.Nome"]?.ToString()
                                },
                            Loja =
                                new entities.Filial
                                {
                                    Empresa =
                                        new entities.Empresa
                                        {
                                            ID = item["Cliente.Filial.ID"].ToGuid(),
                                            Codigo = item["Cliente.Filial.Codigo"]?.ToString(),
                                            Nome = item["Cliente.Filial.Nome"]?.ToString()
                                        }
                                },
                            NomeUsuario = item["Cliente.NomeUsuario"]?.ToString(),
                            PercentualDesconto = item["Cliente.PercentualDesconto"].ToDouble(),
                            PercentualDesconto1 = item["Cliente.PercentualDesconto1"].ToDouble(),
                            PercentualDesconto2 = item["Cliente.PercentualDesconto2"].ToDouble(),
                            PercentualDesconto3 = item["Cliente.PercentualDesconto3"].ToDouble(),
                            PercentualDesconto4 = item["Cliente.PercentualDesconto4"].ToDouble(),
                            SemCredito = item["Cliente.SemCredito"].ToBoolean(),
                            Senha = item["Cliente.Senha"]?.ToString() ?? string.Empty,
                            TabelaPreco =
                                new entities.TabelaPreco
                                {
                                    ID = item["Cliente.TabelaPreco.ID"].ToGuid(),
                                    Codigo = item["Cliente.TabelaPreco.Codigo"]?.ToString(),
                                    Nome = item["Cliente.TabelaPreco.Nome"]?.ToString()
                                },
                            Transportadora =
                                new entities.Transportadora
                                {
                                    Empresa =
                                        new entities.Empresa
                                        {
                                            ID = item["Cliente.Transportadora.ID"].ToGuid(),
                                            Codigo = item["Cliente.Transportadora.Codigo"]?.ToString(),
                                            Nome = item["Cliente.Transportadora.Nome"]?.ToString()
                                        }
                                },
                            Tipo =
                                new entities.TipoCliente
                                {
                                    ID = item["Cliente.TipoCliente.ID"].ToGuid(),
                                    Codigo = item["Cliente.TipoCliente.Codigo"]?.ToString(),
                                    Nome = item["Cliente.TipoCliente.Nome"]?.ToString()
                                },
                            ValorLimiteCredito = item["Cliente.ValorLimiteCredito"].ToDecimalNullable(),
                            Vendedor =
                                new entities.Vendedor
                                {
                                    Contato =
                                        new entities.Contato
                                        {
                                            ID = item["Cliente.Vendedor.ID"].ToGuid(),
                                            Codigo = item["Cliente.Vendedor.Codigo"]?.ToString(),
                                            Nome = item["Cliente.Vendedor.Nome"]?.ToString()
                                        }
                                },
                            UltimoPedidoVarejo = new entities.PedidoVarejo()
                        },
                        Fornecedor = new entities.Fornecedor
                        {
                            Ativo = item["Fornecedor.Ativo"].ToBoolean(),
                            BloqueioComercial = new entities.FornecedorBloqueio
                            {
                                PossuiBloqueio = item["Fornecedor.BloqueioComercial.PossuiBloqueio"].ToBoolean(),
                                BloqueadoEm = item["Fornecedor.BloqueioComercial.BloqueadoEm"].ToDateTimeNullable()
                            }
                        },
                        Vendedor = new entities.Vendedor
                        {
                            Ativo = item["Vendedor.Ativo"].ToBoolean(),
                            Filial =
                                new entities.Filial
                                {
                                    Empresa =
                                        new entities.Empresa
                                        {
                                            ID = item["Vendedor.Filial.Empresa.ID"].ToGuid(),
                                            Codigo = item["Vendedor.Filial.Empresa.Codigo"]?.ToString(),
                                            Nome = item["Vendedor.Filial.Empresa.Nome"]?.ToString()
                                        },
                                    CodigoLoja = item["Vendedor.Filial.CodigoLoja"].ToString()
                                },
                            PercentualComissao = item["Vendedor.PercentualComissao"].ToDouble(),
                            Senha = item["Vendedor.Senha"]?.ToString() ?? string.Empty,
                            PossuiAcessoGerencial = item["Vendedor.PossuiAcessoGerencial"].ToBoolean(),
                            IndicaCaixa = item["Vendedor.IndicaCaixa"].ToBoolean(),
                            IndicaGerente = item["Vendedor.IndicaGerente"].ToBoolean()
                        }
                    })
                    .ToList();

            // ToList has already run the whole projection, so any conversion error surfaces inside
            // this method, not later when the list is read.
            return result;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a SQL string literal. For
        /// example, O'Neil becomes O''Neil. A null value returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Builds the SELECT used by GetAll and Count. Each active condition is added to where with
        /// a leading " and ". If any were added, the inherited Query is wrapped as a derived table
        /// named sw and filtered. With no keywords and a null or empty filter, Query comes back
        /// unchanged.
        /// </summary>
        public string QueryAll(string chaves, entities.Contato filtro)
        {
            var query = Query;

            var where = string.Empty;

            // The keyword search joins many columns into one string and matches it with LIKE
            // against the processed keyword text. Codigo and Nome are not wrapped in coalesce.
            // Under SQL Server's usual null concatenation rules, a row with a null Codigo or Nome
            // yields a null string and never matches.
            if (!string.IsNullOrWhiteSpace(chaves))
                where +=
                    $" and (Codigo + Nome + coalesce(Descricao, '') + coalesce(NomeCompleto, '') + coalesce(CPF, '') + coalesce(RG, '') + coalesce([Telefones.Comercial.Numero], '') + coalesce([Telefones.Celular.Numero], '') + coalesce([Email], '') + coalesce([EnderecoCobranca.Nome], '') + coalesce([EnderecoCobranca.Linha1], '') + coalesce([EnderecoCobranca.Linha2], '') + coalesce([EnderecoCobranca.Estado.Nome], '') + coalesce([EnderecoCobranca.Cidade.Nome], '') + coalesce([Empresa.Codigo], '') + coalesce([Empresa.Nome], '') + coalesce([Empresa.Descricao], '') + coalesce([Empresa.RazaoSocial], '') + coalesce([Empresa.CNPJ], '') + coalesce([Empresa.InscricaoEstadual], '') like '{EscapeSql(chaves.ToSqlSearchKey())}')";

            // A null filter adds no clauses, so only the keyword search, if any, applies.
            if (filtro != null)
            {
                // ToNullIfEmpty makes Guid.Empty count as no ID, so a default filter does not
                // restrict by ID.
                if (filtro.ID.ToNullIfEmpty() != null)
                    where += $" and ID = '{filtro.ID}'";
                // A bool renders as 'True' or 'False' in this literal. SQL Server converts those
                // strings to bit 1 or 0 when comparing.
                if (filtro.Ativo != null)
                    where += $" and Ativo = '{filtro.Ativo.Value}'";
                // The CPF clause matches both stored forms, the masked one and the plain digits.
                if (!string.IsNullOrWhiteSpace(filtro.CPF))
                {
                    // Strips non-digits, parses the rest as an unsigned number and formats it with
                    // the mask, overwriting the caller's filtro.CPF. For example, "012.345.678-90"
                    // becomes digits "01234567890", then 1234567890, then "012.345.678-90" again,
                    // because the mask zero-pads. The second comparison strips the mask again to
                    // get "01234567890". If no digits are left, Convert.ToUInt64 throws
                    // FormatException.
                    filtro.CPF = Convert.ToUInt64(System.Text.RegularExpressions.Regex.Replace(filtro.CPF,
                        @"[^\d]", "")).ToString(@"000\.000\.000\-00");
                    where +=
                        $" and (CPF = '{filtro.CPF}' or CPF = '{System.Text.RegularExpressions.Regex.Replace(filtro.CPF, @"[^\d]", "")}')";
                }
                // Unlike Ativo, these three flags are written as '1' or '0'.
                if (filtro.IndicaCliente != null)
                    where += $" and IndicaCliente = '{(filtro.IndicaCliente.Value ? 1 : 0)}'";
                if (filtro.IndicaFornecedor != null)
                    where += $" and indicaFornecedor = '{(filtro.IndicaFornecedor.Value ? 1 : 0)}'";
                if (filtro.IndicaVendedor != null)
                    where += $" and indicaVendedor = '{(filtro.IndicaVendedor.Value ? 1 : 0)}'";
                // Codigo must match exactly, while Empresa.Codigo below is a prefix match.
                if (!string.IsNullOrWhiteSpace(filtro.Codigo)) where += $" and Codigo = '{EscapeSql(filtro.Codigo)}'";
                // An Empresa with only defaults adds nothing: a Guid.Empty ID and blank text
                // fields are all skipped.
                if (filtro.Empresa != null)
                {
                    if (filtro.Empresa.ID != Guid.Empty)
                        where += $" and [Empresa.ID] = '{filtro.Empresa.ID}'";
                    // A trailing % makes this a prefix match. For example, "AB" becomes like
                    // 'AB%'.
                    if (!string.IsNullOrWhiteSpace(filtro.Empresa.Codigo))
                        where += $" and [Empresa.Codigo] like '{EscapeSql(filtro.Empresa.Codigo)}%'";
                    if (!string.IsNullOrWhiteSpace(filtro.Empresa.Nome))
                        where += $" and [Empresa.Nome] like '{EscapeSql(filtro.Empresa.Nome.ToSqlSearchKey())}'";
                    if (!string.IsNullOrWhiteSpace(filtro.Empresa.RazaoSocial))
                        where += $" and [Empresa.RazaoSocial] like '{EscapeSql(filtro.Empresa.RazaoSocial.ToSqlSearchKey())}'";
                    // Matches the CNPJ as typed or with dots, slashes and dashes removed. For
                    // example, "11.222.333/0001-44" also tries "11222333000144".
                    if (!string.IsNullOrWhiteSpace(filtro.Empresa.CNPJ))
                        where +=
                            $" and ([Empresa.CNPJ] = '{EscapeSql(filtro.Empresa.CNPJ)}' or [Empresa.CNPJ] = '{EscapeSql(filtro.Empresa.CNPJ.Replace(".", "").Replace("/", "").Replace("-", ""))}')";
                    // Same two-form match as the CNPJ clause, removing the same separators from
                    // the state registration.
                    if (!string.IsNullOrWhiteSpace(filtro.Empresa.InscricaoEstadual))
                        where +=
                            $" and ([Empresa.InscricaoEstadual] = '{EscapeSql(filtro.Empresa.InscricaoEstadual)}' or [Empresa.InscricaoEstadual] = '{EscapeSql(filtro.Empresa.InscricaoEstadual.Replace(".", "").Replace("/", "").Replace("-", ""))}')";
                }
            }

            // Every clause starts with " and ", which is five characters, so Substring(5) drops
            // the first connector. For example, " and ID = 'x' and Ativo = 'True'" becomes "ID =
            // 'x' and Ativo = 'True'".
            if (!string.IsNullOrWhiteSpace(where))
                query = $"select * from ({query}) as sw where {where.Substring(5)}";

            return query;
        }

        /// <summary>
        /// Runs the base paging with "ModificadoEm desc" given to ToDefault as the fallback sort
        /// when the caller passes none.
        /// </summary>
        public override List<entities.Contato> GetAll(string sortExpression, int skip, int take)
        {
            var result = base.GetAll(sortExpression.ToDefault("ModificadoEm desc"), skip, take);
            return result;
        }

        /// <summary>
        /// Runs the filtered query with no sorting or paging and converts every returned row.
        /// </summary>
        public List<entities.Contato> GetAll(string chaves, entities.Contato filtro)
        {
            string q = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(q);

            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Same filtered query as the unpaged overload, but the sort, skip and take go to
        /// ExecuteReader, again with "ModificadoEm desc" as the ToDefault fallback.
        /// </summary>
        public List<entities.Contato> GetAll(string chaves, entities.Contato filtro, string sortExpression, int skip, int take)
        {
            var q = QueryAll(chaves, filtro);

            var data = Command.ExecuteReader(q, sortExpression.ToDefault("ModificadoEm desc"), skip, take);

            var result = ConvertData(data);

            return result;
        }

        /// <summary>
        /// Counts with the same conditions as GetAll by wrapping QueryAll's SQL in a count over a
        /// derived table named sc, so paging never affects the total.
        /// </summary>
        public int Count(string chaves, entities.Contato filtro)
        {
            var q = QueryAll(chaves, filtro);
            q = $"select count(0) from ({q}) sc";

            // The scalar result is converted with ToInt32.
            var result = Command.ExecuteScalar(q).ToInt32();

            return result;
        }

        /// <summary>
        /// Reads the stored Password column for a customer straight from [Customer] with the nolock
        /// hint, outside the filtered contact query.
        /// </summary>
        public string GetSenhaCliente(Guid id)
        {
            var q = $"select a.Password from [Customer] a (nolock) where a.ID = '{id}'";

            // ToString is called on the scalar result directly.
            var result = Command.ExecuteScalar(q).ToString();

            return result;
        }

        /// <summary>
        /// Same as GetSenhaCliente, but against the [Seller] table.
        /// </summary>
        public string GetSenhaVendedor(Guid id)
        {
            var q = $"select a.Password from [Seller] a (nolock) where a.ID = '{id}'";

            var result = Command.ExecuteScalar(q).ToString();

            return result;
        }

        /// <summary>
        /// Writes the given text to [Seller].[password] at once through Command. It is not added to
        /// CommandBuilder like saves and deletes. No hashing happens here, unlike the seller
        /// password path in BuildSaveCommand.
        /// </summary>
        public void SetSenhaVendedor(Guid id, string senha)
        {
            var q = $@"
                update [Seller] set [password] = '{EscapeSql(senha)}' where ID = '{id}'
                ";

            // Runs immediately, whether or not a CommandBuilder batch is pending.
            Command.ExecuteNonQuery(q);
        }

        /// <summary>
        /// Customer counterpart of SetSenhaVendedor. The value is stored as given, with quotes
        /// doubled.
        /// </summary>
        public void SetSenhaCliente(Guid id, string senha)
        {
            var q = $@"
                update [Customer] set [password] = '{EscapeSql(senha)}' where ID = '{id}'
                ";

            Command.ExecuteNonQuery(q);
        }

        /// <summary>
        /// Adds the write fragments for one contact. The base fragments come first, then the
        /// contact table, then optional Customer, Seller and Supplier fragments keyed by the same
        /// ID, then one Address fragment per item in Enderecos. Nothing is executed here.
        /// </summary>
        public override void BuildSaveCommand(entities.Contato entity)
        {
            base.BuildSaveCommand(entity);

            // TableName and ChangeKind come from the base and choose the contact table and the
            // kind of change for its fragment.
            TableCommandFragmentGenerator tableFragment = CommandBuilder.AddTableFragment(TableName, ChangeKind);

            // The ID is added with the extra true argument, as in every fragment this method adds.
            tableFragment.DataQuery.AddColumnItem("ID", entity.ID, true);

            // Each phone pair is added only when its object is present. A null Celular, for
            // example, leaves AreaCodeMobile and MobilePhone out of the fragment entirely instead
            // of writing nulls.
            if (entity.Telefones != null)
            {
                if (entity.Telefones.Celular != null)
                {
                    tableFragment.DataQuery.AddColumnItem("AreaCodeMobile", entity.Telefones.Celular.DDD);
                    tableFragment.DataQuery.AddColumnItem("MobilePhone", entity.Telefones.Celular.Numero);
                }

                if (entity.Telefones.Comercial != null)
                {
                    tableFragment.DataQuery.AddColumnItem("AreaCode1", entity.Telefones?.Comercial?.DDD);
                    tableFragment.DataQuery.AddColumnItem("Telephone1", entity.Telefones?.Comercial?.Numero);
                }

                if (entity.Telefones.Residencial != null)
                {
                    tableFragment.DataQuery.AddColumnItem("AreaCode2", entity.Telefones?.Residencial?.DDD);
                    tableFragment.DataQuery.AddColumnItem("Telephone2", entity.Telefones?.Residencial?.Numero);
                }
                if (entity.Telefones.Outro != null)
                {
                    tableFragment.DataQuery.AddColumnItem("AreaCode3", entity.Telefones?.Outro?.DDD);
                    tableFragment.DataQuery.AddColumnItem("Telephone3", entity.Telefones?.Outro?.Numero);
                }
                if (entity.Telefones.Fax != null)
                {
                    tableFragment.DataQuery.AddColumnItem("AreaCodeFax", entity.Telefones?.Fax?.DDD);
                    tableFragment.DataQuery.AddColumnItem("Fax", entity.Telefones?.Fax?.Numero);
                }
            }

            // The manager's name is written whenever Gerente exists. Its phone columns are written
            // only when Gerente.Telefone is also present.
            if (entity.Gerente != null)
            {
                tableFragment.DataQuery.AddColumnItem("ManagerName", entity.Gerente.Nome);

                if (entity.Gerente.Telefone != null)
                {
                    tableFragment.DataQuery.AddColumnItem("ManagerAreaCode", entity.Gerente.Telefone.DDD);
                    tableFragment.DataQuery.AddColumnItem("ManagerPhone", entity.Gerente.Telefone.Numero);
                }
            }

            // Same rule for the assistant: name when Assistente exists, phone columns only with a
            // non-null Telefone.
            if (entity.Assistente != null)
            {
                tableFragment.DataQuery.AddColumnItem("AssistantName", entity.Assistente.Nome);

                if (entity.Assistente.Telefone != null)
                {
                    tableFragment.DataQuery.AddColumnItem("AssistantAreaCode", entity.Assistente.Telefone.DDD);
                    tableFragment.DataQuery.AddColumnItem("AssistantPhone", entity.Assistente.Telefone.Numero);
                }
            }

            tableFragment.DataQuery.AddColumnItem("Anniversary", entity.Aniversario);
            tableFragment.DataQuery.AddColumnItem("Email", entity.Email);
            tableFragment.DataQuery.AddColumnItem("WebSiteUrl", entity.WebSite);
            tableFragment.DataQuery.AddColumnItem("FederalIdentity", entity.CPF);
            // A null IndicaEmpresa is stored as false.
            tableFragment.DataQuery.AddColumnItem("IsCompany", entity.IndicaEmpresa ?? false);
            tableFragment.DataQuery.AddColumnItem("DocumentIdentity", entity.RG);
            tableFragment.DataQuery.AddColumnItem("Department", entity.Departamento);
            // The enum values are cast to int?, so a null enum writes null rather than 0.
            tableFragment.DataQuery.AddColumnItem("CompanyRoleCode", ((int?) entity.Funcao));
            tableFragment.DataQuery.AddColumnItem("GenderCode", ((int?) entity.Genero));
            tableFragment.DataQuery.AddColumnItem("BirthDate", entity.Nascimento);
            tableFragment.DataQuery.AddColumnItem("FamilyStatusCode", ((int?) entity.EstadoCivil));
            tableFragment.DataQuery.AddColumnItem("SpousesName", entity.Conjuge);
            tableFragment.DataQuery.AddColumnItem("Origin", entity.OrigemCadastro);
            // A role flag is true when either the role object is active or the matching Indica
            // flag is set. For example, Cliente.Ativo false with IndicaCliente true gives
            // IsCustomer true. A null Cliente and a null IndicaCliente give false.
            tableFragment.DataQuery.AddColumnItem("IsCustomer",
                (entity.Cliente?.Ativo ?? false) || (entity.IndicaCliente ?? false));
            tableFragment.DataQuery.AddColumnItem("IsSupplier",
                (entity.Fornecedor?.Ativo ?? false) || (entity.IndicaFornecedor ?? false));
            tableFragment.DataQuery.AddColumnItem("IsSeller",
                (entity.Vendedor?.Ativo ?? false) || (entity.IndicaVendedor ?? false));

            // The reference column is written only when the object exists, and ToNullIfEmpty turns
            // Guid.Empty into null.
            if (entity.Empresa != null)
                tableFragment.DataQuery.AddColumnItem("BusinessPartnerID", entity.Empresa.ID.ToNullIfEmpty());

            if (entity.EnderecoCobranca != null)
                tableFragment.DataQuery.AddColumnItem("BillToID", entity.EnderecoCobranca.ID.ToNullIfEmpty());

            if (entity.EnderecoEntrega != null)
                tableFragment.DataQuery.AddColumnItem("ShipToID", entity.EnderecoEntrega.ID.ToNullIfEmpty());

            tableFragment.DataQuery.AddColumnItem("FullName", entity.NomeCompleto);
            tableFragment.DataQuery.AddColumnItem("JobTitle", entity.Cargo);
            // The fragment is keyed on the contact's ID.
            tableFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);

            #region → Customer

            // The Customer fragment exists only when Cliente is set. GetChangeKindFor decides its
            // change kind per table from the contact ID, apart from the contact table's own
            // ChangeKind.
            if (entity.Cliente != null)
            {
                TableCommandFragmentGenerator tableCustomerFragment =
                    CommandBuilder.AddTableFragment("Customer", GetChangeKindFor("Customer", entity.ID));

                tableCustomerFragment.DataQuery.AddColumnItem("ID", entity.ID, true);
                // Commercial and billing blocks use ?., so a missing block writes false and a null
                // date.
                tableCustomerFragment.DataQuery.AddColumnItem("IsBusinessDenied",
                    entity.Cliente.BloqueioComercial?.PossuiBloqueio ?? false);
                tableCustomerFragment.DataQuery.AddColumnItem("BusinessDeniedDate",
                    entity.Cliente.BloqueioComercial?.BloqueadoEm);
                tableCustomerFragment.DataQuery.AddColumnItem("IsFinancialDenied",
                    entity.Cliente.BloqueioFaturamento?.PossuiBloqueio ?? false);
                tableCustomerFragment.DataQuery.AddColumnItem("FinancialDeniedDate",
                    entity.Cliente.BloqueioFaturamento?.BloqueadoEm);

                // The shipping block is different: when BloqueioExpedicao is null, its two columns
                // are left out.
                if (entity.Cliente.BloqueioExpedicao != null)
                {
                    tableCustomerFragment.DataQuery.AddColumnItem("IsPackingDenied",
                        entity.Cliente.BloqueioExpedicao.PossuiBloqueio ?? false);
                    tableCustomerFragment.DataQuery.AddColumnItem("PackingDeniedDate",
                        entity.Cliente.BloqueioExpedicao.BloqueadoEm);
                }

                // BusinessUnitID is written only for a non-empty store ID, so a missing or empty
                // store leaves the column out.
                if (entity.Cliente.Loja?.Empresa?.ID.ToNullIfEmpty() != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("BusinessUnitID",
                        entity.Cliente.Loja.Empresa.ID.ToNullIfEmpty());

                // For type, price table, payment term, seller and shipper, the column is added
                // whenever the object exists. An empty ID inside it then writes null.
                if (entity.Cliente.Tipo != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("CustomerTypeID",
                        entity.Cliente.Tipo.ID.ToNullIfEmpty());

                if (entity.Cliente.TabelaPreco != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("PriceTableID",
                        entity.Cliente.TabelaPreco.ID.ToNullIfEmpty());

                if (entity.Cliente.CondicaoPagamento != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("PaymentTermID",
                        entity.Cliente.CondicaoPagamento.ID.ToNullIfEmpty());

                if (entity.Cliente.Vendedor?.Contato != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("SellerID",
                        entity.Cliente.Vendedor.Contato.ID.ToNullIfEmpty());

                if (entity.Cliente.Transportadora?.Empresa != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("ShipperID",
                        entity.Cliente.Transportadora.Empresa.ID.ToNullIfEmpty());

                // Null numbers and flags become 0 or false, and a null user name becomes an empty
                // string, so these columns always get a value.
                tableCustomerFragment.DataQuery.AddColumnItem("Active", entity.Cliente.Ativo ?? false);
                tableCustomerFragment.DataQuery.AddColumnItem("DiscountRate", entity.Cliente.PercentualDesconto ?? 0);
                tableCustomerFragment.DataQuery.AddColumnItem("DiscountRate1",
                    entity.Cliente.PercentualDesconto1 ?? 0);
                tableCustomerFragment.DataQuery.AddColumnItem("DiscountRate2",
                    entity.Cliente.PercentualDesconto2 ?? 0);
                tableCustomerFragment.DataQuery.AddColumnItem("DiscountRate3",
                    entity.Cliente.PercentualDesconto3 ?? 0);
                tableCustomerFragment.DataQuery.AddColumnItem("DiscountRate4",
                    entity.Cliente.PercentualDesconto4 ?? 0);
                tableCustomerFragment.DataQuery.AddColumnItem("UserName", entity.Cliente.NomeUsuario ?? string.Empty);
                tableCustomerFragment.DataQuery.AddColumnItem("CreditLimit", entity.Cliente.ValorLimiteCredito ?? 0);
                tableCustomerFragment.DataQuery.AddColumnItem("NoCredit", entity.Cliente.SemCredito ?? false);

                // LastPurchase is written only when UltimaVendaVarejo is set. ConvertData fills
                // UltimoPedidoVarejo instead, so loaded contacts leave this column alone.
                if (entity.Cliente.UltimaVendaVarejo != null)
                    tableCustomerFragment.DataQuery.AddColumnItem("LastPurchase", entity.Cliente.UltimaVendaVarejo.Emissao);

                tableCustomerFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }

            #endregion

            #region → Seller

            // The Seller fragment follows the same pattern as Customer, with its change kind from
            // GetChangeKindFor("Seller", ID).
            if (entity.Vendedor != null)
            {
                TableCommandFragmentGenerator tableSellerFragment =
                    CommandBuilder.AddTableFragment("Seller", GetChangeKindFor("Seller", entity.ID));

                tableSellerFragment.DataQuery.AddColumnItem("ID", entity.ID, true);

                // A password of exactly 40 hex characters, the length of a hex SHA-1 digest, is
                // stored as is. Any other value is passed through ToSHA1 first. A null password
                // stays null.
                if (!string.IsNullOrEmpty(entity.Vendedor?.Senha) && System.Text.RegularExpressions.Regex.IsMatch(entity.Vendedor.Senha, "^[0-9a-fA-F]{40}$"))
                    tableSellerFragment.DataQuery.AddColumnItem("Password", entity.Vendedor?.Senha);
                else
                    tableSellerFragment.DataQuery.AddColumnItem("Password", entity.Vendedor.Senha?.ToSHA1());

                // A null PossuiAcessoGerencial defaults to true, unlike the other seller flags,
                // which default to false.
                tableSellerFragment.DataQuery.AddColumnItem("HasManagerCredentials",
                    entity.Vendedor.PossuiAcessoGerencial ?? true);
                tableSellerFragment.DataQuery.AddColumnItem("IsStoreCashier", entity.Vendedor.IndicaCaixa ?? false);
                tableSellerFragment.DataQuery.AddColumnItem("IsManager", entity.Vendedor.IndicaGerente ?? false);
                tableSellerFragment.DataQuery.AddColumnItem("CommissionRate",
                    entity.Vendedor.PercentualComissao ?? 0);
                tableSellerFragment.DataQuery.AddColumnItem("Active", entity.Vendedor.Ativo ?? false);
                tableSellerFragment.DataQuery.AddColumnItem("ManagerRate",
                    entity.Vendedor.PercentualComissaoGerente ?? 0);

                // BusinessUnitID and ManagerID are added only when their IDs are non-empty.
                // ManagerID takes the ID of Gerente.Empresa.
                if (entity.Vendedor.Filial?.Empresa?.ID.ToNullIfEmpty() != null)
                    tableSellerFragment.DataQuery.AddColumnItem("BusinessUnitID",
                        entity.Vendedor.Filial.Empresa.ID.ToNullIfEmpty());

                if (entity.Vendedor.Gerente?.Empresa?.ID.ToNullIfEmpty() != null)
                    tableSellerFragment.DataQuery.AddColumnItem("ManagerID",
                        entity.Vendedor.Gerente.Empresa.ID.ToNullIfEmpty());

                tableSellerFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }

            #endregion

            #region → Supplier

            // The Supplier fragment carries only the block state and the active flag. Its block
            // columns are left out when BloqueioComercial is null.
            if (entity.Fornecedor != null)
            {
                TableCommandFragmentGenerator tableSupplierFragment =
                    CommandBuilder.AddTableFragment("Supplier", GetChangeKindFor("Supplier", entity.ID));

                tableSupplierFragment.DataQuery.AddColumnItem("ID", entity.ID, true);

                if (entity.Fornecedor.BloqueioComercial != null)
                {
                    tableSupplierFragment.DataQuery.AddColumnItem("BusinessDeniedDate",
                        entity.Fornecedor.BloqueioComercial.BloqueadoEm);
                    tableSupplierFragment.DataQuery.AddColumnItem("IsBusinessDenied",
                        entity.Fornecedor.BloqueioComercial.PossuiBloqueio ?? false);
                }

                tableSupplierFragment.DataQuery.AddColumnItem("Active", entity.Fornecedor.Ativo ?? false);
                tableSupplierFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", entity.ID), Conditional.Equal);
            }

            #endregion

            #region End. Auxiliar

            // Each address gets its own Address fragment, linked back by ContactID. A null list
            // adds none, and an empty list adds none either.
            if (entity.Enderecos != null)
            {
                foreach (var auxiliar in entity.Enderecos)
                {
                    // The change kind is decided per address object, so one save can mix inserts
                    // and updates across addresses.
                    var changeKind = GetChangeKindFor("Address", auxiliar);

                    TableCommandFragmentGenerator tableAuxiliarFragment =
                        CommandBuilder.AddTableFragment("Address", changeKind);

                    tableAuxiliarFragment.DataQuery.AddColumnItem("ID", auxiliar.ID, true);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("ContactID", entity.ID);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Name", auxiliar.Nome);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Line1", auxiliar.Linha1);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Line2", auxiliar.Linha2);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Line3", auxiliar.Linha3);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Region", auxiliar.Bairro);

                    if (auxiliar.Cidade != null)
                    {
                        tableAuxiliarFragment.DataQuery.AddColumnItem("City", auxiliar.Cidade.Nome);
                        tableAuxiliarFragment.DataQuery.AddColumnItem("CityFederalCode",
                            auxiliar.Cidade.CodigoIBGE);
                    }

                    // The State column is taken from Estado.Sigla.
                    if (auxiliar.Estado != null)
                    {
                        tableAuxiliarFragment.DataQuery.AddColumnItem("State", auxiliar.Estado.Sigla);
                        tableAuxiliarFragment.DataQuery.AddColumnItem("StateFederalCode",
                            auxiliar.Estado.CodigoIBGE);
                    }

                    tableAuxiliarFragment.DataQuery.AddColumnItem("PostalCode", auxiliar.Cep);
                    // Country defaults to "BR" and TypeCode to EnderecoTipo.Outros when those
                    // values are null.
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Country", auxiliar.Pais ?? "BR");
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Latitude", auxiliar.Latitude);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("Longitude", auxiliar.Longitude);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("TypeCode",
                        (int) (auxiliar.Tipo ?? entities.EnderecoTipo.Outros));

                    // Creation stamps are written only on insert, so an update keeps the existing
                    // CreatedOn and CreatedByID. Both kinds of change set ModifiedOn and
                    // ModifiedByID.
                    if (changeKind == entities.ChangeKind.Insert)
                    {
                        // DateTime.Now is local server time. Credentials is stored as the user ID.
                        tableAuxiliarFragment.DataQuery.AddColumnItem("CreatedOn", DateTime.Now);
                        tableAuxiliarFragment.DataQuery.AddColumnItem("CreatedByID", Credentials);
                    }

                    tableAuxiliarFragment.DataQuery.AddColumnItem("ModifiedOn", DateTime.Now);
                    tableAuxiliarFragment.DataQuery.AddColumnItem("ModifiedByID", Credentials);
                    tableAuxiliarFragment.DataQuery.AddWhereItem(new PairColumnValue("ID", auxiliar.ID),
                        Conditional.Equal);
                }
            }
            #endregion
        }

        /// <summary>
        /// Adds two constant fragments ahead of the base delete. First, BillToID and ShipToID are
        /// cleared on the [BusinessPartner] row with the contact's ID. Next, every address whose
        /// ContactID matches is removed. The base fragments come last. The clearing step is added
        /// before the address delete, so no row still points at an address removed in the same
        /// batch.
        /// </summary>
        public override void BuildDeleteCommand(entities.Contato entity)
        {
            CommandBuilder.AddConstantFragment(
                $"update [BusinessPartner] set BillToID = null, ShipToID = null where ID = '{entity.ID}'");
            CommandBuilder.AddConstantFragment($"delete from [Address] where ContactID = '{entity.ID}'");

            base.BuildDeleteCommand(entity);
        }

        #region -= Endereco =-

        /// <summary>
        /// Forwards to the shared address helper, so address reads and writes go through the same
        /// CommandBuilder and SyncTaskProvider as this contact.
        /// </summary>
        public entities.Endereco GetEndereco(Guid id)
        {
            var result = _endereco.Get(id);
            return result;
        }

        /// <summary>
        /// Keyword and filter search over addresses, handled entirely by Endereco.GetAll.
        /// </summary>
        public List<entities.Endereco> GetAllEndereco(string chaves, entities.Endereco filtro)
        {
            var result = _endereco.GetAll(chaves, filtro);
            return result;
        }

        /// <summary>
        /// Search by optional address type, contact ID and company ID. The null handling is
        /// whatever Endereco.GetAll applies.
        /// </summary>
        public List<entities.Endereco> GetAllEndereco(string chaves, entities.EnderecoTipo? tipo, Guid? contatoID,
            Guid? empresaID)
        {
            var result = _endereco.GetAll(chaves, tipo, contatoID, empresaID);
            return result;
        }

        /// <summary>
        /// Saves one address on its own through the helper, apart from the per-contact address
        /// fragments in BuildSaveCommand. It returns whatever Endereco.Save returns.
        /// </summary>
        public entities.Endereco SaveEndereco(entities.Endereco item)
        {
            return _endereco.Save(item);
        }

        /// <summary>
        /// Deletes one address by ID through the helper, without touching the contact or the
        /// BillToID and ShipToID columns.
        /// </summary>
        public void DeleteEndereco(Guid id)
        {
            _endereco.Delete(id);
        }
        #endregion
    }
}

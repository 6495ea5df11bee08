/*
 * Business layer for contacts (people or companies that may be customers, suppliers or
 * salespeople) that sits over a data.Contato store held for the object's life. Reads pass straight
 * through, except Get, which also attaches the contact's addresses. Writes follow Validate, then
 * Prepare, then the store's Save: Validate throws on bad input and rewrites the CPF field in
 * place, so it has to run before saving. The Integracao region mirrors that path without throwing
 * on a bad CPF and without the password check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralmelio.biz
{
    public class Contato : Base
    {
        /// <summary>
        /// Every read and write in this class goes through this store, set once by the constructor.
        /// </summary>
        readonly data.Contato _data;
        
        public Contato(data.Contato data)
        {
            _data = data;
        }

        /// <summary>
        /// Uses a new default data store when the caller supplies none.
        /// </summary>
        public Contato()
            : this(new data.Contato())
        {
        }
        
        #region Read

        public entities.Contato Get(Guid id)
        {
            // A null result is returned unchanged and no address query is made.
            var item = _data.Get(id);
            // Addresses are loaded by a separate query filtered by this contact's ID, so the
            // returned entity comes back with its address list filled in.
            if (item != null)
                item.Enderecos = _data.GetAllEndereco(null, null, item.ID, null);
            return item;
        }

        public List<entities.Contato> GetAll()
        {
            return _data.GetAll();
        }

        public List<entities.Contato> GetAll(string sortExpression, int skip, int take)
        {
            return _data.GetAll(sortExpression, skip, take);
        }

        public int Count()
        {
            return _data.Count();
        }

        public List<entities.Contato> GetAll(string chave, entities.Contato filtro)
        {
            return _data.GetAll(chave, filtro);
        }

        public List<entities.Contato> GetAll(string chave, entities.Contato filtro, string sortExpression, int skip, int take)
        {
            return _data.GetAll(chave, filtro, sortExpression, skip, take);
        }

        public int Count(string chave, entities.Contato filtro)
        {
            return _data.Count(chave, filtro);
        }

        #endregion

        #region Prepare

        /// <summary>
        /// Strips non-digits, checks both CPF check digits (mod 11) and returns the number masked;
        /// any failure throws BusinessException. Worked example: "111.444.777-35" gives 111444777
        /// weighted 10..2, sum 162, 162 % 11 = 8, 11 - 8 = 3. Then 1114447773 weighted 11..2 gives
        /// sum 204, 204 % 11 = 6, 11 - 6 = 5. The digits are "35", so it is valid.
        /// </summary>
        public static string CheckCPF(string cpf)
        {

            int[] s1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] s2 = { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

            cpf = System.Text.RegularExpressions.Regex.Replace(cpf, "[^\\d]", "");

            if (cpf.Length != 11)
                throw new BusinessException("Este não é um CPF válido.");
            
            string temp1, dig;
            int soma = 0, resto;
            temp1 = cpf.Substring(0, 9);
            for (int i = 0; i < 9; i++)
                soma += int.Parse(temp1[i].ToString()) * s1[i];

            resto = soma % 11;
            // A remainder of 0 or 1 gives digit 0, and 2..10 gives 11 - remainder, so each check
            // digit is always a single digit 0..9.
            if (resto < 2) resto = 0; else resto = 11 - resto;
            dig = resto.ToString();
            temp1 = temp1 + dig;
            soma = 0;
            for (int i = 0; i < 10; i++)
                soma += int.Parse(temp1[i].ToString()) * s2[i];
            resto = soma % 11;
            if (resto < 2) resto = 0; else resto = 11 - resto;
            dig = dig + (resto.ToString());
            // The input's last two characters are compared against both computed digits at once.
            if (!cpf.EndsWith(dig))
                throw new BusinessException("Este não é um CPF válido.");

            // The 11-digit mask pads with leading zeros, so a CPF starting with 0 keeps its full
            // width (e.g. "00000000191" formats as "000.000.001-91").
            return Convert.ToUInt64(cpf).ToString(@"000\.000\.000\-00");
        }

        public entities.Contato PrepareNew()
        {
            var newItem = new entities.Contato
            {
                ID = Guid.NewGuid(),
                Ativo = true,
                Aniversario = DateTime.Today,
                IndicaCliente = false,
                IndicaEmpresa = false,
                IndicaFornecedor = false,
                IndicaVendedor = false
            };
            return newItem;
        }

        /// <summary>
        /// The nested Vendedor gets a stub Contato carrying only the same new ID, which links the
        /// two records before anything is saved.
        /// </summary>
        public entities.Contato PrepareNewVendedor()
        {
            var lContatoID = Guid.NewGuid();
            var newItem = new entities.Contato
            {
                ID = lContatoID,
                Ativo = true,
                Aniversario = DateTime.Today,
                IndicaCliente = false,
                IndicaEmpresa = false,
                IndicaFornecedor = false,
                IndicaVendedor = true,
                Vendedor = new entities.Vendedor
                {
                    Ativo = true,
                    Contato = new entities.Contato { ID = lContatoID },
                    IndicaCaixa = false,
                    IndicaGerente = false,
                    PossuiAcessoGerencial = false,
                    PercentualComissao = 0d,
                    Senha = string.Empty
                }
            };
            return newItem;
        }

        public entities.Contato PrepareNewCliente()
        {
            var lContatoID = Guid.NewGuid();
            var newItem = new entities.Contato
            {
                ID = lContatoID,
                Ativo = true,
                Aniversario = DateTime.Today,
                IndicaCliente = true,
                IndicaEmpresa = false,
                IndicaFornecedor = false,
                IndicaVendedor = false,
                Cliente = new entities.Cliente
                {
                    Ativo = true,
                    Contato = new entities.Contato { ID = lContatoID },
                    Senha = string.Empty
                }
            };
            return newItem;
        }

        public entities.Contato PrepareNewFornecedor()
        {
            var lContatoID = Guid.NewGuid();
            var newItem = new entities.Contato
            {
                ID = lContatoID,
                Ativo = true,
                Aniversario = DateTime.Today,
                IndicaCliente = false,
                IndicaEmpresa = false,
                IndicaFornecedor = true,
                IndicaVendedor = false,
                Fornecedor = new entities.Fornecedor
                {
                    Ativo = true,
                    Contato = new entities.Contato { ID = lContatoID },
                }
            };
            return newItem;
        }

        /// <summary>
        /// Appends one blank address with a fresh ID, then points every non-deleted address at a
        /// stub Contato with this contact's ID; addresses flagged Deleted keep their existing link.
        /// </summary>
        public entities.Contato PrepareNewEndereco(entities.Contato item)
        {
            if (item.Enderecos == null)
                item.Enderecos = new List<entities.Endereco>();
            item.Enderecos.Add(new entities.Endereco { ID = Guid.NewGuid() });
            foreach (var endereco in item.Enderecos.Where(obj => !obj.Deleted))
                endereco.Contato = new entities.Contato { ID = item.ID };
            return item;
        }

        public entities.Contato Prepare(entities.Contato item)
        {
            // A customer marked as having no credit has its credit limit forced to zero before
            // saving.
            if (item.Cliente != null && item.Cliente.SemCredito == true)
                item.Cliente.ValorLimiteCredito = default(decimal);
            return item;
        }

        /// <summary>
        /// With a null argument it builds an empty Brazilian address of type Endereco. When a CEP
        /// is filled in, the result of Endereco.GetOnline overwrites the CEP, street line,
        /// district, city, state and country, discarding any values typed before.
        /// </summary>
        public entities.Endereco PrepareEndereco(entities.Endereco item)
        {
            if (item == null)
            {
                item = new entities.Endereco
                {
                    ID = Guid.NewGuid(),
                    Nome = string.Empty,
                    Tipo = entities.EnderecoTipo.Endereco,
                    Pais = "BR"
                };
            }

            if (!string.IsNullOrWhiteSpace(item.Cep))
            {
                var lCep = Endereco.GetOnline(item.Cep);
                item.Cep = lCep.Cep;
                item.Linha1 = lCep.Linha1;
                item.Bairro = lCep.Bairro;
                item.Cidade = lCep.Cidade;
                item.Estado = lCep.Estado;
                item.Pais = lCep.Pais;
            }
            return item;
        }
        #endregion

        #region Validate

        public void Validate(entities.Contato item)
        {
            if (!item.Nome.ToHasValue())
                throw new BusinessException("O nome do contato deve ser preenchido.");

            if (item.CPF.ToHasValue())
            {
                // For a company the field holds a CNPJ, so the Empresa check is used instead of
                // the CPF check. Either way the field is replaced by its formatted value.
                if (item.IndicaEmpresa.GetValueOrDefault())
                    item.CPF = Empresa.CheckCNPJ(item.CPF);
                else
                    item.CPF = CheckCPF(item.CPF);
            }

            if (item.IndicaVendedor.ToBoolean() && item.Vendedor?.Senha?.ToSHA1().Length > 50)
                throw new BusinessException("A senha não pode ter mais que 20 caracteres.");

            // The uniqueness checks below run only when the store reports this contact as a new
            // insert, not for updates.
            var sender = _data.GetChangeKindFor("Contact", item);
            if (sender == entities.ChangeKind.Insert)
            {
                if (item.Codigo.ToHasValue() && this.Count(null, new entities.Contato { Codigo = item.Codigo }) > 0)
                    throw new BusinessException("Já existe um registro com o código '" + item.Codigo + "'. Por favor verifique antes de inserir um novo.");

                // This lookup uses the already formatted CPF. A duplicate CPF does not throw: the
                // value moves to ChaveExterna and CPF is cleared, so the insert can still go
                // ahead.
                if (item.CPF.ToHasValue() && this.Count(null, new entities.Contato { CPF = item.CPF }) > 0)
                {
                    item.ChaveExterna = item.CPF;
                    item.CPF = null;
                }
            }
        }

        public void SetSenhaVendedor(Guid id, string senha)
        {
            _data.SetSenhaVendedor(id, senha);
        }

        public void SetSenhaCliente(Guid id, string senha)
        {
            _data.SetSenhaCliente(id, senha);
        }

        #endregion

        #region Save

        /// <summary>
        /// Validate may throw and may rewrite CPF/ChaveExterna. Prepare then zeroes the credit
        /// limit where needed, and the store's Save result replaces the caller's item.
        /// </summary>
        public entities.Contato Save(entities.Contato item)
        {
            Validate(item);

            item = Prepare(item);
            item = _data.Save(item);

            return item;
        }

        #endregion

        #region Delete

        public void Delete(Guid id)
        {
            _data.Delete(id);
        }

        #endregion

        #region IntegracaoPDV

        /// <summary>
        /// Same CPF check-digit algorithm as CheckCPF, but any failure returns an empty string
        /// instead of throwing.
        /// </summary>
        public static string CheckCPFIntegracao(string cpf)
        {

            int[] s1 = { 10, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] s2 = { 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

            cpf = System.Text.RegularExpressions.Regex.Replace(cpf, "[^\\d]", "");

            if (cpf.Length != 11)
                return string.Empty;

            string temp1, dig;
            int soma = 0, resto;
            temp1 = cpf.Substring(0, 9);
            for (int i = 0; i < 9; i++)
                soma += int.Parse(temp1[i].ToString()) * s1[i];

            resto = soma % 11;
            if (resto < 2) resto = 0; else resto = 11 - resto;
            dig = resto.ToString();
            temp1 = temp1 + dig;
            soma = 0;
            for (int i = 0; i < 10; i++)
                soma += int.Parse(temp1[i].ToString()) * s2[i];
            resto = soma % 11;
            if (resto < 2) resto = 0; else resto = 11 - resto;
            dig = dig + (resto.ToString());
            if (!cpf.EndsWith(dig))
                return string.Empty;

            return Convert.ToUInt64(cpf).ToString(@"000\.000\.000\-00");
        }

        public entities.Contato PrepareIntegracao(entities.Contato item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome))
                throw new BusinessException("O nome da pessoa deve ser preenchido.");
            
            // An invalid CPF or CNPJ comes back as an empty string. The duplicate check below then
            // skips it, and the contact is saved with an empty CPF.
            if (!string.IsNullOrWhiteSpace(item.CPF))
            {
                if (item.IndicaEmpresa.GetValueOrDefault())
                    item.CPF = Empresa.CheckCNPJIntegracao(item.CPF);
                else
                    item.CPF = CheckCPFIntegracao(item.CPF);
            }

            var sender = _data.GetChangeKindFor("Contact", item);
            if (sender == entities.ChangeKind.Insert)
            {
                if (!string.IsNullOrWhiteSpace(item.Codigo) && this.Count(null, new entities.Contato { Codigo = item.Codigo }) > 0)
                    throw new BusinessException("Já existe um registro com o código '" + item.Codigo + "'. Por favor verifique antes de inserir um novo.");

                if (!string.IsNullOrWhiteSpace(item.CPF) && this.Count(null, new entities.Contato { CPF = item.CPF }) > 0)
                {
                    item.ChaveExterna = item.CPF;
                    item.CPF = null;
                }
            }

            return item;
        }

        /// <summary>
        /// Skips Validate, so on this path only the name, the CPF/CNPJ normalisation and the
        /// insert-time code and CPF checks apply.
        /// </summary>
        public entities.Contato SaveIntegracao(entities.Contato item)
        {
            item = PrepareIntegracao(item);
            item = _data.Save(item);
            return item;
        }

        #endregion
    }
}

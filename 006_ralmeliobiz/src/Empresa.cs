/*
 * Business rules for company records, built on one data-access object that every query, save and
 * delete goes through. Reads fill child data (branch terminals, special commissions, addresses)
 * onto the entities that the data layer returns, and the shorter query overloads pass null filters
 * on to the full GetAll and Count. The PrepareNew methods only build entities in memory, each with
 * a fresh Guid and its role flag set, and none of them touches the database. Save and
 * SaveIntegracao must run Prepare or PrepareIntegracao before they reach the data layer, since
 * those methods validate the name, block deleting terminals that have sales, normalise the CNPJ
 * and resolve duplicates on insert. The CNPJ helpers check both mod-11 check digits and return the
 * number in its standard punctuated mask.
 */
using ralmelio.data;
using ralmelio.entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ralmelio.biz
{
    /// <summary>
    /// Representa os métodos de negócio sobre a entidade Empresa.
    /// </summary>
    public class Empresa : BaseObject
    {
        #region Construtores

        /// <summary>
        /// Set once by a constructor and used by every method that reads or writes, so all
        /// persistence in this class goes through this one instance.
        /// </summary>
        private readonly ralmelio.data.Empresa _data;

        /// <summary>
        /// Construtor principal, define a implementação da camada de acesso de
        /// dados a ser utilizada.
        /// </summary>
        /// <param name="data">Implementação da camada de acesso de dados.</param>
        public Empresa(ralmelio.data.Empresa data)
        {
            // The argument is stored without a null check, so a null here fails only later, at the
            // first call that uses _data.
            _data = data;
        }

        /// <summary>
        /// Construtor padrão, utiliza a implementação padrão da camada de acesso
        /// de dados.
        /// </summary>
        public Empresa() : this(new ralmelio.data.Empresa())
        {
            // empty code
        }

        #endregion Construtores

        #region Métodos de Consulta

        /// <summary>
        /// Obtém uma instância a partir da chave primária.
        /// </summary>
        /// <param name="id">Chave primária do registro.</param>
        /// <returns>Instância preenchida.</returns>
        public ralmelio.entities.Empresa Get(Guid id)
        {
            // A missing record returns null, and the child loads below are skipped.
            var item = _data.Get(id);

            if (item != null)
            {
                // Terminals are loaded whenever the branch part exists. Unlike GetAll(ids), this
                // does not also require the IndicaFilial flag.
                if (item.Filial != null) item.Filial.Terminais = _data.GetAllTerminal(item.ID);
                // The company ID goes in the first argument for the client side and in the second
                // for the representative side, with null in the other slot.
                if (item.Cliente != null) item.Cliente.ComissoesEspeciais = _data.GetAllComissaoEspecial(item.ID, null);
                if (item.Representante != null) item.Representante.ComissoesEspeciais = _data.GetAllComissaoEspecial(null, item.ID);
                // Addresses are always reloaded by company ID and replace whatever list the entity
                // held.
                item.Enderecos = _data.GetAllEndereco(null, null, null, item.ID);
            }

            // Returns null when the record was not found.
            return item;
        }

        /// <summary>
        /// Obtém uma coleção da entidade.
        /// </summary>
        /// <param name="ids">Array de chaves primárias utilizado no filtro do resultado.</param>
        /// <returns>Coleção preenchida.</returns>
        public List<ralmelio.entities.Empresa> GetAll(List<Guid> ids)
        {
            // Each company returned here can trigger up to four more data calls below, so a list
            // of 50 companies can cost up to 200 extra queries.
            var result = _data.GetAll(ids);

            foreach (var item in result)
            {
                if (item != null)
                {
                    // Here each role's child data loads only when its flag is exactly true. A flag
                    // that is false (or null, if the type allows it) leaves that child collection
                    // as the data layer returned it.
                    if (item.Filial != null && item.IndicaFilial ==true) item.Filial.Terminais = _data.GetAllTerminal(item.ID);
                    if (item.Cliente != null && item.IndicaCliente ==true) item.Cliente.ComissoesEspeciais = _data.GetAllComissaoEspecial(item.ID, null);
                    if (item.Representante != null && item.IndicaRepresentante ==true) item.Representante.ComissoesEspeciais = _data.GetAllComissaoEspecial(null, item.ID);
                    // Addresses load for every non-null item whatever its flags are.
                    item.Enderecos = _data.GetAllEndereco(null, null, null, item.ID);
                }
            }

            return result;
        }

        /// <summary>
        /// Obtém uma coleção de todos os registros da entidade.
        /// </summary>
        /// <returns>Coleção preenchida.</returns>
        public List<ralmelio.entities.Empresa> GetAll(string chaves, ralmelio.entities.Empresa filtro)
        {
            // Shorthand with no range or list filters and no paging.
            return GetAll(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// Obtém uma coleção da entidade.
        /// </summary>
        /// <param name="chaves">Chaves para a consulta LIKE.</param>
        /// <param name="filtro">Valores para a filtragem da consulta.</param>
        /// <param name="sortExpression">Expressão utilizada para ordenação da consulta</param>
        /// <param name="skip">Quantidade de registros ignorados (utilizado na paginação).</param>
        /// <param name="take">Número de registros obtido (utilizado na paginação).</param>
        /// <returns>Coleção preenchida.</returns>
        public List<ralmelio.entities.Empresa> GetAll(string chaves, ralmelio.entities.Empresa filtro, string sortExpression, int skip, int take)
        {
            // Paged shorthand that passes null for the range and list filters.
            return GetAll(chaves, filtro, null, null, null, sortExpression, skip, take);
        }

        /// <summary>
        /// Obtém a quantidade de registro na base de dados.
        /// </summary>
        /// <returns>Quantidade de registros.</returns>
        public int Count(string chaves, ralmelio.entities.Empresa filtro)
        {
            // Counts with the same filters that GetAll(chaves, filtro) uses, so both calls agree
            // on totals.
            return Count(chaves, filtro, null, null, null);
        }

        /// <summary>
        /// Obtém uma coleção da entidade.
        /// </summary>
        /// <param name="chaves">Chaves para a consulta LIKE.</param>
        /// <param name="filtro">Valores para a filtragem da consulta.</param>
        /// <param name="filtroDe">Filtro inferior para campos de intervalo.</param>
        /// <param name="filtroAte">Filtro superior para campos de intervalo.</param>
        /// <param name="filtroEm">Filtro múltiplo para campos em uma lista de valores.</param>
        /// <returns>Coleção preenchida.</returns>
        public List<ralmelio.entities.Empresa> GetAll(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm)
        {
            // Returns the rows as given by the data layer. Unlike Get and GetAll(ids), no
            // terminals, commissions or addresses are filled in here.
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }

        /// <summary>
        /// Obtém uma coleção da entidade.
        /// </summary>
        /// <param name="chaves">Chaves para a consulta LIKE.</param>
        /// <param name="filtro">Valores para a filtragem da consulta.</param>
        /// <param name="filtroDe">Filtro inferior para campos de intervalo.</param>
        /// <param name="filtroAte">Filtro superior para campos de intervalo.</param>
        /// <param name="filtroEm">Filtro múltiplo para campos em uma lista de valores.</param>
        /// <param name="sortExpression">Expressão utilizada para ordenação da consulta</param>
        /// <param name="skip">Quantidade de registros ignorados (utilizado na paginação).</param>
        /// <param name="take">Número de registros obtido (utilizado na paginação).</param>
        /// <returns>Coleção preenchida.</returns>
        public List<ralmelio.entities.Empresa> GetAll(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm, string sortExpression, int skip, int take)
        {
            // Skip and take go straight to the data layer, so page 3 of 20 rows is skip 40 and
            // take 20.
            var result = _data.GetAll(chaves, filtro, filtroDe, filtroAte, filtroEm, sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Obtém a quantidade de registro na base de dados.
        /// </summary>
        /// <param name="chaves">Chaves para a consulta LIKE.</param>
        /// <param name="filtro">Valores para a filtragem da consulta.</param>
        /// <param name="filtroDe">Filtro inferior para campos de intervalo.</param>
        /// <param name="filtroAte">Filtro superior para campos de intervalo.</param>
        /// <param name="filtroEm">Filtro múltiplo para campos em uma lista de valores.</param>
        /// <returns>Quantidade de registros.</returns>
        public int Count(string chaves, ralmelio.entities.Empresa filtro, ralmelio.entities.Empresa filtroDe, ralmelio.entities.Empresa filtroAte, List<ralmelio.entities.Empresa> filtroEm)
        {
            // Used by both Count overloads, so both give the same totals as the matching GetAll
            // calls.
            var result = _data.Count(chaves, filtro, filtroDe, filtroAte, filtroEm);

            return result;
        }

        /// <summary>
        /// Obtém a coleção filtrada pelo código interno da empresa matriz.
        /// </summary>
        public List<ralmelio.entities.Empresa> GetAllFilha(Guid matrizID, string chaves, ralmelio.entities.Empresa filtro)
        {
            // The caller's filter object is changed in place, and any Matriz it already held is
            // replaced.
            filtro = filtro ?? new ralmelio.entities.Empresa();
            // Only the ID is set on the parent stub, so the data layer can filter by parent key
            // alone.
            filtro.Matriz = new ralmelio.entities.Empresa { ID = matrizID };

            var result = GetAll(chaves, filtro);

            return result;
        }

        /// <summary>
        /// Obtém a coleção filtrada pelo código interno da empresa matriz.
        /// </summary>
        public List<ralmelio.entities.Empresa> GetAllFilha(Guid matrizID, string chaves, ralmelio.entities.Empresa filtro, string sortExpression, int skip, int take)
        {
            // Same parent filter as the unpaged overload. The caller's object is also changed
            // here.
            filtro = filtro ?? new ralmelio.entities.Empresa();
            filtro.Matriz = new ralmelio.entities.Empresa { ID = matrizID };

            var result = GetAll(chaves, filtro, sortExpression, skip, take);

            return result;
        }

        /// <summary>
        /// Obtém a coleção de empresas filiais.
        /// </summary>
        public List<ralmelio.entities.Empresa> GetAllFilial()
        {
            // Pass-through with no child loading.
            var result = _data.GetAllFilial();

            return result;
        }

        /// <summary>
        /// Obtém a quantidade de registro na base de dados de empresas filhas.
        /// </summary>
        /// <returns>Quantidade de registros.</returns>
        public int CountFilha(Guid matrizID, string chaves, ralmelio.entities.Empresa filtro)
        {
            // Uses the same parent filter as GetAllFilha, so the count matches the rows
            // GetAllFilha returns.
            filtro = filtro ?? new ralmelio.entities.Empresa();
            filtro.Matriz = new ralmelio.entities.Empresa { ID = matrizID };

            var result = Count(chaves, filtro);

            return result;
        }

        #endregion Métodos de Consulta

        #region Métodos de Manipulação

        #region prepare

        /// <summary>
        /// The ID is assigned here rather than by the database, and every role flag starts false.
        /// Nothing is persisted.
        /// </summary>
        public ralmelio.entities.Empresa PrepareNew()
        {
            var result = new ralmelio.entities.Empresa
            {
                ID = Guid.NewGuid(),
                Ativo = true,
                IndicaCliente = false,
                IndicaFornecedor = false,
                IndicaRepresentante = false,
                IndicaFilial = false,
                IndicaTransportadora = false,
            };

            return result;
        }

        public ralmelio.entities.Empresa PrepareNewCliente()
        {
            // The same Guid is used for the company and for the contact inside the client, which
            // ties the two by key.
            var id = Guid.NewGuid();
            // Only IndicaCliente is true, and its Cliente part starts active with an empty
            // password and all three blocks switched off.
            var result = new ralmelio.entities.Empresa
            {
                ID = id,
                Ativo = true,
                IndicaCliente = true,
                IndicaFornecedor = false,
                IndicaRepresentante = false,
                IndicaFilial = false,
                IndicaTransportadora = false,
                Cliente = new ralmelio.entities.Cliente
                {
                    Ativo = true,
                    Contato = new ralmelio.entities.Contato { ID = id },
                    Senha = string.Empty,
                    BloqueioComercial = new ralmelio.entities.ClienteBloqueio
                    {
                        PossuiBloqueio = false,
                    },
                    BloqueioFaturamento = new ralmelio.entities.ClienteBloqueio
                    {
                        PossuiBloqueio = false,
                    },
                    BloqueioExpedicao = new ralmelio.entities.ClienteBloqueio
                    {
                        PossuiBloqueio = false,
                    },
                }
            };

            return result;
        }

        public ralmelio.entities.Empresa PrepareNewFornecedor()
        {
            // The supplier's contact reuses the company ID, as in PrepareNewCliente.
            var id = Guid.NewGuid();
            var result = new ralmelio.entities.Empresa
            {
                ID = id,
                Ativo = true,
                IndicaCliente = false,
                IndicaFornecedor = true,
                IndicaRepresentante = false,
                IndicaFilial = false,
                IndicaTransportadora = false,
                Fornecedor = new ralmelio.entities.Fornecedor
                {
                    Ativo = true,
                    Contato = new ralmelio.entities.Contato { ID = id },
                    BloqueioComercial = new ralmelio.entities.FornecedorBloqueio
                    {
                        PossuiBloqueio = false,
                    },
                }
            };

            return result;
        }

        public ralmelio.entities.Empresa PrepareNewRepresentante()
        {
            // The representative points back to the company through a stub that holds only the
            // shared ID. Both commission percentages start at zero.
            var id = Guid.NewGuid();
            var result = new ralmelio.entities.Empresa
            {
                ID = id,
                Ativo = true,
                IndicaCliente = false,
                IndicaFornecedor = false,
                IndicaRepresentante = true,
                IndicaFilial = false,
                IndicaTransportadora = false,
                Representante = new ralmelio.entities.Vendedor
                {
                    Ativo = true,
                    Empresa = new ralmelio.entities.Empresa { ID = id },
                    PercentualComissao = 0,
                    PercentualComissaoGerente = 0,
                    Senha = string.Empty,
                }
            };

            return result;
        }

        public ralmelio.entities.Empresa PrepareNewFilial()
        {
            // The new branch starts as a non-store that allows negative stock, and has an empty
            // terminal list ready for PrepareNewFilialTerminal.
            var id = Guid.NewGuid();
            var result = new ralmelio.entities.Empresa
            {
                ID = id,
                Ativo = true,
                IndicaCliente = false,
                IndicaFornecedor = false,
                IndicaRepresentante = false,
                IndicaFilial = true,
                IndicaTransportadora = false,
                Filial = new ralmelio.entities.Filial
                {
                    Ativa = true,
                    Empresa = new ralmelio.entities.Empresa { ID = id },
                    IndicaLoja = false,
                    PermiteEstoqueNegativo = true,
                    Terminais = new List<ralmelio.entities.Terminal>(),
                }
            };

            return result;
        }

        public ralmelio.entities.Empresa PrepareNewTransportadora()
        {
            // The carrier starts active with an empty tracking URL and a back-reference to the
            // company ID.
            var id = Guid.NewGuid();
            var result = new ralmelio.entities.Empresa
            {
                ID = id,
                Ativo = true,
                IndicaCliente = false,
                IndicaFornecedor = false,
                IndicaRepresentante = false,
                IndicaFilial = false,
                IndicaTransportadora = true,
                Transportadora = new ralmelio.entities.Transportadora
                {
                    Ativa = true,
                    Empresa = new ralmelio.entities.Empresa { ID = id },
                    URLTracking = string.Empty,
                }
            };

            return result;
        }

        /// <summary>
        /// Changes and returns the same instance, so item must not be null. The new address gets a
        /// fresh ID, a placeholder name and a stub linking it to the company.
        /// </summary>
        public ralmelio.entities.Empresa PrepareNewEndereco(ralmelio.entities.Empresa item)
        {
            // Creates the list on first use so that Add below cannot hit null.
            if (item.Enderecos == null) item.Enderecos = new List<ralmelio.entities.Endereco>();
            item.Enderecos.Add(new ralmelio.entities.Endereco
            {
                ID = Guid.NewGuid(),
                Nome = "Novo endereço",
                Empresa = new ralmelio.entities.Empresa { ID = item.ID },
            });

            return item;
        }

        /// <summary>
        /// When the company has no branch part, one is created here as an active store. This method
        /// does not change IndicaFilial.
        /// </summary>
        public ralmelio.entities.Empresa PrepareNewFilialTerminal(ralmelio.entities.Empresa item)
        {
            if (item.Filial == null)
            {
                item.Filial = new ralmelio.entities.Filial
                {
                    Ativa = true,
                    IndicaLoja = true,
                };
            }

            // Creates the list on first use, as PrepareNewEndereco does.
            if (item.Filial.Terminais == null) item.Filial.Terminais = new List<ralmelio.entities.Terminal>();
            // Each terminal carries the company ID through its own Filial stub, not through
            // item.Filial.
            item.Filial.Terminais.Add(new ralmelio.entities.Terminal
            {
                ID = Guid.NewGuid(),
                Filial = new ralmelio.entities.Filial
                {
                    Empresa = new ralmelio.entities.Empresa { ID = item.ID }
                }
            });

            return item;
        }

        /// <summary>
        /// Creates a representative on demand with zeroed percentages. IndicaRepresentante is left
        /// as it was.
        /// </summary>
        public ralmelio.entities.Empresa PrepareNewRepresentanteComissaoEspecial(ralmelio.entities.Empresa item)
        {
            if (item.Representante == null)
            {
                item.Representante = new ralmelio.entities.Vendedor
                {
                    Ativo = true,
                    PercentualComissao = 0,
                    PercentualComissaoGerente = 0,
                    Senha = string.Empty,
                };
            }

            if (item.Representante.ComissoesEspeciais == null) item.Representante.ComissoesEspeciais = new List<ralmelio.entities.ComissaoEspecial>();
            // The new commission starts at zero and points to the company through a representative
            // stub.
            item.Representante.ComissoesEspeciais.Add(new ralmelio.entities.ComissaoEspecial
            {
                ID = Guid.NewGuid(),
                Representante = new ralmelio.entities.Vendedor
                {
                    Empresa = new ralmelio.entities.Empresa { ID = item.ID },
                },
                Comissao = 0,
                ComissaoGerente = 0,
            });

            return item;
        }

        /// <summary>
        /// Creates a client on demand with an empty password. IndicaCliente is left as it was.
        /// </summary>
        public ralmelio.entities.Empresa PrepareNewClienteComissaoEspecial(ralmelio.entities.Empresa item)
        {
            if (item.Cliente == null)
            {
                item.Cliente = new ralmelio.entities.Cliente
                {
                    Ativo = true,
                    Senha = string.Empty,
                };
            }

            if (item.Cliente.ComissoesEspeciais == null) item.Cliente.ComissoesEspeciais = new List<ralmelio.entities.ComissaoEspecial>();
            // The new commission links to the company through a client stub, with both values at
            // zero.
            item.Cliente.ComissoesEspeciais.Add(new ralmelio.entities.ComissaoEspecial
            {
                ID = Guid.NewGuid(),
                Cliente = new ralmelio.entities.Cliente
                {
                    Empresa = new ralmelio.entities.Empresa { ID = item.ID },
                },
                Comissao = 0,
                ComissaoGerente = 0,
            });

            return item;
        }

        /// <summary>
        /// realiza tratamento no objeto da Integração afim de checar o que realmente e necessario, como endereços cnpj e terminais de filiais
        /// </summary>
        public ralmelio.entities.Empresa PrepareIntegracao(ralmelio.entities.Empresa item)
        {
            // Checked first, so a blank name fails before any query or address save.
            if (string.IsNullOrWhiteSpace(item.Nome)) throw new BusinessException("O nome da empresa deve ser preenchido.");
            
            var vendaVarejobiz = new VendaVarejo();
            // The address service gets this instance's credentials so that its saves run under the
            // same user.
            var enderecoBiz = new Endereco { Credentials = this.Credentials };

            // For each terminal marked for deletion, sales that reference its ID are counted, and
            // a single sale aborts the whole preparation. This costs one count query per deleted
            // terminal.
            if (item.Filial?.Terminais != null) {
                foreach (var obj in item.Filial.Terminais)
                {
                    if (obj.Deleted) {
                        var terminais = new List<ralmelio.entities.Terminal>() { new ralmelio.entities.Terminal { ID = obj.ID } };
                        var countVenda = vendaVarejobiz.Count(null, new ralmelio.entities.VendaVarejo { Filial = new ralmelio.entities.Filial { Terminais = terminais } });

                        if (countVenda > 0) throw new BusinessException("Não é possivel deletar o terminal de codigo " + obj.Codigo + " Já existe vendas associada  ao mesmo'.");
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(item.CNPJ))
            {
                // When IndicaContato is true the field is treated as a person's document.
                // Otherwise CheckCNPJIntegracao returns an empty string for an invalid value
                // instead of throwing, so an input of "12.345" becomes "" and the duplicate-CNPJ
                // check below is skipped.
                if (item.IndicaContato.GetValueOrDefault(false)) item.CNPJ = Contato.CheckCPFIntegracao(item.CNPJ);
                else item.CNPJ = CheckCNPJIntegracao(item.CNPJ);
            }

            // This only applies when no delivery address is set yet and the list holds at least
            // one address of the delivery type. In that case the first such address is taken.
            if (item.EnderecoEntrega?.ID.ToNullIfEmpty() == null && item.Enderecos?.Where(obj => obj.Tipo == EnderecoTipo.Entrega_Cliente)?.Count() > 0)
            {
                item.EnderecoEntrega = item.Enderecos.Where(obj => obj.Tipo == EnderecoTipo.Entrega_Cliente).FirstOrDefault();

                if (item.EnderecoEntrega?.ID.ToNullIfEmpty() != null)
                {
                    // The chosen address is saved right away through the address service, before
                    // the duplicate-code check below, which can still throw.
                    enderecoBiz.Save(item.EnderecoEntrega);
                }
            }

            // Same rule for the billing address, using the first address of office type.
            if (item.EnderecoCobranca?.ID.ToNullIfEmpty() == null && item.Enderecos?.Where(obj => obj.Tipo == EnderecoTipo.Escritorio)?.Count() > 0)
            {
                item.EnderecoCobranca = item.Enderecos.Where(obj => obj.Tipo == EnderecoTipo.Escritorio).FirstOrDefault();

                if (item.EnderecoCobranca?.ID.ToNullIfEmpty() != null)
                {
                    enderecoBiz.Save(item.EnderecoCobranca);
                }
            }

            // The change kind decides whether the insert-only checks below run. Updates skip them.
            var changeKind = _data.GetChangeKindFor("BusinessPartner", item);

            if (changeKind == ChangeKind.Insert)
            {
                // A code already in use aborts an insert with a BusinessException.
                if (!string.IsNullOrWhiteSpace(item.Codigo) && this.Count(null, new ralmelio.entities.Empresa { Codigo = item.Codigo }) > 0) throw new BusinessException("Já existe um registro com o código '" + item.Codigo + "'. Por favor verifique antes de inserir um novo.");
                // A duplicate CNPJ does not abort. The number moves to ChaveExterna and CNPJ is
                // cleared, so the new record is stored without a CNPJ.
                if (!string.IsNullOrWhiteSpace(item.CNPJ) && this.Count(null, new ralmelio.entities.Empresa { CNPJ = item.CNPJ }) > 0)
                {
                    item.ChaveExterna = item.CNPJ;
                    item.CNPJ = null;
                }
            }

            return item;
        }

        /// <summary>
        /// Follows the same order as PrepareIntegracao, but document errors throw, and address
        /// references are reconciled against the list instead of saved separately.
        /// </summary>
        public ralmelio.entities.Empresa Prepare(ralmelio.entities.Empresa item)
        {
            if (string.IsNullOrWhiteSpace(item.Nome)) throw new BusinessException("O nome da empresa deve ser preenchido.");

            var vendaVarejobiz = new VendaVarejo();
            var enderecoBiz = new Endereco { Credentials = this.Credentials };

            if (item.Filial?.Terminais != null) {
                foreach (var obj in item.Filial.Terminais)
                {
                    if (obj.Deleted) {
                        // Unlike the integration path, the terminal code is also set on the filter
                        // stub along with the ID.
                        var terminais = new List<ralmelio.entities.Terminal>() { new ralmelio.entities.Terminal { ID = obj.ID, Codigo = obj.Codigo } };
                        var countVenda = vendaVarejobiz.Count(null, new ralmelio.entities.VendaVarejo { Filial = new ralmelio.entities.Filial { Terminais = terminais } });

                        if (countVenda > 0) throw new BusinessException("Não é possivel deletar o terminal de codigo " + obj.Codigo + " Já existe vendas associada  ao mesmo'.");
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(item.CNPJ)) {
                // Invalid documents throw here, so an interactive save stops instead of storing an
                // empty document.
                if (item.IndicaContato.GetValueOrDefault(false)) item.CNPJ = Contato.CheckCPF(item.CNPJ);
                else item.CNPJ = CheckCNPJ(item.CNPJ);
            }

            // A billing reference is cleared when no non-deleted address in the list has its ID.
            // If Enderecos is null, the ?. yields null, !null is null, and null == true is false,
            // so the reference is kept.
            if ((item.EnderecoCobranca?.ID).ToHasValue() && !item.Enderecos?.Any(a => a.ID == item.EnderecoCobranca.ID && !a.Deleted) == true) item.EnderecoCobranca = null;
            // An empty billing reference then falls back to the first non-deleted office address,
            // and stays null if there is none.
            if (!(item.EnderecoCobranca?.ID).ToHasValue() && item.Enderecos != null) item.EnderecoCobranca = item.Enderecos.Where(a => a.Tipo == EnderecoTipo.Escritorio && !a.Deleted).FirstOrDefault();

            // Same reconciliation for the delivery address, checked against the delivery type.
            if ((item.EnderecoEntrega?.ID).ToHasValue() && !item.Enderecos?.Any(a => a.ID == item.EnderecoEntrega.ID && !a.Deleted) == true) item.EnderecoEntrega = null;
            if (!(item.EnderecoEntrega?.ID).ToHasValue() && item.Enderecos != null) item.EnderecoEntrega = item.Enderecos.Where(a => a.Tipo == EnderecoTipo.Entrega_Cliente && !a.Deleted).FirstOrDefault();

            // As in PrepareIntegracao, the checks below run only when the record is being
            // inserted.
            var changeKind = _data.GetChangeKindFor("BusinessPartner", item);

            if (changeKind == ChangeKind.Insert)
            {
                if (!string.IsNullOrWhiteSpace(item.Codigo) && Count(null, new ralmelio.entities.Empresa { Codigo = item.Codigo }) > 0) throw new BusinessException("Já existe um registro com o código '" + item.Codigo + "'. Por favor verifique antes de inserir um novo.");
                // A duplicate CNPJ moves the number to ChaveExterna and blanks CNPJ instead of
                // failing.
                if (!string.IsNullOrWhiteSpace(item.CNPJ) && Count(null, new ralmelio.entities.Empresa { CNPJ = item.CNPJ }) > 0)
                {
                    item.ChaveExterna = item.CNPJ;
                    item.CNPJ = null;
                }
            }

            return item;
        }

        /// <summary>
        /// A null argument gives a new fiscal address with country "BR".
        /// </summary>
        public ralmelio.entities.Endereco PrepareEndereco(ralmelio.entities.Endereco item)
        {
            if (item == null)
            {
                item = new ralmelio.entities.Endereco
                {
                    ID = Guid.NewGuid(),
                    Nome = string.Empty,
                    Tipo = ralmelio.entities.EnderecoTipo.Fiscal,
                    Pais = "BR",
                };
            }

            // With a CEP present, the online lookup result overwrites the street, district, city,
            // state and country, including values the user typed.
            if (!string.IsNullOrWhiteSpace(item.Cep))
            {
                var online = ralmelio.biz.Endereco.GetOnline(item.Cep);

                item.Cep = online.Cep;
                item.Linha1 = online.Linha1;
                item.Bairro = online.Bairro;
                item.Cidade = online.Cidade;
                item.Estado = online.Estado;
                item.Pais = online.Pais;
            }

            return item;
        }
        #endregion prepare

        #region validações

        /// <summary>
        /// Checa se a string repassada no parametro eh um cnpj valido, se sim retorna o cnpj formatado, caso contrário retorna vazio para a integração
        /// </summary>
        public static string CheckCNPJIntegracao(string cnpj)
        {
            // Weights for the two mod-11 CNPJ check digits. The first digit is taken over the
            // first 12 digits and the second over those 12 plus the first check digit.
            int[] multiplicador1 = new int[12] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicador2 = new int[13] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

            // Removes every non-digit, so punctuated and bare input are treated alike.
            cnpj = System.Text.RegularExpressions.Regex.Replace(cnpj, @"[^\d]", "");

            // Input that does not have 14 digits is rejected by returning an empty string, not by
            // throwing.
            if (cnpj.Length != 14)
                return string.Empty;

            var tempCnpj = cnpj.Substring(0, 12);
            var soma = 0;

            // Example: for 11.222.333/0001-81, the first 12 digits with these weights sum to 102.
            for (var i = 0; i < 12; i++)
                soma += int.Parse(tempCnpj[i].ToString(System.Globalization.CultureInfo.InvariantCulture)) * multiplicador1[i];

            // 102 % 11 = 3, which gives 11 - 3 = 8. A remainder of 0 or 1 gives check digit 0.
            var resto = (soma % 11);
            if (resto < 2) resto = 0;
            else resto = 11 - resto;

            var digito = resto.ToString(System.Globalization.CultureInfo.InvariantCulture);
            tempCnpj = tempCnpj + digito;
            soma = 0;
            // With the 8 appended, the 13 digits weighted by multiplicador2 sum to 120. 120 % 11 =
            // 10 gives 11 - 10 = 1.
            for (var i = 0; i < 13; i++)
                soma += int.Parse(tempCnpj[i].ToString(System.Globalization.CultureInfo.InvariantCulture)) * multiplicador2[i];

            resto = (soma % 11);
            if (resto < 2) resto = 0;
            else resto = 11 - resto;

            // This is string concatenation, so "8" followed by 1 gives "81", which is compared
            // with the last two input digits.
            digito = digito + resto;

            if (!cnpj.EndsWith(digito)) return string.Empty;

            // The UInt64 conversion drops leading zeros, and the mask pads back to 14 digits, for
            // example 11222333000181 becomes 11.222.333/0001-81.
            return Convert.ToUInt64(cnpj).ToString(@"00\.000\.000\/0000\-00");
        }

        /// <summary>
        /// Checa se a string repassada no parametro é um cnpj valido, se sim retorna o mesmo formatado, caso contrário retorna uma exception com a validação
        /// </summary>
        public static string CheckCNPJ(string cnpj)
        {
            // Same mod-11 check as CheckCNPJIntegracao, but every failure throws a
            // BusinessException whose message holds the stripped digits.
            int[] multiplicador1 = new int[12] { 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int[] multiplicador2 = new int[13] { 6, 5, 4, 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };

            cnpj = System.Text.RegularExpressions.Regex.Replace(cnpj, @"[^\d]", "");

            // Wrong length fails at once, before any digit arithmetic.
            if (cnpj.Length != 14)
                throw new BusinessException("O código '" + cnpj + "' não é um CNPJ válido.");

            var tempCnpj = cnpj.Substring(0, 12);
            var soma = 0;

            for (var i = 0; i < 12; i++)
                soma += int.Parse(tempCnpj[i].ToString(System.Globalization.CultureInfo.InvariantCulture)) * multiplicador1[i];

            var resto = (soma % 11);
            if (resto < 2) resto = 0;
            else resto = 11 - resto;

            var digito = resto.ToString(System.Globalization.CultureInfo.InvariantCulture);
            tempCnpj = tempCnpj + digito;
            soma = 0;
            for (var i = 0; i < 13; i++)
                soma += int.Parse(tempCnpj[i].ToString(System.Globalization.CultureInfo.InvariantCulture)) * multiplicador2[i];

            resto = (soma % 11);
            if (resto < 2) resto = 0;
            else resto = 11 - resto;

            digito = digito + resto;

            // The computed pair must match the last two digits. Otherwise the input is rejected.
            if (!cnpj.EndsWith(digito))
                throw new BusinessException("O código '" + cnpj + "' não é um CNPJ válido.");

            // Returns the masked form, so a valid number is stored with the same punctuation
            // however it was typed.
            return Convert.ToUInt64(cnpj).ToString(@"00\.000\.000\/0000\-00");
        }

        /// <summary>
        /// Checa se as 8 primeiras posições do CNPJ do emitente são iguais as 8 primeiras do CNPJ do destinatário. Caso sejam, retorna True para o campo "IndicaMatrizFiscal",
        /// caso contrário retorna false.
        /// </summary>
        public static bool GetIndicaMatrizFiscal(string cnpjEmitente, string cnpjDestinatario)
        {
            // Only digits are kept, and then the first 8 digits of each number are compared. A
            // null argument makes Regex.Replace throw, and fewer than 8 digits make Substring
            // throw.
            cnpjEmitente = System.Text.RegularExpressions.Regex.Replace(cnpjEmitente, @"[^\d]", String.Empty);
            cnpjDestinatario = System.Text.RegularExpressions.Regex.Replace(cnpjDestinatario, @"[^\d]", String.Empty);
            // Example: 11.222.333/0001-81 and 11.222.333/0002-62 share 11222333 and give true.
            return cnpjEmitente.Substring(0, 8) == cnpjDestinatario.Substring(0, 8);
        }

        #endregion validações

        #region save
        /// <summary>
        /// realiza a persistência dos dados da Integração gravando os endereços de filiais e cadastrando terminais de filiais novas
        /// </summary>
        public ralmelio.entities.Empresa SaveIntegracao(ralmelio.entities.Empresa item) {

            // Validation and address selection happen first. A BusinessException here means
            // nothing below runs.
            item = PrepareIntegracao(item);

            // The list is guaranteed to exist so that the chosen addresses can be added to it.
            if (item.Enderecos == null) item.Enderecos = new List<ralmelio.entities.Endereco>();
            // The chosen delivery address is added only when no entry with its ID is already in
            // the list, which keeps it from being added twice.
            if (item.EnderecoEntrega?.ID.ToNullIfEmpty() != null && !item.Enderecos.Any(a => a.ID == item.EnderecoEntrega.ID)) {
                item.Enderecos.Add(item.EnderecoEntrega);
            }
            if (item.EnderecoCobranca?.ID.ToNullIfEmpty() != null && !item.Enderecos.Any(a => a.ID == item.EnderecoCobranca.ID)) {
                item.Enderecos.Add(item.EnderecoCobranca);
            }
            // The entity returned by the data layer replaces the caller's instance.
            item = _data.Save(item);

            return item;
        }

        /// <summary>
        /// Persiste os dados da entidade na base de dados.
        /// </summary>
        /// <param name="item">Instância preenchida.</param>
        /// <returns>Instância atualizada.</returns>
        public ralmelio.entities.Empresa Save(ralmelio.entities.Empresa item)
        {
            // Prepare may change CNPJ, ChaveExterna and the address references before the data
            // layer sees the item, and any BusinessException stops the save.
            item = Prepare(item);
            item = _data.Save(item);

            return item;
        }

        #endregion save

        #region delete
        /// <summary>
        /// Remove um item da base de dados.
        /// </summary>
        /// <param name="id">Chave integral do registro.</param>
        public void Delete(Guid id)
        {
            // Passes straight to the data layer, with none of the sales or child checks that
            // Prepare applies to terminals.
            _data.Delete(id);
        }

        #endregion delete

        #endregion Métodos de Manipulação
    }
}

/*
 * Reads and writes a typed settings object over the flat name/value rows handled by a Parametro
 * data object. Get loads every row, indexes them by name and converts each known key into a typed
 * field of entities.Config, resolving ID keys into related records. Save first calls Get, compares
 * each field of the incoming object with the stored one and writes back only the keys whose values
 * differ. Both methods share the Parametro property, which the constructors create alongside the
 * base setup.
 */
using System.Linq;

namespace ralmelio.data
{
  public class Config : data.Base<entities.Parametro>
  {

    /// <summary>
    /// Builds the inner Parametro with the same command builder and sync task provider passed to
    /// the base, so settings reads and writes go through the same setup.
    /// </summary>
    public Config(SQLCommandBuilder commandBuilder, ISyncTaskProvider syncTaskProvider) : base("Parameter", commandBuilder, syncTaskProvider)
    {
      this.Parametro = new Parametro(commandBuilder, syncTaskProvider);
    }

    /// <summary>
    /// Creates the Parametro with its parameterless constructor.
    /// </summary>
    public Config() : base("Parameter")
    {
      this.Parametro = new Parametro();
    }

    /// <summary>
    /// Makes one GetAll call and builds the whole object from that single snapshot, then runs a
    /// separate lookup for each related record.
    /// </summary>
    public entities.Config Get()
    {
      var lista = this.Parametro.GetAll();
      entities.Config item = null;
      // ToDictionary throws ArgumentException if two rows share a Nome. Valor is boxed to object
      // so the conversion extensions below apply to every entry.
      var dictionary = lista.ToDictionary(k => k.Nome, v => (object)v.Valor);

      item = new entities.Config()
      {
        Tema = dictionary.GetValue("Core.Tema").ToString(),
        InicioReformaTributaria = dictionary.GetValue("Core.InicioReformaTributaria").ToString(),
        ModoMiniMercado = dictionary.GetValue("Core.ModoMiniMercado").ToBoolean(),
        ContratoMiniMercado = dictionary.GetValue("Core.ContratoMiniMercado").ToString(),
        Varejo = new entities.ConfigVarejo()
        {
          ExcecoesProduto = new System.Collections.Generic.List<entities.ExcecaoProduto>(),
          ExcecoesCondicaoPagamento = new System.Collections.Generic.List<entities.ExcecaoCodicaoPagamento>(),
          PercentualProjecaoMeta = (dictionary.GetValue("Core.Varejo.PercentualProjecaoMeta")).ToFloat(0),
          ContaLancamento = new ContaContabil().Get(dictionary.GetValue("Core.Varejo.ContaLancamento.ID").ToGuid()),
          ContaLancamentoDinheiro = new ContaContabil().Get(dictionary.GetValue("Core.Varejo.ContaLancamentoDinheiro.ID").ToGuid()),
          ContaLancamentoDotacao = new ContaContabil().Get(dictionary.GetValue("Core.Varejo.ContaLancamentoDotacao.ID").ToGuid()),
          ContaLancamentoDinheiroDotacao = new ContaContabil().Get(dictionary.GetValue("Core.Varejo.ContaLancamentoDinheiroDotacao.ID").ToGuid()),
          SubcategoriaFinanceira = new CategoriaFinanceira().Get(dictionary.GetValue("Core.Varejo.SubcategoriaFinanceira.ID").ToGuid()),
          RateioCentroCusto = new RateioCentroCusto().Get(dictionary.GetValue("Core.Varejo.RateioCentroCusto.ID").ToGuid())
        },
        Financeiro = new entities.ConfigFinanceiro()
        {
          PercentualMulta = (dictionary.GetValue("Core.Financeiro.PercentualMulta")).ToFloat(0),
          PercentualJurosMoraDia = (dictionary.GetValue("Core.Financeiro.PercentualJurosMoraDia")).ToFloat(0),
          Migrate = new entities.ConfigMigrate()
          {
            Ativo = (dictionary.GetValue("Core.Financeiro.Migrate.Ativo")).ToBoolean(),
            TipoAmbiente = (dictionary.GetValue("Core.Financeiro.Migrate.TipoAmbiente")).ToEnum(entities.MigrateTipoAmbiente.Homologacao),
            HabilitarAuditoria = (dictionary.GetValue("Core.Financeiro.Migrate.HabilitarAuditoria")).ToBoolean()
          }
        }
      };
      return item;
    }

    /// <summary>
    /// Each Save call runs a full Get, including all related lookups, before it compares anything.
    /// Unchanged fields cause no write, so saving an identical object writes nothing.
    /// </summary>
    public entities.Config Save(entities.Config item)
    {
      var config = this.Get();
      // Both sides pass through ToNullIfEmpty before the comparison and before the write.
      if (item.Tema.ToNullIfEmpty() != config.Tema.ToNullIfEmpty())
        this.Parametro.Save("Core.Tema", item.Tema.ToNullIfEmpty());
    
      if (item.InicioReformaTributaria.ToNullIfEmpty() != config.InicioReformaTributaria.ToNullIfEmpty())
        this.Parametro.Save("Core.InicioReformaTributaria", item.InicioReformaTributaria.ToNullIfEmpty());

      if (item.ModoMiniMercado != config.ModoMiniMercado)
        this.Parametro.Save("Core.ModoMiniMercado", item.ModoMiniMercado);

      // This field is compared as-is, with no ToNullIfEmpty. A null value is written as an empty
      // string.
      if ((item.ContratoMiniMercado) != (config.ContratoMiniMercado))
        this.Parametro.Save("Core.ContratoMiniMercado", item.ContratoMiniMercado==null?"" :item.ContratoMiniMercado);

      // Nullable values default to 0 before the comparison. For example, item null against stored
      // 0 gives 0 == 0, so nothing is written.
      if (item.Varejo.PercentualProjecaoMeta.GetValueOrDefault(0) != config.Varejo.PercentualProjecaoMeta.GetValueOrDefault(0))
        this.Parametro.Save("Core.Varejo.PercentualProjecaoMeta", item.Varejo.PercentualProjecaoMeta.GetValueOrDefault(0));

      // If the related record is null, the ID expression becomes null. A stored ID with no item
      // record then differs, and null is saved.
      if (item.Varejo.ContaLancamento?.ID.ToNullIfEmpty() != config.Varejo.ContaLancamento?.ID.ToNullIfEmpty())
        this.Parametro.Save("Core.Varejo.ContaLancamento.ID", item.Varejo.ContaLancamento?.ID.ToNullIfEmpty());

      if (item.Varejo.ContaLancamentoDinheiro?.ID.ToNullIfEmpty() != config.Varejo.ContaLancamentoDinheiro?.ID.ToNullIfEmpty())
        this.Parametro.Save("Core.Varejo.ContaLancamentoDinheiro.ID", item.Varejo.ContaLancamentoDinheiro?.ID.ToNullIfEmpty());

      if (item.Varejo.ContaLancamentoDotacao?.ID.ToNullIfEmpty() != config.Varejo.ContaLancamentoDotacao?.ID.ToNullIfEmpty())
        this.Parametro.Save("Core.Varejo.ContaLancamentoDotacao.ID", item.Varejo.ContaLancamentoDotacao?.ID.ToNullIfEmpty());

      if (item.Varejo.ContaLancamentoDinheiroDotacao?.ID.ToNullIfEmpty() != config.Varejo.ContaLancamentoDinheiroDotacao?.ID.ToNullIfEmpty())
        this.Parametro.Save("Core.Varejo.ContaLancamentoDinheiroDotacao.ID", item.Varejo.ContaLancamentoDinheiroDotacao?.ID.ToNullIfEmpty());

      if (item.Varejo.SubcategoriaFinanceira?.ID.ToNullIfEmpty() != config.Varejo.SubcategoriaFinanceira?.ID.ToNullIfEmpty())
        this.Parametro.Save("Core.Varejo.SubcategoriaFinanceira.ID", item.Varejo.SubcategoriaFinanceira?.ID.ToNullIfEmpty());

      if (item.Varejo.RateioCentroCusto?.ID.ToNullIfEmpty() != config.Varejo.RateioCentroCusto?.ID.ToNullIfEmpty())
        this.Parametro.Save("Core.Varejo.RateioCentroCusto.ID", item.Varejo.RateioCentroCusto?.ID.ToNullIfEmpty());

      if (item.Financeiro.PercentualMulta.GetValueOrDefault(0) != config.Financeiro.PercentualMulta.GetValueOrDefault(0))
        this.Parametro.Save("Core.Financeiro.PercentualMulta", item.Financeiro.PercentualMulta.GetValueOrDefault(0));

      if (item.Financeiro.PercentualJurosMoraDia.GetValueOrDefault(0) != config.Financeiro.PercentualJurosMoraDia.GetValueOrDefault(0))
        this.Parametro.Save("Core.Financeiro.PercentualJurosMoraDia", item.Financeiro.PercentualJurosMoraDia.GetValueOrDefault(0));
      
      if (item.Financeiro.Migrate.Ativo.GetValueOrDefault(false) != config.Financeiro.Migrate.Ativo.GetValueOrDefault(false))
        this.Parametro.Save("Core.Financeiro.Migrate.Ativo", item.Financeiro.Migrate.Ativo.GetValueOrDefault(false));

      // Both sides default to Homologacao. The key is written as the enum's integer value, which
      // Get converts back with ToEnum.
      if (item.Financeiro.Migrate.TipoAmbiente.GetValueOrDefault(entities.MigrateTipoAmbiente.Homologacao) != config.Financeiro.Migrate.TipoAmbiente.GetValueOrDefault(entities.MigrateTipoAmbiente.Homologacao))
        this.Parametro.Save("Core.Financeiro.Migrate.TipoAmbiente", (int)item.Financeiro.Migrate.TipoAmbiente.GetValueOrDefault(entities.MigrateTipoAmbiente.Homologacao));
      
      if (item.Financeiro.Migrate.HabilitarAuditoria.GetValueOrDefault(false) != config.Financeiro.Migrate.HabilitarAuditoria.GetValueOrDefault(false))
        this.Parametro.Save("Core.Financeiro.Migrate.HabilitarAuditoria", item.Financeiro.Migrate.HabilitarAuditoria.GetValueOrDefault(false));

      // Returns the caller's object unchanged, not a fresh read. Any normalization applied during
      // the writes is not reflected in it.
      return item;
    }

    /// <summary>
    /// Shared by Get and Save for every parameter read and write. Because it is settable and
    /// virtual, a different Parametro instance can be put in its place.
    /// </summary>
    public virtual data.Parametro Parametro { get; set; }

  }

}

using System;
using System.ComponentModel;
using System.Web;

namespace ralmelio.app.Model
{
    /// <summary>
    /// Enum para uso na tela HomeController/Index
    /// </summary>
    public enum TipoPeriodo
    {
        Hoje,
        Ontem,
        /// <summary>
        /// The description holds display text with spaces and a digit, which the member name cannot
        /// contain.
        /// </summary>
        [Description("Últimos 7 dias")]
        Últimos_7_dias,
        [Description("No mês")]
        No_mês,
        [Description("No ano")]
        No_ano,
        Personalizar
    }
}

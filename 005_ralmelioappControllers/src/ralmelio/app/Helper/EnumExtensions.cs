using System;
using System.ComponentModel;

namespace ralmelio.app.Helper
{
    public static class EnumExtensions
    {
        /// <summary>
        /// O nome do valor para exibição: a sua Description, ou o nome com espaços no lugar de '_'
        /// (Liquidação_Nominal: "Liquidação Nominal"); nulo para nulo.
        /// </summary>
        public static string ReplaceFromEnum(this Enum value)
        {
            if (value == null)
                return null;
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description?.Description ?? value.ToString().Replace('_', ' ');
        }
    }
}

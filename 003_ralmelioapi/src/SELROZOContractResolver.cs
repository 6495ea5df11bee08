using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ralmelio.api
{
    /// <summary>
    /// The API's JSON contracts: members keep their names (clients read them without regard to
    /// case); nulls and default values are left out (WebApiConfig). Lists, empty ones too, are
    /// written: the receiving side walks them (VendaVarejo's Itens and Pagamentos).
    /// </summary>
    public class SELROZOContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            return base.CreateProperty(member, memberSerialization);
        }
    }
}

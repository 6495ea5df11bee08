using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ralmelio.api
{
    /// <summary>
    /// The API's JSON contracts: members keep their names (clients read them without regard to
    /// case), and, like nulls and default values (WebApiConfig), empty lists are left out.
    /// </summary>
    public class SELROZOContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.ShouldSerialize == null)
                property.ShouldSerialize = owner =>
                {
                    var list = property.ValueProvider.GetValue(owner) as IEnumerable;
                    return list == null || list.GetEnumerator().MoveNext();
                };
            return property;
        }
    }
}

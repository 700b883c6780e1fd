/*
 * Newtonsoft contract resolver that leaves out of serialization every property whose type is a
 * delegate or an expression tree, along with any property of unknown type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Flash.Utils.Misc.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Flash.Utils.Serialization.Json.ContractResolvers
{
    public class ContractResolverWithoutDelegates : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var props = base.CreateProperties(type, memberSerialization);

            // The type checks use IsAssignableFrom, so subclasses such as Action or
            // Expression<Func<int>> are removed too.
            var filteredProps = props
                                .Where(p => p.PropertyType != null)
                                .Where(p => p.PropertyType.IsDelegateType() == false)
                                .Where(p => p.PropertyType.IsExpressionType() == false)
                                .ToList();

            return filteredProps;
        }
    }
}

using System.Linq.Expressions;
using Flash.Common.Configuration;
using Flash.Configuration.Extensions;
using Flash.Storages.Cache.Abstractions;
using Flash.Storages.Cache.Abstractions.Extensions;
using Newtonsoft.Json.Linq;

#nullable enable
namespace Flash.Features.Business.SupportPackages.Core.Obfuscation;

internal abstract class ConfigJsonObfuscator<TConfig> : IFileObfuscator where TConfig : ConfigJson<TConfig>, new()
{
    private readonly ConfigCacheKey _cacheKey;
    
    private readonly Dictionary<string, string> _fieldsToObfuscate;
    private readonly ICacheService _cacheService;

    protected ConfigJsonObfuscator(ICacheService cacheService, ConfigCacheKey cacheKey)
    {
        _cacheService = cacheService;
        _cacheKey = cacheKey;
        _fieldsToObfuscate = new Dictionary<string, string>();
    }

    public string FilePath => GetPathForConfigFile();

    /// <summary>
    /// Registering the same member twice throws, because Dictionary.Add rejects a duplicate key.
    /// </summary>
    protected void AddFieldToObfuscate(Expression<Func<TConfig, string>> fieldToObfuscate, string valueToReplace)
    {
        var fieldToObfuscateName = GetMemberName(fieldToObfuscate);
        _fieldsToObfuscate.Add(fieldToObfuscateName, valueToReplace);
    }

    public string Obfuscate(string fileContent)
    {
        var value = JObject.Parse(fileContent);
        foreach (var fieldToObfuscate in _fieldsToObfuscate)
        {
            // The lookup ignores case and only looks at top-level properties. A registered field
            // that is absent from the file is skipped.
            var prop = value.Property(fieldToObfuscate.Key, StringComparison.InvariantCultureIgnoreCase);
            if (prop is not null)
            {
                prop.Value = fieldToObfuscate.Value;
            }
        }

        return value.ToString();
    }
    
    
    /// <summary>
    /// Accepts x =&gt; x.Prop either directly or wrapped in a conversion. Any other body, such as a
    /// method call, throws with the expression type in the message.
    /// </summary>
    private string GetMemberName<T>(Expression<T> expression)
    {
        switch (expression.Body)
        {
            case MemberExpression m:
                return m.Member.Name;
            case UnaryExpression u when u.Operand is MemberExpression m:
                return m.Member.Name;
            default:
                throw new NotImplementedException(expression.GetType().ToString());
        }
    }

    private string GetPathForConfigFile()
    {
        return $"{_cacheKey.GetPathForConfigFile()}.json";
    }
}

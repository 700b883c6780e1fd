/*
 * Picks one of the injected header sets by HeaderSetName. No match returns null, and two sets with
 * the same name make SingleOrDefault throw.
 */
namespace Flash.Connectors.SuiteConnector.Core.Client.Headers;

internal class CommonHeadersFactory : ICommonHeadersFactory
{
    private readonly IEnumerable<ICommonHeaders> _commonHeadersImplementations;

    public CommonHeadersFactory(IEnumerable<ICommonHeaders> commonHeadersImplementations)
    {
        _commonHeadersImplementations = commonHeadersImplementations;
    }

    public ICommonHeaders GetHeaderImplementation(string name) => _commonHeadersImplementations
        .SingleOrDefault(commonHeaders => commonHeaders.HeaderSetName == name);
}

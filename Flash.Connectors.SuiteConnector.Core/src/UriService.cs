using System.Collections.Generic;
using System.Globalization;
using Flash.Connectors.SuiteConnector.Abstractions.Api.Plate;
using Flash.DataModel.Database.Interface;
using Flash.DataModel.Suite;
using Flash.Storages.Cache.Abstractions;
using Microsoft.AspNetCore.WebUtilities;

namespace Flash.Connectors.SuiteConnector.Core;

/// <summary>
/// Provides auxiliary functionality for URI creation.
/// </summary>
internal class UriService
{
    private readonly ICacheService _cacheService;
    public UriService(ICacheService cacheService)
    {
        _cacheService = cacheService;
    }

    private SuiteConnectionSettings _suiteConfig => _cacheService.GetConfigCacheItem<SuiteConnectionSettings>(ConfigCacheKey.SuiteConnectionSettings);

    /// <summary>
    /// Creates absolute Uri from given template and suite endpoint base url.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateUri(string uriTemplate)
    {
        return string.Format(uriTemplate, _suiteConfig.Url);
    }

    /// <summary>
    /// Creates absolute Uri from given template and suite endpoint base url with specified notification parameter to append in template.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <param name="param">Suite notification as Uri parameter.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateUri(string uriTemplate, IFlashNotification param)
    {
        return string.Format(uriTemplate, _suiteConfig.Url, param.GetUuid());
    }

    /// <summary>
    /// Creates absolute Uri from given template and suite endpoint base url with specified plate query parameter to append in template.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <param name="param">Plate query parameters.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateUri(string uriTemplate, PlateQueryParameter param)
    {
        var queryStringData = new Dictionary<string, string>
        {
            { "barcode", param.Barcode },
            { "name", param.Name },
            { "sourceId", param.SourceId },
            { "statusesIn", param.Status },
        };
        var queryString = QueryHelpers.AddQueryString(string.Empty, queryStringData);
        return string.Format(uriTemplate, _suiteConfig.Url, queryString);
    }

    /// <summary>
    /// Creates absolute Uri from given template and suite endpoint base url with specified notification parameter to append in template.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <param name="url">Suite notification as Uri parameter.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateNewUri(string uriTemplate, string url) => string.Format(uriTemplate, url);

    /// <summary>
    /// Creates absolute Uri from given base endpoint url, template and specified integration notification parameter to append in created uri.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <param name="param">Suite notification parameter.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateUri(string uriTemplate, string param)
    {
        return string.Format(uriTemplate, _suiteConfig.Url, param);
    }

    /// <summary>
    /// Creates absolute Uri from given base endpoint url, template and specified image notification parameter to append in created uri.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <param name="param">Image notification parameter.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateUri(string uriTemplate, IFlashImageToUpload param)
    {
        return string.Format(uriTemplate, _suiteConfig.Url, param.GetUuid(), param.GetRunStepId(), param.Position);
    }

    /// <summary>
    /// Creates absolute Uri from given base endpoint url, template and specified supporting package notification parameter to append in created uri.
    /// </summary>
    /// <param name="uriTemplate">Absolute Uri template.</param>
    /// <param name="param">Supporting package notification parameter.</param>
    /// <returns>Absolute Uri.</returns>
    public string CreateUri(string uriTemplate, IFlashSupportPckgToUpload param)
    {
        string formattedFromDate = param.FromDate.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
        string formattedToDate = param.ToDate.ToString("yyyy-MM-dd'T'HH:mm:ss.fff", CultureInfo.InvariantCulture);
        return string.Format(uriTemplate, _suiteConfig.Url, formattedFromDate, formattedToDate);
    }
}

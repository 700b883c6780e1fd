/*
 * Holds a fixed set of path patterns and tests a request path against them, optionally adding the
 * OpenID discovery document path to the set.
 */
using Ralsatra.CommonInterfaces.Common.Models;
using Ralsatra.CommonInterfaces.Common.Models.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralsatra.CommonInterfaces.NorvoLio.BusinessLogic.Services.Common;

public class ExcludedEndpointsProvider : IExcludedEndpointsProvider
{
    /// <summary>
    /// Builds a fresh list on every read, so a caller that changes the result does not affect later
    /// reads.
    /// </summary>
    public IList<Exclusion> ExcludedEndpoints => new List<Exclusion>
    {
        new("/settings/", ComparisonType.Contains),
        new("/users-migration/local", ComparisonType.Contains),
        new("/roles/multiple/local", ComparisonType.Contains),
        new("/logs/local", ComparisonType.Contains),
        new("/logs/configuration", ComparisonType.Contains),
        new("/certificate/", ComparisonType.Contains),
        new("/swagger", ComparisonType.Contains),
        new("/health/local", ComparisonType.Contains),
        new("/", ComparisonType.Equal)
    };

    public bool IsExcluded(string value, bool includeDiscoveryEndpoint)
    {
        var excludedEndpoints = ExcludedEndpoints.ToList();

        if (includeDiscoveryEndpoint)
        {
            excludedEndpoints.Add(new Exclusion(".well-known/openid-configuration", ComparisonType.Contains));
        }

        // Contains entries match case-insensitively anywhere in the value, so "/API/Logs/Local/1"
        // hits "/logs/local". Equal entries need an exact, case-sensitive match, so only "/"
        // itself matches the root. A null value throws.
        return excludedEndpoints.Any(ee =>
            (value.ToLowerInvariant().Contains(ee.Value.ToLowerInvariant()) && ee.ComparisonType == ComparisonType.Contains) ||
            (value.Equals(ee.Value) && ee.ComparisonType == ComparisonType.Equal));
    }
}

/*
 * Registers ClientId and ClientSecret of the NorvoLioSettings config, so that both are replaced by
 * a fixed notice text whenever that file is added to a support package.
 */
using Flash.Common;
using Flash.Configuration;
using Flash.Storages.Cache.Abstractions;

#nullable enable

namespace Flash.Features.Business.SupportPackages.Core.Obfuscation.Obfuscators;

internal class NorvoLioSettingsObfuscator : ConfigJsonObfuscator<NorvoLioSettings>
{
    private const string OBFUSCATE_MESSAGE = "== VALUE HAS BEEN OBFUSCATED DURING SUPPORT PACKAGE CREATION ==";

    public NorvoLioSettingsObfuscator(ICacheService cacheService) : base(cacheService, ConfigCacheKey.NorvoLioSettings)
    {
        AddFieldToObfuscate(x => x.ClientId, OBFUSCATE_MESSAGE);
        AddFieldToObfuscate(x => x.ClientSecret, OBFUSCATE_MESSAGE);
    }
}

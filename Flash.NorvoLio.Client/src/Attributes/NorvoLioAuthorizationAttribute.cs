/*
 * Restricts controllers or actions to users holding any of the listed permissions.
 */
using System;
using System.Linq;
using Flash.NorvoLio.Client.Permissions;
using Microsoft.AspNetCore.Authorization;

namespace Flash.NorvoLio.Client.Attributes;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class NorvoLioAuthorizationAttribute: AuthorizeAttribute
{
    public NorvoLioAuthorizationAttribute(params NorvoLioPermission[] permissions)
    {
        if (permissions is not null && permissions.Any())
        {
            // Joins enum names, so (CSW_USER_LOGIN, CSW_PLATE_ALL_RUN) gives
            // "CSW_USER_LOGIN,CSW_PLATE_ALL_RUN"; with no permissions Roles stays unset.
            Roles = string.Join(',', permissions);
        }
    }
}

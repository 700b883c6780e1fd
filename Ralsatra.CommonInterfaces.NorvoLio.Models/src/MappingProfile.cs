/*
 * Builds one AutoMapper profile that declares how the program's entities convert to and from the
 * DTOs for roles, role groups, users, IdentityServer clients and logs. The maps are registered
 * once, in the constructor, and run only when a mapper built from this profile is asked to
 * convert. Several maps work together: role group link rows become role view models through the
 * RoleRoleGroup map, and the UserRoleGroup maps flatten a join row into the model on its far side.
 * Maps created with MemberList.Destination make configuration validation fail unless every
 * destination member is mapped or ignored. The two log maps rely only on matching member names.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;
using Ralsatra.CommonInterfaces.NorvoLio.Entities.Models;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Configurations;
using Client = IdentityServer4.Models.Client;
using Secret = IdentityServer4.Models.Secret;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models
{
    public class MappingProfile : Profile
    {
        /// <summary>
        /// Only map declarations happen here, so the order of the CreateMap calls does not change
        /// how any single map behaves.
        /// </summary>
        public MappingProfile()
        {
            #region Roles
            // Generic Role
            CreateMap<Role, RoleViewModel>()
                .ForMember(dest => dest.ClientId, configExpression =>
                {
                    // The role's client is flattened to its ClientId string rather than copied as
                    // a nested object.
                    configExpression.MapFrom(src => src.Client.ClientId);
                });
            CreateMap<RoleViewModel, Role>(MemberList.Destination);
            // New roles get derived fields that the caller does not supply.
            CreateMap<AddableRole, Role>(MemberList.Destination)
                .ForMember(dest => dest.NormalizedName, configExpression =>
                {
                    // The normalized name is the invariant upper-case form of the name, for
                    // example "admin" becomes "ADMIN".
                    configExpression.MapFrom(src => src.Name.ToUpperInvariant());
                })
                .ForMember(dest => dest.ConcurrencyStamp, configExpression =>
                {
                    // Each mapping call produces a fresh GUID string, so two roles mapped from the
                    // same input still get different stamps.
                    configExpression.MapFrom(src => Guid.NewGuid().ToString());
                });

            // Role Group with roles
            CreateMap<RoleGroup, RoleGroupLightModel>()
                .ForMember(dest => dest.Roles, configExpression =>
                { configExpression.MapFrom(src => src.Roles); });

            // Role Group for Roles page
            CreateMap<RoleGroup, RoleGroupViewModel>()
                .ForMember(dest => dest.ClientId, configExpression =>
                {
                    // A role group may have no client, in which case ClientId is null.
                    configExpression.MapFrom(z => z.Client != null ? z.Client.ClientId : null);
                })
                .ForMember(dest => dest.Roles, configExpression =>
                {
                    // The source elements are RoleRoleGroup link rows, so each one is converted by
                    // the RoleRoleGroup to RoleViewModel map further down.
                    configExpression.MapFrom(src => src.Roles);
                });

            // Mapping from Roles page to entity
            // This requires special configuration as the Role entities have a linking child entity 
            // RoleRoleGroup and this cannot be mapped automatically as AutroMapper doesn't know how to 
            // map the IEnumerable<RoleViewModel> to a RoleRoleGroup linking entity.
            // (we can't construct the entity directly since it requires the roleGroupId which might not be set properly yet)
            CreateMap<RoleGroupViewModel, RoleGroup>()
                .ForMember(dest => dest.Roles, configExpression =>
                {
                    // Builds one link row per role in the view model and pairs each role Id with
                    // the view model's own Id, because the destination's Id is ignored. For
                    // example, roles 3 and 7 on group 12 give the links (3,12) and (7,12).
                    configExpression.MapFrom(z => z.Roles.Select(x =>
                                              new RoleRoleGroup() 
                                              { 
                                                RolesId = x.Id, 
                                                RoleGroupsId = z.Id 
                                              }));
                })
                .ForMember(dest => dest.Users, configExpression =>
                {
                    // Users are not carried by this view model, so they are left as they are on
                    // the target entity.
                    configExpression.Ignore();
                })
                .ForMember(dest => dest.Id, configExpression =>
                {
                    // The key is not overwritten, which keeps the identity of an existing entity
                    // when mapping onto it.
                    configExpression.Ignore();
                })
                .ForMember(dest => dest.Client, configExpression =>
                {
                    configExpression.Ignore();
                })
                .ForMember(dest => dest.ClientId, configExpression =>
                {
                    // The client link cannot be changed through this map, and neither can the
                    // client navigation ignored just above.
                    configExpression.Ignore();
                });

            // Every destination member has to match a source member by name, or configuration
            // validation reports it.
            CreateMap<UpdateableRoleGroup, RoleGroup>(MemberList.Destination);

            // Flattens a link row into a role view model by reading each field from the linked
            // Role, so a role group's Roles collection can be shown as plain roles.
            CreateMap<RoleRoleGroup, RoleViewModel>()
                .ForMember(dest => dest.ClientId, configExpression =>
                {
                    // The client id is taken two levels down, through the role and then its
                    // client.
                    configExpression.MapFrom(z => z.Role.Client.ClientId);
                })
                .ForMember(dest => dest.Name, configExpression =>
                { 
                    configExpression.MapFrom(z => z.Role.Name); 
                })
                .ForMember(dest => dest.Description, configExpression =>
                {
                    configExpression.MapFrom(z => z.Role.Description);
                })
                .ForMember(dest => dest.DisplayName, configExpression =>
                {
                    configExpression.MapFrom(z => z.Role.DisplayName);
                })
                .ForMember(dest => dest.IsRequired, configExpression =>
                {
                    configExpression.MapFrom(z => z.Role.IsRequired);
                })
                .ForMember(dest => dest.RequireAssignedUser, configExpression =>
                {
                    configExpression.MapFrom(z => z.Role.RequireAssignedUser);
                })
                .ForMember(dest => dest.Id, configExpression =>
                {
                    // The Id comes from the role, not from the link row, so it identifies the role
                    // itself.
                    configExpression.MapFrom(z => z.Role.Id);
                })
                .ForMember(dest => dest.ConcurrencyStamp, configExpression =>
                {
                    // The role's concurrency stamp travels with the view model, so a later update
                    // can be compared against it.
                    configExpression.MapFrom(z => z.Role.ConcurrencyStamp);
                });
            #endregion

            #region Client
            // IDS Client
            // Mapping to IDS entity - we ignore properties we don't want
            CreateMap<ClientViewModel, IdentityServer4.EntityFramework.Entities.Client>(MemberList.None)
                .ForMember(dest => dest.Id, configExpression =>
                {
                    // MemberList.None turns off validation for this map. Members not named here
                    // are still filled by name matching, while these three are spelled out.
                    configExpression.MapFrom(src => src.Id);
                })
                .ForMember(dest => dest.ClientId, configExpression =>
                {
                    configExpression.MapFrom(src => src.ClientId);
                })
                .ForMember(dest => dest.ClientName, configExpression =>
                {
                    configExpression.MapFrom(src => src.ClientName);
                });

            // Mapping from IDS entity
            CreateMap<IdentityServer4.EntityFramework.Entities.Client, ClientViewModel>();
            #endregion

            #region Users
            CreateMap<User, UserLightModel>();
            CreateMap<User, UserViewModel>()
                .ForMember(dest => dest.Password, configExpression => { configExpression.Ignore(); })
                .ForMember(dest => dest.Roles, configExpression =>
                { 
                    // Each user-role link row is reduced to its Role before the role collection is
                    // mapped.
                    configExpression.MapFrom(src => src.UserRoles.Select(x => x.Role));
                })
                .ReverseMap()
                .ForMember(dest => dest.CachedAt, configExpression =>
                {
                    // Applies to the reverse direction, from view model to User, so a cached
                    // timestamp on the entity is never overwritten.
                    configExpression.Ignore();
                })
                .ForAllMembers(configExpression =>
                {
                    // In the reverse direction a null source value is skipped, so the destination
                    // keeps its current value. For example, a view model with a null Email mapped
                    // onto an existing user leaves that user's Email unchanged. Non-nullable
                    // members such as bools always copy.
                    configExpression.Condition((_, _, srcMember, _) => srcMember != null);
                });

            CreateMap<UpdateableUser, User>(MemberList.Destination)
                .ForMember(z => z.Id, configExpression => { configExpression.Ignore(); })
                .ForMember(dest => dest.IsEditable, configExpression =>
                {
                    // Users mapped through this update map are always marked editable, whatever
                    // the input says.
                    configExpression.MapFrom(src => true);
                });

            // Defaults for a newly added user: active, editable and, unless told otherwise, forced
            // to change password.
            CreateMap<AddableUser, User>(MemberList.Destination)
                .ForMember(dest => dest.IsActive, configExpression =>
                {
                    configExpression.MapFrom(src => true);
                })
                .ForMember(dest => dest.IsEditable, configExpression =>
                {
                    configExpression.MapFrom(src => true);
                })
                .ForMember(dest => dest.IsPasswordChangeForced, configExpression =>
                {
                    // A null ForceChangePassword means true, and an explicit false is kept as
                    // false.
                    configExpression.MapFrom(src => src.ForceChangePassword ?? true);
                })
                // NOTE: this is deprecated in favor of IsPasswordChangeForced but still available for legacy clients
                .ForMember(dest => dest.MustChangePassword, configExpression =>
                {
                    // The older flag receives the same value, so both flags always agree for a
                    // newly added user.
                    configExpression.MapFrom(src => src.ForceChangePassword ?? true);
                })
                .ForMember(z => z.PasswordHash, configExpression => { configExpression.Ignore(); })
                .ForMember(z => z.UserRoles, configExpression => { configExpression.Ignore(); })
                .ForMember(z => z.RoleGroups, configExpression => { configExpression.Ignore(); })
                .ForSourceMember(z => z.Roles, configExpression => { configExpression.DoNotValidate(); })
                .ForSourceMember(z => z.Password, configExpression => { configExpression.DoNotValidate(); })
                .ForSourceMember(z => z.ForceChangePassword, configExpression => { configExpression.DoNotValidate(); });

            // A user updating their own record can only reach members that share names with
            // UpdateableOwnUser, and validation requires all destination members to match.
            CreateMap<UpdateableOwnUser, User>(MemberList.Destination);

            // NOTE: fix for EF core: https://github.com/dotnet/efcore/issues/16707
            CreateMap<UserRoleGroup, RoleGroupLightModel>()
                .ForMember(z => z.Id, configExpression =>
                {
                    // The group Id comes from the link's foreign key, so it does not depend on the
                    // RoleGroup navigation being loaded.
                    configExpression.MapFrom(z => z.RoleGroupsId);
                })
                .ForMember(z => z.Name, configExpression =>
                {
                    configExpression.MapFrom(z => z.RoleGroup.Name);
                })
                .ForMember(z => z.ClientId, configExpression =>
                {
                    // Reads the client only when the group's ClientId has a value, and returns
                    // null otherwise.
                    configExpression.MapFrom(z => z.RoleGroup.ClientId.HasValue ? z.RoleGroup.Client.ClientId : null);
                })
                .ForMember(z => z.Description, configExpression =>
                {
                    configExpression.MapFrom(z => z.RoleGroup.Description);
                })
                .ForMember(z => z.Roles, configExpression =>
                {
                    // The group's link rows are reduced to their Role entities.
                    configExpression.MapFrom(z => z.RoleGroup.Roles.Select(x => x.Role));
                })
                .ReverseMap();
            // Flattens a user-role-group link into the linked user's light model, and ReverseMap
            // also registers the opposite direction.
            CreateMap<UserRoleGroup, UserLightModel>()
                .ForMember(z => z.Id, configExpression =>
                {
                    configExpression.MapFrom(z => z.User.Id);
                })
                .ForMember(z => z.Email, configExpression =>
                {
                    configExpression.MapFrom(z => z.User.Email);
                })
                .ForMember(z => z.FirstName, configExpression =>
                {
                    configExpression.MapFrom(z => z.User.FirstName);
                })
                .ForMember(z => z.LastName, configExpression =>
                {
                    configExpression.MapFrom(z => z.User.LastName);
                })
                .ForMember(z => z.PhoneNumber, configExpression =>
                {
                    configExpression.MapFrom(z => z.User.PhoneNumber);
                })
                .ForMember(z => z.UserName, configExpression =>
                {
                    configExpression.MapFrom(z => z.User.UserName);
                })
                .ReverseMap();
            #endregion

            #region Mapping IDS
            // Converts the program's client configuration into an IdentityServer4 client model,
            // renaming Id and Name to ClientId and ClientName.
            CreateMap<IdentityServerClient, Client>(MemberList.Destination)
                            .ForMember(dest => dest.ClientId, configExpression =>
                            {
                                configExpression.MapFrom(src => src.Id);
                            })
                            .ForMember(dest => dest.ClientName, configExpression =>
                            {
                                configExpression.MapFrom(src => src.Name);
                            })
                            .ForMember(dest => dest.ClientSecrets, configExpression =>
                            {
                                // The configured plain secret is hashed with IdentityServer4's
                                // Sha256 extension and stored as the client's only secret.
                                configExpression.MapFrom(src => new List<Secret>()
                                {
                                    {
                                        new Secret(IdentityServer4.Models.HashExtensions.Sha256(src.Secret))
                                    }
                                });
                            })
                            .ForMember(dest => dest.AllowedScopes, configExpression =>
                            {
                                // The scopes and grant types lists are copied straight into the
                                // allowed sets.
                                configExpression.MapFrom(src => src.Scopes);
                            })
                            .ForMember(dest => dest.AllowedGrantTypes, configExpression =>
                            {
                                configExpression.MapFrom(src => src.GrantTypes);
                            })
                            .ForSourceMember(z => z.Secret, configExpression =>
                            {
                                // Secret has no same-named destination and is used only inside the
                                // hash expression, so it is exempted from source-member
                                // validation.
                                configExpression.DoNotValidate();
                            });
            #endregion

            #region Log Management

            // When fetching previews of Audit Log Data
            CreateMap<Log, LogReadModel>();

            // When fetching Log Rollover Policy
            CreateMap<LogRolloverPolicy, LogRolloverPolicyViewModel>();
            #endregion
        }
    }
}

// Stand-in for IdentityServer4.EntityFramework.Mappers.PersistedGrantMappers (written by hand).
using Entities = IdentityServer4.EntityFramework.Entities;

namespace IdentityServer4.EntityFramework.Mappers
{
    public static class PersistedGrantMappers
    {
        public static IdentityServer4.Models.PersistedGrant ToModel(this Entities.PersistedGrant entity)
        {
            return entity == null ? null : new IdentityServer4.Models.PersistedGrant
            {
                Key = entity.Key, Type = entity.Type, SubjectId = entity.SubjectId, ClientId = entity.ClientId,
                CreationTime = entity.CreationTime, Expiration = entity.Expiration, Data = entity.Data
            };
        }

        public static void UpdateEntity(this IdentityServer4.Models.PersistedGrant model, Entities.PersistedGrant entity)
        {
            entity.Key = model.Key;
            entity.Type = model.Type;
            entity.SubjectId = model.SubjectId;
            entity.ClientId = model.ClientId;
            entity.CreationTime = model.CreationTime;
            entity.Expiration = model.Expiration;
            entity.Data = model.Data;
        }
    }
}

/*
 * FluentValidation rules for migrated users: first and last names must be non-null and non-empty,
 * while other fields, including Id and PasswordHash, are not checked here.
 */
using FluentValidation;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Validators
{
    public class MigrationUserValidator : AbstractValidator<MigrationUser>
    {
        public MigrationUserValidator()
        {
            RuleFor(x => x.FirstName).NotNull().NotEmpty();
            RuleFor(x => x.LastName).NotNull().NotEmpty();
        }
    }
}

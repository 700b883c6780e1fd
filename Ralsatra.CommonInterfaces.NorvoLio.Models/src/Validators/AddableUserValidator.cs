/*
 * FluentValidation rules for a new user: first and last names must be present and non-empty.
 */
using FluentValidation;
using Ralsatra.CommonInterfaces.NorvoLio.Models.Dtos;

namespace Ralsatra.CommonInterfaces.NorvoLio.Models.Validators
{
    public class AddableUserValidator : AbstractValidator<AddableUser>
    {
        public AddableUserValidator()
        {
            RuleFor(x => x.FirstName).NotNull().NotEmpty();
            RuleFor(x => x.LastName).NotNull().NotEmpty();
            // NotNull only, so an empty UserName passes this rule.
            RuleFor(x => x.UserName).NotNull();
        }
    }
}

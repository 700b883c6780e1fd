/*
 * FluentValidation base class that reports a null model as a single failure with an empty property
 * name. Returning false ends validation with that result; non-null models go on to the normal
 * rules.
 */
using FluentValidation;
using FluentValidation.Results;

namespace Flash.Utils.Validators
{
    public class BaseValidator<TModel> : AbstractValidator<TModel>
    {
        protected override bool PreValidate(ValidationContext<TModel> context, ValidationResult result)
        {
            if (context.InstanceToValidate == null)
            {
                result.Errors.Add(new ValidationFailure("", "Model cannot be null"));
                return false;
            }

            return base.PreValidate(context, result);
        }
    }
}

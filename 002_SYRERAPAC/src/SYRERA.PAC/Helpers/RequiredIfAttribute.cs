/*
 * Marks a property as required only when a named sibling property holds one of the given values,
 * and then rejects null or empty text.
 */
using System.ComponentModel.DataAnnotations;
namespace SYRERA.PAC.Helpers
{



    public class RequiredIfAttribute : ConditionalValidationAttribute
    {
        public RequiredIfAttribute(string dependentPropertyName, params string[] dependentPropertyValues) : base(dependentPropertyName, dependentPropertyValues)
        {
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // The sibling is found by name through reflection. A misspelled or absent property
            // gives null, so the requirement never applies.
            var dependentPropertyValue = validationContext.ObjectType.GetProperty(DependentPropertyName)?.GetValue(validationContext.ObjectInstance);

            if (IsDependentPropertyValueValid(dependentPropertyValue))
            {
                // The value is judged by its ToString(), so an empty string fails but whitespace
                // passes.
                if (value is null || string.IsNullOrEmpty(value.ToString()))
                {
                    return new ValidationResult(ErrorMessage);
                }
            }

            return ValidationResult.Success!;

        }

    }
}

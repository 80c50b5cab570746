/*
 * Base for validation attributes that act only when another property of the validated object holds
 * one of a set of listed values.
 */
using System.Linq;
using System.ComponentModel.DataAnnotations;
namespace SYRERA.PAC.Helpers
{
    public class ConditionalValidationAttribute : ValidationAttribute
    {

        protected string DependentPropertyName { get; }
        protected string[] DependentPropertyValues { get; }

        protected ConditionalValidationAttribute(string dependentPropertyName, string[] dependentPropertyValues)
        {
            DependentPropertyName = dependentPropertyName;
            DependentPropertyValues = dependentPropertyValues;
        }
        protected bool IsDependentPropertyValueValid(object dependentPropertyValue)
        {

            // The comparison uses the value's ToString(), so an int 1 matches "1" and an enum
            // matches by member name. A null dependent value never matches.
            if (dependentPropertyValue is not null && DependentPropertyValues.Contains(dependentPropertyValue.ToString()))
            {
                return true;
            }

            return false;

        }
    }
}

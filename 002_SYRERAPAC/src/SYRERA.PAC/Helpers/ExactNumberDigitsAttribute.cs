/*
 * Fails any non-null value that is not an int, or an int whose text is longer than the configured
 * digit count, with a message naming the field. Null passes and is left to other validators.
 */
using System.ComponentModel.DataAnnotations;
namespace SYRERA.PAC.Helpers
{
    public class ExactNumberDigitsAttribute : ValidationAttribute
    {
        private readonly int _exactDigits;
        private readonly string _field;

        public ExactNumberDigitsAttribute(int exactDigits, string field)
        {
            _exactDigits = exactDigits;
            _field = field;
        }

        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {

            if (value is null)
            {
                return ValidationResult.Success; // Dejar que [Required] maneje los valores nulos
            }

            if (value is int numberValue)
            {
                // The length comes from ToString(), so a minus sign counts: with a limit of 3, 999
                // passes but -99 also uses three characters.
                string stringValue = numberValue.ToString();

                if (stringValue.Length <= _exactDigits)
                {
                    return ValidationResult.Success;
                }
            }

            ErrorMessage = $"El campo {_field} debe igual o menor a {_exactDigits} dígitos.";
            return new ValidationResult(ErrorMessage);
        }
    }
}

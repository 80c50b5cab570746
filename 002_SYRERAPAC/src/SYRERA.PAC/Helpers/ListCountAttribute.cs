/*
 * Requires a list's element count to lie within a minimum and a maximum, both inclusive. Null, and
 * any value that is not an IList, pass.
 */
using System.Collections;
using System.ComponentModel.DataAnnotations;
namespace SYRERA.PAC.Helpers
{
    public class ListCountAttribute : ValidationAttribute
    {

        private readonly int _minCount;  // Valor mínimo permitido
        private readonly int _maxCount;     // Valor máximo permitido

        public ListCountAttribute(int minCount, int maxCount)
        {
            _minCount = minCount;
            _maxCount = maxCount;

        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {

            if (value == null)
                return ValidationResult.Success; // Dejar que [Required] maneje los valores nulos

            if (value is IList list)
            {
                int count = list.Count;

                // With minCount 1 and maxCount 5, an empty list fails and a list of five passes.
                // Arrays and List<T> implement IList, so both are checked.
                if (count < _minCount || count > _maxCount)
                    return new ValidationResult($"La cantidad de elementos debe ser mayor que {_minCount} y menor que {_maxCount}");
            }

            return ValidationResult.Success;
        }
    }
}

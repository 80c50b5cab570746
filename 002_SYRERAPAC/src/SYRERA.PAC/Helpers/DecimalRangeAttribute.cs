/*
 * Checks that a decimal, or a string that parses as one, has at most a given number of integer
 * digits and a fractional part whose length lies within a minimum and maximum. Null and zero pass,
 * while any other type or an unparsable string fails. The nested subclass fixes the fraction range
 * at 0 to 4 digits.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace SYRERA.PAC.Helpers
{
    public class DecimalRangeAttribute : ValidationAttribute
    {
        private readonly int _integerDigits;
        private readonly int _decimalDigitsMin;
        private readonly int _decimalDigitsMax;

        public DecimalRangeAttribute(int integerDigits, int decimalDigitsMin, int decimalDigitsMax)
        {
            _integerDigits = integerDigits;
            _decimalDigitsMin = decimalDigitsMin;
            _decimalDigitsMax = decimalDigitsMax;
        }

        public override bool IsValid(object value)
        {
            // Si no hay valor, no aplicamos la validación aquí
            if (value == null)
                return true;

            if (value is decimal decimalValue)
            {
                // Tratamos 0 como un caso especial: siempre válido
                if (decimalValue == 0m)
                    return true;

                // The format writes no trailing zeros and no group separators, so 12.50m becomes
                // "12.5" with one decimal digit; if the minimum is 2, that value fails.
                var stringValue = decimalValue.ToString("0.############################"); // 28 dígitos máximo
                var decimalPointIndex = stringValue.IndexOf('.');

                if (decimalPointIndex == -1) // Solo enteros
                    return stringValue.Length <= _integerDigits;

                var integerDigitsCount = decimalPointIndex;
                var decimalDigitsCount = stringValue.Length - decimalPointIndex - 1;
                var decimalDigits = stringValue.Substring(decimalPointIndex + 1);

                // The "0" before the point guarantees at least one integer digit, so 0.75m counts
                // 1. With integerDigits 3, 1234.5m counts 4 and fails.
                return integerDigitsCount >= 1 && integerDigitsCount <= _integerDigits &&
                       decimalDigitsCount >= _decimalDigitsMin &&
                       decimalDigitsCount <= _decimalDigitsMax;
            }
            else if (value is string stringValue && decimal.TryParse(stringValue, out var parsedDecimal))
            {
                // Normalising also drops leading zeros, so "007" becomes "7" before the
                // integer-only length check.
                var normalizedValue = parsedDecimal.ToString("0.############################");
                var decimalPointIndex = normalizedValue.IndexOf('.');

                if (decimalPointIndex == -1) // Solo enteros
                    return normalizedValue.Length <= _integerDigits;

                var integerDigitsCount = decimalPointIndex;
                var decimalDigits = stringValue.Substring(decimalPointIndex + 1);

                return integerDigitsCount >= 1 && integerDigitsCount <= _integerDigits &&
                       decimalDigits.Length >= _decimalDigitsMin &&
                       decimalDigits.Length <= _decimalDigitsMax;
            }

            return false;
        }

        /// <summary>
        /// Only the integer digit limit is taken from the caller; any fraction of up to four digits
        /// is accepted.
        /// </summary>
        public class DecimalRangeWithDefaultAttribute : DecimalRangeAttribute
        {
            public DecimalRangeWithDefaultAttribute(int integerDigits)
                : base(integerDigits, 0, 4) // Valores por defecto
            {
            }
        }
    }
}

using SYRERA.PAC.Enums;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SYRERA.PAC.Core
{
    /// <summary>
    /// Validaciones de formato de los campos de la factura electronica (Fase II DGI).
    /// </summary>
    public class PACValidations
    {
        #region "Singleton"
        private static readonly object padlock = new object();

        private static PACValidations instance = null;

        public PACValidations()
        {
        }

        public static PACValidations Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new PACValidations();
                    }

                    return instance;
                }
            }
        }
        #endregion

        private static readonly string[] naturalezaOperacion = { "01", "02", "10", "11", "12", "13", "14", "20", "21" };

        private static readonly string[] incoterms = { "EXW", "FCA", "FAS", "FOB", "CFR", "CIF", "CPT", "CIP", "DAP", "DPU", "DAT", "DDP" };

        /// <summary>
        /// Codigo de dos digitos mayor que min y hasta max.
        /// </summary>
        public bool ValidateNumberCodes(string min, string max, string code)
        {
            if (code == null || !Regex.IsMatch(code, @"^\d{2}$"))
                return false;

            int value = int.Parse(code);
            return value > int.Parse(min) && value <= int.Parse(max);
        }

        /// <summary>
        /// Solo digitos, exactamente la longitud indicada.
        /// </summary>
        public bool ValidateSeries(string value, string length)
        {
            return value != null && Regex.IsMatch(value, @"^\d{" + int.Parse(length) + "}$");
        }

        /// <summary>
        /// Fecha con zona horaria (2019-06-20T10:22:53-05:00); vacia solo si no es requerida.
        /// </summary>
        public bool ValidateTZDates(string date, bool required)
        {
            if (string.IsNullOrEmpty(date))
                return !required;

            return Regex.IsMatch(date, RegularExpressionEnums.FormatoFecha)
                && DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
        }

        /// <summary>
        /// Naturaleza de la operacion segun el catalogo de la DGI.
        /// </summary>
        public bool ValidateOperation(string iNatOp)
        {
            return naturalezaOperacion.Contains(iNatOp);
        }

        /// <summary>
        /// El valor es uno de los dos permitidos.
        /// </summary>
        public bool ValidateOneDigit(string a, string b, string value)
        {
            return value == a || value == b;
        }

        /// <summary>
        /// Texto no nulo con longitud entre min y max.
        /// </summary>
        public bool ValidateStringLength(int min, int max, string value)
        {
            return value != null && value.Length >= min && value.Length <= max;
        }

        /// <summary>
        /// RUC o cedula: letras, digitos y guiones, entre 5 y 20 caracteres.
        /// </summary>
        public bool ValidateCID(string ruc)
        {
            return ruc != null && ruc.Length >= 5 && ruc.Length <= 20 && Regex.IsMatch(ruc, @"^[A-Za-z0-9]+(-[A-Za-z0-9]+)*$");
        }

        public bool ValidatePhoneNumber(string phone)
        {
            return phone != null && Regex.IsMatch(phone, RegularExpressionEnums.FormatoTelefono);
        }

        public bool ValidateEmail(string email, int max)
        {
            return email != null && email.Length <= max && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// Numero con 1 a intDigits digitos enteros y hasta decDigits decimales (1-11p2, 1-9p2-6).
        /// </summary>
        public bool ValidateDecimals(int intDigits, int decDigits, string value)
        {
            return value != null && Regex.IsMatch(value, @"^\d{1," + intDigits + @"}(\.\d{1," + decDigits + "})?$");
        }

        /// <summary>
        /// 0 si el valor viene vacio, de lo contrario el decimal.
        /// </summary>
        public decimal decimalNullVerificator(string value)
        {
            return string.IsNullOrEmpty(value) ? 0 : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Monto del ITBMS segun la tasa: 00 0%, 01 7%, 02 10%, 03 15%.
        /// </summary>
        public double CalculateTAX(string dTasaITBMS, double amount)
        {
            switch (dTasaITBMS)
            {
                case "01": return amount * 0.07;
                case "02": return amount * 0.10;
                case "03": return amount * 0.15;
                default: return 0;
            }
        }

        /// <summary>
        /// Cantidad de decimales del valor.
        /// </summary>
        public int QtyDecimals(decimal value)
        {
            string text = value.ToString(CultureInfo.InvariantCulture);
            return text.Contains('.') ? text.Length - text.IndexOf('.') - 1 : 0;
        }

        public bool ValidateINCOTERMS(string code)
        {
            return incoterms.Contains(code);
        }

        /// <summary>
        /// Codigo de moneda ISO 4217 o ZZZ.
        /// </summary>
        public bool ValidateDivisa(string code)
        {
            return code == "ZZZ" || CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Any(c => new RegionInfo(c.Name).ISOCurrencySymbol == code);
        }

        /// <summary>
        /// a por b es igual a c, a dos decimales.
        /// </summary>
        public bool ValidateMultiplication(double a, double b, double c)
        {
            return Math.Round(a * b, 2, MidpointRounding.AwayFromZero) == Math.Round(c, 2, MidpointRounding.AwayFromZero);
        }
    }
}

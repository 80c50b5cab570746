namespace SYRERA.PAC.Enums
{
    public static class RegularExpressionEnums
    {
        /// <summary>
        /// Patron para validar formatos de telefono.
        /// </summary>
        public const string FormatoTelefono = @"^\d{3,4}(?: [ -] \d{3,4})?-?\d{4}$";

        /// <summary>
        /// 2019-06-20T10:22:53-05:00
        /// Patron para validar formatos de hora con zona horaria.
        /// </summary>
        public const string FormatoFecha = @"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}-05:00$";

        /// <summary>
        /// 2019-06-20
        /// Patron para validar formatos de fecha.
        /// </summary>
        public const string FormatoFechaCorta = @"^\d{4}-\d{2}-\d{2}$";
    }
}

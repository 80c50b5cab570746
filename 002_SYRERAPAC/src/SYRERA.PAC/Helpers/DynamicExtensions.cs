namespace SYRERA.PAC.Helpers
{
    public static class DynamicExtensions
    {
        ///<summary>
        /// Obtiene el valor de la propiedad como int
        /// </summary>
        public static int GetPropertyAsInt(this object obj, string propertyName)
        {
            if (obj is null)
                return 0;

            var prop = obj.GetType().GetProperty(propertyName);
            return prop is not null ? (int) prop.GetValue(obj) : 0;
        }

        ///<summary>
        /// Obtiene el valor de la propiedad como string
        /// </summary>
        public static string GetPropertyAsString(this object obj, string propertyName)
        {
            if (obj is null)
                return null!;

            var prop = obj.GetType().GetProperty(propertyName);
            return prop is not null ? (string) prop.GetValue(obj) : null!;
        }
    }
}

using SYRERA.PAC.Enums;
using System;

namespace SYRERA.PAC.Enums
{
    /// <summary>
    /// Para extraer la descripcion de un codigo
    /// Basado en
    /// #12069 / #10816
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// Método helper que extrae la descripción 
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attributes = (System.ComponentModel.DescriptionAttribute[])field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);

            return attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        /// <summary>
        /// Método que se encarga de retornar la descripción de los códigos del DGI
        /// </summary>
        public static string GetDescription(string codigos, string diccionario)
        {
            if (string.IsNullOrEmpty(codigos) || string.IsNullOrEmpty(diccionario))
            {
                return string.Empty;
            }

             if (CodigosFEModels.CodeDescriptions.TryGetValue(diccionario + codigos, out string value))
                return value;
            return string.Empty;
        }

        //#16909. Método que se encarga de traducir los mensajes de error que están en inglés.
        public static string GetTraduccion(string mensaje)
        {
            foreach (var item in DictionaryTraductorFE.MensajeErrorJsonTrucidos)
            {
                // Si contiene la clave
                if (mensaje.Contains(item.Key))
                {
                    string traduccion = item.Value;
                    // Si el mensaje tiene un ${}
                    traduccion = traduccion.Replace("{{}}", GetDynamicPart(mensaje, item.Key));

                    return traduccion;

                }

            }
            return mensaje;
        }
        //#16909. Método que se encarga de extraer la parte dinámica del mensaje de error.
        private static string GetDynamicPart(string mensajeError, string clave)
        {
            // Encontrar la posición donde termina la parte conocida
            int startIndex = mensajeError.IndexOf(clave) + clave.Length + 2; // +2 para saltar "" en el mensaje de error
            int endIndex = mensajeError.IndexOf("}}", startIndex);

            // Si encontramos ambas posiciones, extraemos el texto
            if (startIndex >= 0 && endIndex > startIndex)
                return mensajeError.Substring(startIndex, endIndex - startIndex);

            return mensajeError; // Devolver el mensaje de error original
        }
    }
}

/*
 * Maps English JSON parser error messages to Spanish translations, with both sides written as
 * templates.
 */
using System.Collections.Generic;

namespace SYRERA.PAC.Enums
{
    /// <summary>
    /// The keys contain a literal "{{}}" wherever the path, line, position or token would appear. A
    /// raw parser message only equals a key once those variable parts have been replaced by that
    /// same text.
    /// </summary>
    public static class DictionaryTraductorFE
    {
        /// <summary>
        /// Diccionario para guardar los mensajes que vienen de la DGI
        /// </summary>
        public static readonly Dictionary<string, string> MensajeErrorJsonTrucidos = new()
        {
             { "Invalid character after parsing property name. Expected ':' but got: {{}}. Path '{{}}', line {{}}, position {{}}."
                , "Carácter no válido después de analizar el nombre de la propiedad. Se esperaba ':' pero se obtuvo: {{}}. Ruta '{{}}', línea {{}}, posición {{}}." },

            { "Unexpected end when reading JSON. Path '{{}}', line {{}}, position {{}}.",
                "Fin inesperado al leer JSON. Ruta '{{}}', línea {{}}, posición {{}}." },

            { "Unexpected token {{}} when parsing JSON. Path '{{}}', line {{}}, position {{}}.",
                "Token inesperado {{}} al analizar JSON. Ruta '{{}}', línea {{}}, posición {{}}." }

        };
    }
}

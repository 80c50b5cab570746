namespace SYRERA.PAC.Models.FEModels
{
    /// <summary>
    /// Resumen de un impuesto para la notificacion
    /// </summary>
    public class Impuesto
    {
        public string Nombre { get; set; }
        public string MontoBase { get; set; }
        public string MontoImpuesto { get; set; }
        public string Porcentaje { get; set; }
    }
}

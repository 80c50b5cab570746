namespace SYRERA.PAC.Enums.DGIValuesEnums
{
    public class DGIValuesEnums
    {
        /// <summary>
        /// Constante estática
        /// </summary>
        public const string dId = "1000";

        /// <summary>
        /// Constante decimal
        /// </summary>
        public static readonly decimal dVerForm = 1.00m;

    }
}

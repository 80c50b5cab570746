namespace SYRERA.Core.Models
{
    /// <summary>
    /// Estado de una peticion: codigo y mensaje
    /// </summary>
    public class GenericRequestStatus<TCode, TMessage>
    {
        public GenericRequestStatus(TCode code, TMessage message)
        {
            Code = code;
            Message = message;
        }

        public TCode Code { get; set; }
        public TMessage Message { get; set; }
    }

    /// <summary>
    /// Informacion de una peticion: fecha y disponibilidad
    /// </summary>
    public class GenericRequestInfo<TDate, TFlag>
    {
        public GenericRequestInfo(TDate date, TFlag available)
        {
            Date = date;
            Available = available;
        }

        public TDate Date { get; set; }
        public TFlag Available { get; set; }
    }
}

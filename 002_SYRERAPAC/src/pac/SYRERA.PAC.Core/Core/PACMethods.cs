using SYRERA.PAC.Interfaces;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
    }
}

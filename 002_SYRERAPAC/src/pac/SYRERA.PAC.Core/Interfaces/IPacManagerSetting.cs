/*
 * Declares reading and updating of PacManager settings, plus a boolean lookup per saaSId.
 */
using System.Collections.Generic;
using SYRERA.PAC.Models.FEModels;

namespace SYRERA.PAC.Interfaces
{
    public interface IPacManagerSetting
    {
        /// <summary>
        /// saaSId is nullable here, unlike in GetSendToDGIValue.
        /// </summary>
        List<PacManagerModel> GetPacManagerSettings(int? saaSId);
        List<PacManagerModel> UpdatePacManagerSettings(UpdatePacManagerModel updatePacManagerModel);
        bool GetSendToDGIValue(int saaSId);
    }
}

/*
 * Provides one shared validator that checks electronic-invoice input and returns the problems it
 * finds as a list of response models, plus a helper that turns a method name and a reason into a
 * thrown exception.
 */
using SYRERA.PAC.Component;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SYRERA.PAC.Core
{
    public class PACValuesChecker
    {
        private static readonly object padlock = new object();
        private static PACValuesChecker instance;
        private PACErrorDgen dGenValidate = new PACErrorDgen();
        private PACErrorGitem gItemsValidate = new PACErrorGitem();
        private PACErrorGtot gTotValidate = new PACErrorGtot();

        private PACValuesChecker() { }

        public static PACValuesChecker Instance
        {
            get
            {
                // The lock keeps lazy creation to a single instance across threads; every read of
                // Instance takes the lock, not only the first.
                lock (padlock)
                {

                    if (instance == null)
                    {
                        instance = new PACValuesChecker();
                    }
                    return instance;
                }
            }
        }

        public List<SYRERA.PAC.Models.FEModels.gResProcModel> FEValuesChecker(SYRERA.PAC.Models.FEModels.EBillModel data)
        {
            List<SYRERA.PAC.Models.FEModels.gResProcModel> generatedResponsesList = new List<SYRERA.PAC.Models.FEModels.gResProcModel>();
            // Only the dGen section is checked here, and the returned list holds exactly what
            // DgnDataChecker reports; a null data argument throws on data.dGen.
            generatedResponsesList.AddRange(dGenValidate.DgnDataChecker(data.dGen));
            
            return generatedResponsesList;
        }

        public void genericErrorThrower(string method, string reason)
        {
            ErrorComponent error = new ErrorComponent();
            // Always throws, so a call never returns normally.
            throw error.ExceptionObjectPAC(method, reason);
        }
    }
}

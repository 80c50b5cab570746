/*
 * Checks the totals block of a bill against an item-side totals model passed in, and rewrites
 * several amount strings in place on the gTot object it receives. totalNullChecker checks the net
 * and tax totals, the global discounts, the grand total against the item sum within a tolerance,
 * and the payment methods. Each problem is sent to PACValuesChecker.genericErrorThrower. When the
 * item-side model holds a non-zero other-tax total, validateOtiTotal rewrites the other-tax totals
 * and dTotGravado on gTot, so callers see those changed values afterwards.
 */
using SYRERA.PAC.Models.FEModels;
using System;
using System.Globalization;


namespace SYRERA.PAC.Core
{
    /// <summary>
    /// Unlike the other two checkers, instance is public, so code outside the class can read or
    /// replace it. If it is set to null, the next Instance call builds a new one.
    /// </summary>
    public class PACErrorGtot
    {
        #region "Singleton"
        private static readonly object padlock = new object();        

        public static PACErrorGtot instance = null;

        public PACErrorGtot()
        {

        }

        public static PACErrorGtot Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new PACErrorGtot();
                    }

                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Valida todos los campos del gTot
        /// </summary>
        /// <param name="itemValuesForTot">valores por items</param>
        /// <param name="itemCount">Cantidad de items para nullcheck</param>
        /// <param name="gTot">gTot del xml original</param>
        /// <param name="amb">ambiente de la operation</param>
        /// <param name="thumbprint">key trhumbprint</param>
        /// <param name="keyuid">key uid</param>
        public void totalNullChecker(EBillGTotModel itemValuesForTot, int itemCount, EBillGTotModel gTot, string amb, string thumbprint, string keyuid)
        {
            string methodName = "totalNullChecker";            

            //Validaciones atributos gTotales
            if (!PACValidations.Instance.ValidateDecimals(11, 2, gTot.dTotNeto))
                PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto neto de la factura, con formato no valido (1-11p2). [dTotNeto]");

            if (!PACValidations.Instance.ValidateDecimals(11, 2, gTot.dTotITBMS))
                PACValuesChecker.Instance.genericErrorThrower(methodName, "Impuesto total de la factura, con formato no valido (1-11p2). [dTotITBMS]");


            //Conteo de descuentos
            decimal globalDiscounts = 0;


            // Global discounts are optional. When present, more than five are reported, and each
            // one is normalized, format checked and summed into globalDiscounts.
            if (gTot.gDescBonif != null)
            {
                if (gTot.gDescBonif.Count > 5)
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "No puede reportar mas de 5 descuentos globales. [ExtraDiscounts]");

                foreach (EBillGDescBonif gDesc in gTot.gDescBonif)
                {
                    // string.Format turns a null dValDesc into an empty string before the format
                    // check.
                    gDesc.dValDesc = string.Format(new CultureInfo("en-US"), "{0:G}", gDesc.dValDesc);

                    if (!PACValidations.Instance.ValidateDecimals(11, 2, gDesc.dValDesc))
                        PACValuesChecker.Instance.genericErrorThrower(methodName, "El monto del Descuento: " + gDesc.dDetalDesc + ", con formato no valido (1-11p2). [dValDesc]");

                    globalDiscounts += Convert.ToDecimal(gDesc.dValDesc);
                }
            }

            // These assignments rewrite dTotDesc and dVTot on the caller's gTot; a null in either
            // one becomes an empty string.
            gTot.dTotDesc = string.Format(new CultureInfo("en-US"), "{0:F2}", gTot.dTotDesc);

            gTot.dVTot = string.Format(new CultureInfo("en-US"), "{0:G}", gTot.dVTot);



            if (PACValidations.Instance.ValidateDecimals(11, 2, gTot.dVTot))
            {
                // difference = item total rounded to 2 decimals − discounts + freight + insurance
                // − declared total. For example, an item sum of 100.004 rounds to 100.00; with
                // discounts of 5, no freight or insurance and a declared total of 95.30, the
                // difference is −0.30 and is tolerated. A declared 94.40 gives 0.60 and is
                // reported.
                double difference = Convert.ToDouble(Math.Round(Convert.ToDecimal(itemValuesForTot.dVTot), 2, MidpointRounding.AwayFromZero)
                    - globalDiscounts
                    + Math.Round(Convert.ToDecimal(gTot.dTotAcar), 2)
                    + Math.Round(Convert.ToDecimal(gTot.dTotSeg), 2)
                    - Convert.ToDecimal(gTot.dVTot));

                // A report needs both conditions: the exact sum differs, and the difference lies
                // outside −0.49 to 0.49. The exact sum uses dTotAcar and dTotSeg unrounded, while
                // difference rounds them to 2 decimals with the default ToEven mode.
                if (Math.Round(Convert.ToDecimal(itemValuesForTot.dVTot), 2, MidpointRounding.AwayFromZero) - globalDiscounts + gTot.dTotAcar + gTot.dTotSeg != Convert.ToDecimal(gTot.dVTot)
                    && (difference > 0.49 || difference < -0.49))
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "El monto total de la factura solo podra contar con una diferencia de 0.49 centavos, entre -0.49 y 0.49. ((AmountWithTax de cada item) - (La suma de todos los: DiscountAmount)). [AmountWithTax]");
            }
            else
                PACValuesChecker.Instance.genericErrorThrower(methodName, "El monto total de la factura con formato no valido (1-11p2). [AmountWithTax]");




            // At least one payment method is required. Each method's description, when not blank,
            // must pass a 10 to 100 length check, and its amount is normalized and format checked.
            if (gTot.gFormaPago.Count == 0)
                PACValuesChecker.Instance.genericErrorThrower(methodName, "No puede enviar la factura sin metodos de pago. [PaymentMethods]");

            foreach (EBillGFormaPagoModel formaPago in gTot.gFormaPago)
            {
                if (!string.IsNullOrWhiteSpace(formaPago.dFormaPagoDesc))
                {
                    if (!PACValidations.Instance.ValidateStringLength(10, 100, formaPago.dFormaPagoDesc))
                        PACValuesChecker.Instance.genericErrorThrower(methodName, "La descripción del metodo de pago, no puede tener menos de 10 y no mas de 100 caracteres. [OtherPaymentTypeDesc]");
                }

                formaPago.dVlrCuota = string.Format(new CultureInfo("en-US"), "{0:G}", formaPago.dVlrCuota);

                if (!PACValidations.Instance.ValidateDecimals(11, 2, formaPago.dVlrCuota))
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "El monto del metodo de pago, tiene un formato no valido (1-11p2). [PaymentAmount]");
            }


            // validateOtiTotal runs once for each item-side other-tax entry whose value is neither
            // null nor "0", so two such entries rewrite gTot twice.
            if (itemValuesForTot.gOTITotal != null)
            {
                foreach (var gOTITotal in itemValuesForTot.gOTITotal)
                {
                    if (gOTITotal.dValOTITotal != null && gOTITotal.dValOTITotal != "0")
                    {
                        validateOtiTotal(methodName, itemValuesForTot, gTot);
                    }
                }
            }
        }

        /// <summary>
        /// Función para validar, si la cantidad de decimales es entre 2 y 6 deja los números tal cual.
        /// Si solo son dos decimales los deja con dos espacios, y si son mayor que 6 trunca hasta 6.
        /// </summary>
        /// <param name="methodName">Nombre del metodo que es llamado para lanzar error</param>
        /// <param name="itemValuesForTot">Objeto con datos de items</param>
        /// <param name="gTot">Objeto con datos del gTotal</param>
        public void validateOtiTotal(string methodName, EBillGTotModel itemValuesForTot, EBillGTotModel gTot)
        {
            // Each gTot other-tax total picks its output format from the decimal count QtyDecimals
            // reports for its current value: under 2 uses F2, 2 to 6 uses G, and above 6 uses F6.
            // The replacement text is built from itemValuesForTot.gOTITotal.
            foreach(var gOTI in gTot.gOTITotal)
            {
                var gOTIDecimals = PACValidations.Instance.QtyDecimals(Convert.ToDecimal(gOTI.dValOTITotal));
                if (gOTIDecimals < 2)
                    gOTI.dValOTITotal = string.Format(new CultureInfo("en-US"), "{0:F2}", itemValuesForTot.gOTITotal);
                else if (gOTIDecimals >= 2 && gOTIDecimals <= 6)
                    gOTI.dValOTITotal = string.Format(new CultureInfo("en-US"), "{0:G}", itemValuesForTot.gOTITotal);
                else
                    gOTI.dValOTITotal = string.Format(new CultureInfo("en-US"), "{0:F6}", itemValuesForTot.gOTITotal);
            }

            // The tax total is parsed as a double, rounded AwayFromZero to 6 decimals, and written
            // into dTotGravado using the same three-way format choice. If QtyDecimals reports 0
            // for "7", the F2 branch writes "7.00"; if it reports 3 for 7.125, the G branch writes
            // "7.125".
            var db = Convert.ToDouble(gTot.dTotITBMS);

            var db1 = db;
            var db2 = Math.Round(db1, 6, MidpointRounding.AwayFromZero);

            var itbmsDecimals = PACValidations.Instance.QtyDecimals(Convert.ToDecimal(db2));

            if (itbmsDecimals < 2)
                gTot.dTotGravado = string.Format(new CultureInfo("en-US"), "{0:F2}", db2);
            else if (itbmsDecimals >= 2 && itbmsDecimals <= 6)
                gTot.dTotGravado = string.Format(new CultureInfo("en-US"), "{0:G}", db2);
            else
                gTot.dTotGravado = string.Format(new CultureInfo("en-US"), "{0:F6}", db2);
        }
    }
}

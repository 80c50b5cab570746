/*
 * Walks the line items of a bill, checks each item's text fields and amounts, and returns the sum
 * of the item totals that add up in the dVTot field of a new EBillGTotModel. ItemsDataChecker
 * drives the loop. For each item whose dValTotItem is well formed, it hands the running total to
 * CalculateIndividualItems, which checks the item tax and the full item total and returns the
 * running total, increased when the item matches. Failures are not collected; each one is passed
 * to PACValuesChecker.genericErrorThrower with the method name and a message. CalculateOTI is a
 * separate per-item check that accumulates computed tax amounts and compares the item total with
 * price plus other-tax amounts.
 */
using SYRERA.PAC.Models.FEModels;
using System;
using System.Collections.Generic;
using System.Globalization;


namespace SYRERA.PAC.Core
{
    /// <summary>
    /// Uses the same lazily created, locked singleton as the other checkers here; it keeps no data
    /// between calls.
    /// </summary>
    public class PACErrorGitem
    {
        #region "Singleton"
        private static readonly object padlock = new object();

        private static PACErrorGitem instance = null;

        public PACErrorGitem()
        {
        }

        public static PACErrorGitem Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new PACErrorGitem();
                    }

                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Calcula el Total de los Items.
        /// </summary>
        /// <param name="gItem">Lista de items</param>
        /// <param name="amb">Amb</param>
        /// <param name="thumbprint">thumbprint</param>
        /// <param name="keyUid">keyUid</param>
        /// <returns>EBillGTotModel</returns>
        public EBillGTotModel ItemsDataChecker(List<EBillItemsModel> gItem, string amb, string thumbprint, string keyUid)
        {
            // methodName labels every message sent to genericErrorThrower, both from this method
            // and from CalculateIndividualItems, which receives it as a parameter.
            string methodName = "ItemsDataChecker";

            EBillGTotModel items = new EBillGTotModel();
            EBillGOTITotal itemsforGOTTot = new EBillGOTITotal();
            decimal gTotVTot = 0;
            

            int itemCounter = 0;

            // The line count must be between 1 and 1000. These checks run before the loop, and if
            // genericErrorThrower returns for an empty list, the loop is skipped and dVTot becomes
            // "0".
            if (gItem.Count > 1000)
                PACValuesChecker.Instance.genericErrorThrower(methodName, "La Factura no puede tener mas de 1000 lineas de items. [Lines]");
            else if (gItem.Count == 0)
                PACValuesChecker.Instance.genericErrorThrower(methodName, "La Factura debe tener lineas de items. [Lines]");

            foreach (EBillItemsModel ebillItem in gItem)
            {
                // itemCounter is 1-based and appears as "item #n" in the messages from
                // CalculateIndividualItems.
                itemCounter++;

                bool dDescProd = PACValidations.Instance.ValidateStringLength(2, 500, ebillItem.dDescProd);
                if (!dDescProd)
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Item con descripcion o nombre no valido. [ProductName]");

                bool dCodProd = PACValidations.Instance.ValidateStringLength(1, 20, ebillItem.dCodProd);
                if (!dCodProd)
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Item: " + ebillItem.dDescProd + ", con External Code no valido. [ebillItem.dCodProd]");

                bool dCantCodInt = PACValidations.Instance.ValidateStringLength(1, 9, ebillItem.dCantCodInt);
                if (!dCantCodInt)
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Cantidad del item: " + ebillItem.dDescProd + ", mal especificada. [dCantCodInt]");

                // Each amount on the item goes through ValidateDecimals with the same arguments, 9
                // and 6.
                bool dPrUnit = PACValidations.Instance.ValidateDecimals(9, 6, ebillItem.gPrecios.dPrUnit);
                if (!dPrUnit)
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Precio unitario del item: " + ebillItem.dDescProd + ", con formato no valido (1-9p2-6). [Price]");

                //If para el dPrUnitDesc
                ebillItem.gPrecios.dPrUnitDesc = string.Format(new CultureInfo("en-US"), "{0:G}", ebillItem.gPrecios.dPrUnitDesc);
                // A well-formed discount must not exceed the unit price. A malformed non-empty
                // discount is reported, and an empty one passes without any check.
                if (PACValidations.Instance.ValidateDecimals(9, 6, ebillItem.gPrecios.dPrUnitDesc))
                {
                    if (PACValidations.Instance.decimalNullVerificator(ebillItem.gPrecios.dPrUnitDesc) > PACValidations.Instance.decimalNullVerificator(ebillItem.gPrecios.dPrUnit))
                        PACValuesChecker.Instance.genericErrorThrower(methodName, "Descuento unitario del item: " + ebillItem.dDescProd + ", no puede ser mayor a su precio unitario. [gPrecios.dPrUnit]");
                }
                else if (!string.IsNullOrEmpty(ebillItem.gPrecios.dPrUnitDesc))
                {
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Descuento unitario del item: " + ebillItem.dDescProd + ", con formato no valido (1-9p2-6). [gPrecios.dPrUnitDesc]");
                }

                //If para el dPrItem
                ebillItem.gPrecios.dPrItem = string.Format(new CultureInfo("en-US"), "{0:G}", ebillItem.gPrecios.dPrItem);
                if (PACValidations.Instance.ValidateDecimals(9, 6, ebillItem.gPrecios.dPrItem))
                {
                    // An absent discount counts as zero in the item-amount formula.
                    decimal descuentoUnitario = string.IsNullOrEmpty(ebillItem.gPrecios.dPrUnitDesc) ? 0 : Convert.ToDecimal(ebillItem.gPrecios.dPrUnitDesc);

                    // This is an exact decimal comparison. Quantity "2", unit price "10.50" and
                    // discount "0.50" give 2 × 10.00 = 20.00, which matches a dPrItem of "20" or
                    // "20.00" because decimal equality ignores trailing zeros, but not "20.01".
                    if (Convert.ToDecimal(ebillItem.dCantCodInt) * (Convert.ToDecimal(ebillItem.gPrecios.dPrUnit) - descuentoUnitario) != Convert.ToDecimal(ebillItem.gPrecios.dPrItem))
                        PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto total del item: " + ebillItem.dDescProd + ", debe ser igual a: [dCantCodInt]*(dPrUnit-dDescProd). [dPrItem]");
                }
                else
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto total del item: " + ebillItem.dDescProd + ", con formato no valido (1-9p2-6). [Amount]");

                //If para el dValTotItem
                bool dValTotItemBool = PACValidations.Instance.ValidateDecimals(9, 6, ebillItem.gPrecios.dValTotItem);
                if (dValTotItemBool)
                {
                    gTotVTot = CalculateIndividualItems(methodName, ebillItem, gTotVTot, itemCounter);
                }
                else
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto con Tax del item: " + ebillItem.dDescProd + ", con formato no valido (1-9p2-6). [AmountWithTax]");
            }

            // The sum is stored as text in dVTot, the only field this method sets on the returned
            // model.
            items.dVTot = gTotVTot.ToString();

            return items;
        }

        /// <summary>
        /// calcula el Total de los Items
        /// </summary>
        /// <param name="methodName">Nombre del metodo que es llamado para lanzar error</param>
        /// <param name="ebillItem">Item de la lista enviada en el JSON</param>
        /// <param name="TotalgOTIItemdValOTI">Total del item actual OTI</param>
        /// <param name="itemCounter">Numero de item actual</param>
        /// <returns>double</returns>
        public double CalculateOTI(string methodName, EBillItemsModel ebillItem, double TotalgOTIItemdValOTI, int itemCounter)
        {
            // Returns the running tax sum passed in, increased by this item's computed tax when
            // dValTotItem is well formed. The total comparison that follows can report an error
            // but does not change the returned value.
            if (PACValidations.Instance.ValidateDecimals(9, 6, ebillItem.gPrecios.dValTotItem))
            {
                // The rounding precision is the number of characters after the first '.' in
                // dValITBMS, so "1.40" gives 2. With no '.', IndexOf returns -1 and the whole
                // string is counted, so "7" gives 1.
                int dividendReductor = ebillItem.gITBMSItem.dValITBMS.Substring(ebillItem.gITBMSItem.dValITBMS.IndexOf('.') + 1).Length;
                // Rounding here is AwayFromZero, while CalculateIndividualItems uses ToEven. A
                // computed 0.125 at 2 decimals therefore becomes 0.13 here but 0.12 there.
                double sumOTI = Math.Round(PACValidations.Instance.CalculateTAX(ebillItem.gITBMSItem.dTasaITBMS, Convert.ToDouble(ebillItem.gPrecios.dPrItem)), dividendReductor, MidpointRounding.AwayFromZero);
                TotalgOTIItemdValOTI += sumOTI;

                decimal itemOtiValue = 0;

                if (ebillItem.gOTIItem != null)
                {
                    foreach (var gOTI in ebillItem.gOTIItem)
                    {
                        // Other-tax values that fail decimal.TryParse are skipped rather than
                        // reported.
                        if (decimal.TryParse(gOTI.dValOTI, out decimal result))
                        {
                            itemOtiValue += result;
                        }
                    }
                }
                // Here the item total must equal dPrItem plus the other-tax amounts only; the
                // ITBMS amount, freight and insurance are not part of this sum.
                if (Convert.ToDecimal(ebillItem.gPrecios.dValTotItem) != Convert.ToDecimal(ebillItem.gPrecios.dPrItem) + itemOtiValue)
                {
                    PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto con Tax del item: " + ebillItem.dDescProd + ", debe ser igual a: [gPrecios.dValTotItem]+(gPrecios.dValTotItem*Tax). [dValTotItem], item #" + itemCounter.ToString());
                }
            }
            else
            {
                PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto con Tax del item: " + ebillItem.dDescProd + ", con formato no valido (1-9p2-6). [dValTotItem]");
            }
            return TotalgOTIItemdValOTI;
        }


        /// <summary>
        /// Calcula el Total de los Items.
        /// </summary>
        /// <param name="methodName">Nombre del metodo que es llamado para lanzar error.</param>
        /// <param name="ebillItem">Item de la lista enviada al JSON.</param>
        /// <param name="itemValidatorForTotal">Valor actual que tiene el item.</param>
        /// <param name="itemCounter">Numero de item actual.</param>
        /// <returns></returns>
        public decimal CalculateIndividualItems(string methodName, EBillItemsModel ebillItem, decimal itemValidatorForTotal, int itemCounter)
        {
            // Uses the same precision rule as CalculateOTI: the count of characters after the
            // first '.' in the declared dValITBMS.
            int dividendReductor = ebillItem.gITBMSItem.dValITBMS.Substring(ebillItem.gITBMSItem.dValITBMS.IndexOf('.') + 1).Length;
            List<EBillGOTIItemModel> _gOTIItem = ebillItem.gOTIItem != null ? ebillItem.gOTIItem : new List<EBillGOTIItemModel>();
            // A missing ISC block is replaced by a new model, so its dValISC can be read in the
            // sum below without a null test.
            EBillGISCItemModel _gISCItem = ebillItem.gISCItem != null ? ebillItem.gISCItem : new EBillGISCItemModel();

            // The expected tax is computed from the rate and dPrItem, rounded ToEven to the
            // precision of the declared dValITBMS, and compared as doubles. A declared "1.4" is
            // therefore compared with the tax rounded to one decimal.
            double itemTaxResult = Math.Round(PACValidations.Instance.CalculateTAX(ebillItem.gITBMSItem.dTasaITBMS, Convert.ToDouble(ebillItem.gPrecios.dPrItem)), dividendReductor, MidpointRounding.ToEven);
            if (Convert.ToDouble(ebillItem.gITBMSItem.dValITBMS) != itemTaxResult)
            {
                PACValuesChecker.Instance.genericErrorThrower(methodName, "ITBMS del item: " + ebillItem.dDescProd + " no coincide con el calculado. [dValITBMS], item #" + itemCounter.ToString());
            }

            decimal otiValue = 0;

            if (ebillItem.gOTIItem != null)
            {
                foreach (var gOTI in ebillItem.gOTIItem)
                {
                    if (decimal.TryParse(gOTI.dValOTI, out decimal result))
                    {
                        otiValue += result;
                    }
                }
            }

            // The declared item total must equal dPrItem + dValITBMS + dPrAcarItem + dPrSegItem +
            // dValISC + the parsed other-tax values, exactly. For example, 20.00 + 1.40 with no
            // freight, insurance, ISC or other taxes requires 21.40.
            if (!(Convert.ToDecimal(ebillItem.gPrecios.dValTotItem) == 
              Convert.ToDecimal(ebillItem.gPrecios.dPrItem)
              + Convert.ToDecimal(ebillItem.gITBMSItem.dValITBMS)
              + Convert.ToDecimal(ebillItem.gPrecios.dPrAcarItem) + Convert.ToDecimal(ebillItem.gPrecios.dPrSegItem)
              + Convert.ToDecimal(_gISCItem.dValISC)
              + otiValue))
            {
                PACValuesChecker.Instance.genericErrorThrower(methodName, "Monto con Tax del item: " + ebillItem.dDescProd + ", debe ser igual a: [gPrecios.dValTotItem]+(gPrecios.dValTotItem*Tax)+(gPrecios.dPrAcarItem)+(gPrecios.dPrSegItem). [AmountWithTax], item #" + itemCounter.ToString());
            }
            else
            {
                // Only a matching item is added to the running total; a mismatching one leaves the
                // value passed in unchanged.
                itemValidatorForTotal += Convert.ToDecimal(ebillItem.gPrecios.dValTotItem);
            }

            return itemValidatorForTotal;
        }
    }
}

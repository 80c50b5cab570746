/*
 * Checks the arithmetic of an electronic bill (EBillModel) and collects every discrepancy as a
 * gResProcModel carrying a code and a message. validateAmount first walks each gItem, checking the
 * price, ITBMS, ISC, other-tax (OTI) and total amounts of each item while summing them into
 * running totals. It then compares those sums, and its own sums of the discount, installment and
 * payment groups, against the values reported in gTot. Per-item comparisons round to the number of
 * decimals the reported value carries and allow a tolerance from getgItemdif, while totals allow a
 * fixed 0.50. ValidateAddOTITotalValue adds up gOTITotal entries per code and flags a code that
 * repeats after a nonzero value. No check ends the run early, so the caller gets all findings at
 * once, and an empty list means nothing was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYRERA.Core;
using SYRERA.PAC.Models;
using SYRERA.PAC.Models.FEModels;
using SYRERA.PAC.Interfaces;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Fields that fail validateStringDecimal, and required groups that are missing, get code
        /// A002. Amounts that parse but do not agree get numbered codes such as 2053 or 2507. Items
        /// are processed before gTot because the total checks read sums built in the item loop.
        /// </summary>
        public List<gResProcModel> validateAmount(EBillModel data)
        {
            // This list is passed by ref to ValidateAddOTITotalValue and
            // ValidateOTIItemsAndGroupAmmounts so that they can append to the same collection.
            List<gResProcModel> errors = new List<gResProcModel>(); // Stores all errors encountered

            // These are running sums over all items. dTotPrecios collects dPrItem, dTotITBMS and
            // dTotISC collect the item taxes, dTotOTI01 to dTotOTI11 collect OTI values per code,
            // and dTotItemsValue collects dValTotItem. Each is later compared against its gTot
            // counterpart.
            decimal dTotPrecios = 0, dTotITBMS = 0, dTotISC = 0, dTotOTI01 = 0, dTotOTI02 = 0, dTotOTI03 = 0, dTotOTI04 = 0, dTotOTI05 = 0, dTotOTI06 = 0, dTotOTI07 = 0, dTotOTI08 = 0, dTotOTI09 = 0, dTotOTI10 = 0, dTotOTI11 = 0, dTotItemsValue = 0;

            // Item-level freight and insurance sums are never compared with a total. They are only
            // tested for being nonzero, because gTot may carry dTotAcar or dTotSeg only when no
            // item did.
            decimal dPrAcarItems = 0, dPrSegItems = 0;

            // Validating conditions in group "gItem": Detalle de los ítems que conforman la factura
            foreach (EBillItemsModel item in data.gItem)
            {
                // The tolerance is reset per item and overwritten before each comparison, so every
                // check uses the tolerance for the decimal count of the value it is testing.
                decimal dIteamErrPer = 0;   // Stores the discrepancy allowed for the item. Initial value zero (0).

                // Each level of nesting guards the next: quantity, then the price group, then unit
                // price, then item price. A failure at any level records one A002 and skips every
                // check nested below it.
                if (validateStringDecimal(item.dCantCodInt))
                {
                    decimal dCantCodInt = Convert.ToDecimal(item.dCantCodInt);
                    // gPrecios holds every price field used below. Without it the item records one
                    // A002 and adds nothing to any running sum.
                    if (item.gPrecios != null)
                    {
                        if (validateStringDecimal(item.gPrecios.dPrUnit))
                        {
                            decimal dPrUnit = Convert.ToDecimal(item.gPrecios.dPrUnit);

                            decimal dValDescuento, dPrAcarItem, dPrSegItem, dPrItemValue, dItemITBMSValue, dItemISCValue, dIteamOTIValue, dIteamPartValueSum;

                            // All per-item amounts start at zero, so a missing or invalid tax
                            // group contributes nothing to the expected dValTotItem sum below.
                            dValDescuento = dPrAcarItem = dPrSegItem = dPrItemValue = dItemITBMSValue = dItemISCValue = dIteamOTIValue = dIteamPartValueSum = 0;

                            // Stores how many decimal digits a value has after the decimal point
                            int iNumDecimal = 0;

                            // An invalid discount string records A002 but leaves dValDescuento at
                            // zero, so the price check below then expects dCantCodInt × dPrUnit
                            // with no discount.
                            if (validateStringDecimal(item.gPrecios.dPrUnitDesc))
                            {

                                dValDescuento = Convert.ToDecimal(item.gPrecios.dPrUnitDesc);
                                // The discount is subtracted from the unit price before
                                // multiplying by quantity, so it may not exceed that price. Equal
                                // values are allowed and give an expected item price of zero.
                                if (dValDescuento > dPrUnit)
                                {
                                    gResProcModel error = new gResProcModel
                                    {
                                        dCodRes = "2051",
                                        dMsgRes = "dPrUnitDesc " +item.dSecItem.ToString()+": Valor del descuento superior al precio unitario"
                                    };
                                    errors.Add(error);
                                }
                            }
                            else
                            {
                                gResProcModel error = new gResProcModel
                                {
                                    dCodRes = "A002",
                                    dMsgRes = "dPrUnitDesc " + item.dSecItem.ToString() + ": Descuento en el precio del ítem informado inválido"
                                };
                                errors.Add(error);
                            }

                            // Freight and insurance are numeric fields taken without string
                            // validation. They are added to the item-level sums before dPrItem is
                            // checked, so they count even when the item price is invalid.
                            dPrAcarItem = item.gPrecios.dPrAcarItem;
                            dPrAcarItems += dPrAcarItem;

                            dPrSegItem = item.gPrecios.dPrSegItem;
                            dPrSegItems += dPrSegItem;

                            if (validateStringDecimal(item.gPrecios.dPrItem))
                            {

                                dPrItemValue = Convert.ToDecimal(item.gPrecios.dPrItem);
                                // The reported price is added to the total before it is checked,
                                // so a price that fails 2053 still counts toward the sum compared
                                // with gTot.dTotNeto.
                                dTotPrecios += dPrItemValue;

                                // The decimal count of the reported string sets both the rounding
                                // precision and, through getgItemdif, the allowed tolerance. A
                                // price written with two decimals is compared at two decimals.
                                iNumDecimal = countDecimal(item.gPrecios.dPrItem);
                                dIteamErrPer = getgItemdif(iNumDecimal);

                                // The expected price is quantity times discounted unit price,
                                // rounded to the reported precision. For example, 3 × (10.00 −
                                // 1.50) = 25.50, so a reported 25.50 gives a difference of 0 and
                                // passes. A reported 25.60 gives −0.10 and records 2053 if the
                                // tolerance is smaller. Math.Round on decimal uses banker's
                                // rounding by default.
                                var dValMath = Math.Round(dCantCodInt * (dPrUnit - dValDescuento), iNumDecimal) - dPrItemValue;

                                // The test is strictly greater than, so a difference equal to the
                                // tolerance is accepted. The 0.50 total checks below differ: they
                                // reject an equal difference.
                                if (Math.Abs(dValMath) > dIteamErrPer)
                                {
                                    gResProcModel error = new gResProcModel
                                    {
                                        dCodRes = "2053",
                                        dMsgRes = "dPrItem "+item.dSecItem.ToString()+": Precio del ítem informado inválido"
                                    };
                                    errors.Add(error);
                                }

                                // ITBMS Start
                                if (item.gITBMSItem != null)
                                {
                                    // The value getTasaITMBS returns is used as a multiplier on
                                    // dPrItem below, and -1 marks a rate code it does not
                                    // recognise. Only a recognised code lets the ITBMS amount be
                                    // checked.
                                    if (getTasaITMBS(item.gITBMSItem.dTasaITBMS) == -1)
                                    {
                                        gResProcModel error = new gResProcModel
                                        {
                                            dCodRes = "2150",
                                            dMsgRes = "dTasaITBMS "+item.dSecItem.ToString()+": Tasa del ITBMS aplicable al ítem informado inválido"
                                        };
                                        errors.Add(error);
                                    }
                                    else
                                    {
                                        if (!validateStringDecimal(item.gITBMSItem.dValITBMS))
                                        {
                                            gResProcModel error = new gResProcModel
                                            {
                                                dCodRes = "A002",
                                                dMsgRes = "dValITBMS " + item.dSecItem.ToString() + ": Monto del ITBMS del ítem informado inválido"
                                            };
                                            errors.Add(error);
                                        }
                                        else
                                        {
                                            dItemITBMSValue = Convert.ToDecimal(item.gITBMSItem.dValITBMS);
                                            // The amount is added to dTotITBMS before the amount
                                            // check, so an item that fails 2152 still counts
                                            // toward the total compared with gTot.dTotITBMS.
                                            dTotITBMS += dItemITBMSValue;

                                            iNumDecimal = countDecimal(item.gITBMSItem.dValITBMS);
                                            // The tolerance is recomputed from the ITBMS amount's
                                            // own decimal count, replacing the one used for the
                                            // price check.
                                            dIteamErrPer = getgItemdif(iNumDecimal);

                                            // The expected ITBMS is item price times the rate,
                                            // rounded to the decimals of the reported amount. If
                                            // getTasaITMBS returned 0.07 for a price of 25.50, the
                                            // product 1.785 rounds to 1.78 at two decimals under
                                            // banker's rounding, so a reported 1.78 passes.
                                            dValMath = Math.Round(dPrItemValue * getTasaITMBS(item.gITBMSItem.dTasaITBMS), iNumDecimal) - dItemITBMSValue;

                                            if (Math.Abs(dValMath) > dIteamErrPer)
                                            {
                                                gResProcModel error = new gResProcModel
                                                {
                                                    dCodRes = "2152",
                                                    dMsgRes = "dValITBMS " + item.dSecItem.ToString() + ": Monto del ITBMS del ítem inválido"
                                                };
                                                errors.Add(error);
                                            }

                                        }
                                    }
                                }
                                else
                                {
                                    // A missing ITBMS group is an error for every item, unlike the
                                    // ISC and OTI groups, which may be absent without any error.
                                    gResProcModel error = new gResProcModel
                                    {
                                        dCodRes = "A002",
                                        dMsgRes = "gITBMSItem " + item.dSecItem.ToString() + ": Grupo de ITBMS del ítem no informado"
                                    };
                                    errors.Add(error);
                                }

                                // ITBMS End

                                // ISC Start
                                if (item.gISCItem != null)
                                {
                                    // dTasaISC and dValISC are numeric fields used directly.
                                    // dValISC is added to dTotISC whether or not the rate is
                                    // positive.
                                    var dTasaISC = item.gISCItem.dTasaISC;
                                    dItemISCValue = item.gISCItem.dValISC;
                                    dTotISC += dItemISCValue;

                                    // Only a positive rate triggers the amount check. With a zero
                                    // or negative rate, any reported dValISC is accepted and still
                                    // summed.
                                    if (dTasaISC > 0)
                                    {
                                        // The decimal count comes from the decimal's string form,
                                        // which keeps the value's scale; for example, 1.50 keeps
                                        // two digits.
                                        iNumDecimal = countDecimal(dItemISCValue.ToString());
                                        dIteamErrPer = getgItemdif(iNumDecimal);

                                        // This follows the same pattern as ITBMS: price times
                                        // rate, rounded to the amount's precision, compared within
                                        // getgItemdif's tolerance.
                                        dValMath = Math.Round(dPrItemValue * dTasaISC, iNumDecimal) - dItemISCValue;


                                        if (Math.Abs(dValMath) > dIteamErrPer)
                                        {
                                            gResProcModel error = new gResProcModel
                                            {
                                                dCodRes = "2202",
                                                dMsgRes = "dValISC " + item.dSecItem.ToString() + ": Monto del ISC del ítem inválido"
                                            };
                                            errors.Add(error);
                                        }
                                    }
                                }
                                // ISC End

                                // OTI Start
                                if (item.gOTIItem != null)
                                {
                                    // Only the eleven two-character codes 01 to 11 are accepted.
                                    // The comparison is exact, so a code written as "1" is
                                    // rejected.
                                    string[] arrCodOTI = { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11" };
                                    foreach (EBillGOTIItemModel otiItem in item.gOTIItem)
                                    {
                                        // The code is checked before the value, so each OTI line
                                        // yields at most one A002, and a rejected line adds
                                        // nothing to any sum.
                                        if (!arrCodOTI.Contains(otiItem.dCodOTI))
                                        {
                                            gResProcModel error = new gResProcModel
                                            {
                                                dCodRes = "A002",
                                                dMsgRes = "dCodOTI "+item.dSecItem.ToString()+": Código de otra tasa o impuesto informado inválido"
                                            };
                                            errors.Add(error);
                                        }
                                        else if (!validateStringDecimal(otiItem.dValOTI))
                                        {
                                            gResProcModel error = new gResProcModel
                                            {
                                                dCodRes = "A002",
                                                dMsgRes = "dValOTI " + item.dSecItem.ToString() + ": Valor de otra tasa o impuesto informado inválido"
                                            };
                                            errors.Add(error);
                                        }
                                        else
                                        {
                                            dIteamOTIValue = Convert.ToDecimal(otiItem.dValOTI);
                                            // dIteamPartValueSum holds this item's OTI total for
                                            // the dValTotItem check. The switch adds the same
                                            // value to the document-wide sum for its code, which
                                            // feeds the gOTITotal comparison.
                                            dIteamPartValueSum += dIteamOTIValue;
                                            switch (otiItem.dCodOTI)
                                            {
                                                case "01": dTotOTI01 += dIteamOTIValue; break;
                                                case "02": dTotOTI02 += dIteamOTIValue; break;
                                                case "03": dTotOTI03 += dIteamOTIValue; break;
                                                case "04": dTotOTI04 += dIteamOTIValue; break;
                                                case "05": dTotOTI05 += dIteamOTIValue; break;
                                                case "06": dTotOTI06 += dIteamOTIValue; break;
                                                case "07": dTotOTI07 += dIteamOTIValue; break;
                                                case "08": dTotOTI08 += dIteamOTIValue; break;
                                                case "09": dTotOTI09 += dIteamOTIValue; break;
                                                case "10": dTotOTI10 += dIteamOTIValue; break;
                                                case "11": dTotOTI11 += dIteamOTIValue; break;
                                            }


                                        }
                                    }
                                }
                                // OTI End

                                if (validateStringDecimal(item.gPrecios.dValTotItem))
                                {
                                    decimal dItemTotalValueBill = Convert.ToDecimal(item.gPrecios.dValTotItem);
                                    // The value is added to dTotItemsValue even if the 2056 check
                                    // fails, so gTot.dVTotItems is compared against the reported
                                    // item totals, not recomputed ones.
                                    dTotItemsValue += dItemTotalValueBill;

                                    iNumDecimal = countDecimal(item.gPrecios.dValTotItem);
                                    // The tolerance again follows the decimal count of the value
                                    // under test, here the reported item total.
                                    dIteamErrPer = getgItemdif(iNumDecimal);

                                    // The expected item total is price plus freight, insurance,
                                    // ITBMS, ISC and OTI; for example, 25.50 + 0 + 0 + 1.78 + 0 +
                                    // 0 = 27.28. Components that were missing or invalid are still
                                    // zero here, so they drop out of the expected sum.
                                    var dVauMath = Math.Round(dPrItemValue + dPrAcarItem + dPrSegItem + dItemITBMSValue + dItemISCValue + dIteamPartValueSum, iNumDecimal) - dItemTotalValueBill;

                                    if (Math.Abs(dVauMath) > dIteamErrPer)
                                    {
                                        gResProcModel error = new gResProcModel
                                        {
                                            dCodRes = "2056",
                                            dMsgRes = "dValTotItem " +item.dSecItem.ToString()+": Valor total del ítem inválido"
                                        };
                                        errors.Add(error);
                                    }

                                }
                                else
                                {
                                    gResProcModel error = new gResProcModel
                                    {
                                        dCodRes = "A002",
                                        dMsgRes = "dValTotItem "+item.dSecItem.ToString()+": Suma del precio del ítem con los montos de los impuestos informada inválida"
                                    };
                                    errors.Add(error);
                                }


                            }
                            else
                            {
                                gResProcModel error = new gResProcModel
                                {
                                    dCodRes = "A002",
                                    dMsgRes = "dPrItem "+item.dSecItem.ToString()+": Precio del ítem informado inválido"
                                };
                                errors.Add(error);
                            }

                        }
                        else
                        {
                            gResProcModel error = new gResProcModel
                            {
                                dCodRes = "A002",
                                dMsgRes = "dPrUnit "+item.dSecItem.ToString()+": Precio unitario de la transferencia del bien o servicio informado inválido"
                            };
                            errors.Add(error);
                        }
                    }
                    else
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "A002",
                            dMsgRes = "gPrecios "+item.dSecItem.ToString()+": Grupo de precios del ítem no informado"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dCantCodInt "+item.dSecItem.ToString()+": Cantidad del producto o servicio informado inválido"
                    };
                    errors.Add(error);
                }
            }

            // Validating conditions in group "gTot": Subtotales y Totales de la factura
            if (data.gTot != null)
            {
                // Every total check below compares with >= against this value, so a difference of
                // exactly 0.50 fails and 0.49 passes.
                decimal dIteamErrPer = 0.50M; // Stores the discrepancy allowed for any total (0.50).

                decimal dTotITBMSBill, dTotISCBill, dValDescuentosBonificaciones, dVTotItems, dCheckVTotalValue, dTotDesc, dTotAcar, dTotSeg, dTotPzPag, dVTot, dTotRec, dTotRecBill;

                // Bill values start at zero, so a total that fails parsing takes part in later
                // cross-checks as zero. For example, an invalid dTotDesc leaves 0 in the dVTot
                // formula.
                dTotITBMSBill = dTotISCBill = dValDescuentosBonificaciones = dVTotItems = dCheckVTotalValue = dTotDesc = dTotAcar = dTotSeg = dTotPzPag = dVTot = dTotRec = dTotRecBill = 0;

                decimal dTotOTITotal01, dTotOTITotal02, dTotOTITotal03, dTotOTITotal04, dTotOTITotal05, dTotOTITotal06, dTotOTITotal07, dTotOTITotal08, dTotOTITotal09, dTotOTITotal10, dTotOTITotal11;

                dTotOTITotal01 = dTotOTITotal02 = dTotOTITotal03 = dTotOTITotal04 = dTotOTITotal05 = dTotOTITotal06 = dTotOTITotal07 = dTotOTITotal08 = dTotOTITotal09 = dTotOTITotal10 = dTotOTITotal11 = 0;

                if (validateStringDecimal(data.gTot.dTotNeto))
                {
                    decimal dTotNetoBill = Convert.ToDecimal(data.gTot.dTotNeto);

                    // The item sum is rounded to two decimals before the comparison. For example,
                    // items of 10.005 and 5.004 sum to 15.009, which rounds to 15.01 and matches a
                    // reported 15.00 within 0.50.
                    dTotPrecios = Math.Round(dTotPrecios, 2);
                    var dValDiff = dTotPrecios - dTotNetoBill;

                    if (Math.Abs(dValDiff) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2500",
                            dMsgRes = "dTotNeto: Suma de los precios antes de impuesto invalida"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dTotNeto: Suma de los precios antes de impuesto informada inválida"
                    };
                    errors.Add(error);
                }

                if (validateStringDecimal(data.gTot.dTotITBMS))
                {
                    // dTotITBMSBill is kept for the dTotGravado sum below and stays zero if the
                    // reported dTotITBMS is invalid.
                    dTotITBMSBill = Convert.ToDecimal(data.gTot.dTotITBMS);

                    dTotITBMS = Math.Round(dTotITBMS, 2);
                    var dValDiff = dTotITBMS - dTotITBMSBill;

                    if (Math.Abs(dValDiff) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2501",
                            dMsgRes = "dTotITBMS: Total ITBMS invalido"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dTotITBMS: Total ITBMS informado inválido"
                    };
                    errors.Add(error);
                }

                // dTotISC is a numeric field with no string check, so the ISC comparison always
                // runs when gTot is present. If no item had an ISC group, the computed side is
                // zero.
                dTotISCBill = data.gTot.dTotISC;

                dTotISC = Math.Round(dTotISC, 2);
                var dValDiffISC = dTotISC - dTotISCBill;

                if (Math.Abs(dValDiffISC) >= dIteamErrPer)
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "2502",
                        dMsgRes = "dTotISC: Total ISC invalido"
                    };
                    errors.Add(error);
                }

                // There are three outcomes. If gOTITotal is present and some item code summed to
                // nonzero, the per-code comparisons run. If any item sum is nonzero without
                // gOTITotal, a missing-group A002 is recorded. If gOTITotal has entries while
                // every item sum is zero, the code records that the item OTI groups were not
                // reported. A null or empty gOTITotal with all sums at zero records nothing.
                if (data.gTot.gOTITotal != null && (dTotOTI01 != 0 || dTotOTI02 != 0 || dTotOTI03 != 0 || dTotOTI04 != 0 || dTotOTI05 != 0 || dTotOTI06 != 0 || dTotOTI07 != 0 || dTotOTI08 != 0 || dTotOTI09 != 0 || dTotOTI10 != 0 || dTotOTI11 != 0))
                {
                    // This maps each code to the label used in error messages. The lookups below
                    // use only keys 01 to 11, all of which exist here.
                    var dicCatalogoOTI = new Dictionary<string, string>
                    {
                        {"01", "01 SUME 911"},
                        {"02", "02 Tasa Portabilidad Numérica"},
                        {"03", "03 Impuesto sobre seguro (5%)"},
                        {"04", "04 ATTT-Impuestos sobre seguro autos (1%)"},
                        {"05", "05 Tasa Salida Aeropuerto (FZ)"},
                        {"06", "06 Cargo Incentivo Desarrollo Aeropuerto (F3)"},
                        {"07", "07 Cargo Seguridad Aeropuerto (AH)"},
                        {"08", "08 Otros Cargos (XT)"},
                        {"09", "09 Combustible (YQ)"},
                        {"10", "10 FECI"},
                        {"11", "11 Intereses"},
                    };


                    // Each entry goes to its code's accumulator through ValidateAddOTITotalValue,
                    // which also flags a code seen again after a nonzero value. An unknown code or
                    // an unparsable value records A002 and adds nothing.
                    foreach (EBillGOTITotal total in data.gTot.gOTITotal)
                    {
                        if (validateStringDecimal(total.dValOTITotal))
                        {
                            decimal dValOTITotal = Convert.ToDecimal(total.dValOTITotal);

                            if (total.dCodOTITotal == "01")
                            {
                                dTotOTITotal01 = ValidateAddOTITotalValue(dTotOTITotal01, dValOTITotal, dicCatalogoOTI["01"], ref errors);
                            }
                            else if (total.dCodOTITotal == "02")
                            {
                                dTotOTITotal02 = ValidateAddOTITotalValue(dTotOTITotal02, dValOTITotal, dicCatalogoOTI["02"], ref errors);
                            }
                            else if (total.dCodOTITotal == "03")
                            {
                                dTotOTITotal03 = ValidateAddOTITotalValue(dTotOTITotal03, dValOTITotal, dicCatalogoOTI["03"], ref errors);
                            }
                            else if (total.dCodOTITotal == "04")
                            {
                                dTotOTITotal04 = ValidateAddOTITotalValue(dTotOTITotal04, dValOTITotal, dicCatalogoOTI["04"], ref errors);
                            }
                            else if (total.dCodOTITotal == "05")
                            {
                                dTotOTITotal05 = ValidateAddOTITotalValue(dTotOTITotal05, dValOTITotal, dicCatalogoOTI["05"], ref errors);
                            }
                            else if (total.dCodOTITotal == "06")
                            {
                                dTotOTITotal06 = ValidateAddOTITotalValue(dTotOTITotal06, dValOTITotal, dicCatalogoOTI["06"], ref errors);
                            }
                            else if (total.dCodOTITotal == "07")
                            {
                                dTotOTITotal07 = ValidateAddOTITotalValue(dTotOTITotal07, dValOTITotal, dicCatalogoOTI["07"], ref errors);
                            }
                            else if (total.dCodOTITotal == "08")
                            {
                                dTotOTITotal08 = ValidateAddOTITotalValue(dTotOTITotal08, dValOTITotal, dicCatalogoOTI["08"], ref errors);
                            }
                            else if (total.dCodOTITotal == "09")
                            {
                                dTotOTITotal09 = ValidateAddOTITotalValue(dTotOTITotal09, dValOTITotal, dicCatalogoOTI["09"], ref errors);
                            }
                            else if (total.dCodOTITotal == "10")
                            {
                                dTotOTITotal10 = ValidateAddOTITotalValue(dTotOTITotal10, dValOTITotal, dicCatalogoOTI["10"], ref errors);
                            }
                            else if (total.dCodOTITotal == "11")
                            {
                                dTotOTITotal11 = ValidateAddOTITotalValue(dTotOTITotal11, dValOTITotal, dicCatalogoOTI["11"], ref errors);
                            }
                            else
                            {
                                // A002
                                gResProcModel error = new gResProcModel
                                {
                                    dCodRes = "A002",
                                    dMsgRes = "dCodOTITotal "+ total.dCodOTITotal +": Total de otras tasas o impuestos informado inválido"
                                };
                                errors.Add(error);
                            }
                        }
                        else
                        {
                            // A002
                            gResProcModel error = new gResProcModel
                            {
                                dCodRes = "A002",
                                dMsgRes = "dValOTITotal " + total.dCodOTITotal + ": Valor total de otras tasas o impuestos informado inválido"
                            };
                            errors.Add(error);
                        }
                    }

                    // After all group entries are summed, each code's item sum is compared with
                    // its group total through ValidateOTIItemsAndGroupAmmounts. That call gets the
                    // same 0.50 tolerance, the code's label and the shared error list. All eleven
                    // codes are passed, including codes that appear on neither side.
                    dTotOTI01 = ValidateOTIItemsAndGroupAmmounts(dTotOTI01, dTotOTITotal01, dIteamErrPer, dicCatalogoOTI["01"], ref errors);
                    dTotOTI02 = ValidateOTIItemsAndGroupAmmounts(dTotOTI02, dTotOTITotal02, dIteamErrPer, dicCatalogoOTI["02"], ref errors);
                    dTotOTI03 = ValidateOTIItemsAndGroupAmmounts(dTotOTI03, dTotOTITotal03, dIteamErrPer, dicCatalogoOTI["03"], ref errors);
                    dTotOTI04 = ValidateOTIItemsAndGroupAmmounts(dTotOTI04, dTotOTITotal04, dIteamErrPer, dicCatalogoOTI["04"], ref errors);
                    dTotOTI05 = ValidateOTIItemsAndGroupAmmounts(dTotOTI05, dTotOTITotal05, dIteamErrPer, dicCatalogoOTI["05"], ref errors);
                    dTotOTI06 = ValidateOTIItemsAndGroupAmmounts(dTotOTI06, dTotOTITotal06, dIteamErrPer, dicCatalogoOTI["06"], ref errors);
                    dTotOTI07 = ValidateOTIItemsAndGroupAmmounts(dTotOTI07, dTotOTITotal07, dIteamErrPer, dicCatalogoOTI["07"], ref errors);
                    dTotOTI08 = ValidateOTIItemsAndGroupAmmounts(dTotOTI08, dTotOTITotal08, dIteamErrPer, dicCatalogoOTI["08"], ref errors);
                    dTotOTI09 = ValidateOTIItemsAndGroupAmmounts(dTotOTI09, dTotOTITotal09, dIteamErrPer, dicCatalogoOTI["09"], ref errors);
                    dTotOTI10 = ValidateOTIItemsAndGroupAmmounts(dTotOTI10, dTotOTITotal10, dIteamErrPer, dicCatalogoOTI["10"], ref errors);
                    dTotOTI11 = ValidateOTIItemsAndGroupAmmounts(dTotOTI11, dTotOTITotal11, dIteamErrPer, dicCatalogoOTI["11"], ref errors);
                }
                else if (!(dTotOTI01 == 0 && dTotOTI02 == 0 && dTotOTI03 == 0 && dTotOTI04 == 0 && dTotOTI05 == 0 && dTotOTI06 == 0 && dTotOTI07 == 0 && dTotOTI08 == 0 && dTotOTI09 == 0 && dTotOTI10 == 0
                    && dTotOTI11 == 0))
                {
                    // A002
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "gOTITotal: Grupo del Total de otras tasas o impuestos no informado"
                    };
                    errors.Add(error);
                }
                else if (data.gTot.gOTITotal != null && data.gTot.gOTITotal.Count > 0) {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "gOTIItem: Grupo de otras tasas o impuestos (OTI) del ítem no informado"
                    };
                    errors.Add(error);
                }


                if (validateStringDecimal(data.gTot.dTotGravado))
                {
                    decimal dTotGravado1 = Convert.ToDecimal(data.gTot.dTotGravado);
                    // The expected taxed amount is the reported ITBMS and ISC totals plus the
                    // gOTITotal sums per code, which stay zero unless the first OTI branch ran.
                    // For example, ITBMS 1.78 + ISC 0 + code 03 at 0.50 = 2.28.
                    decimal checkdTotGravado = dTotITBMSBill + dTotISCBill + dTotOTITotal01 + dTotOTITotal02 + dTotOTITotal03 + dTotOTITotal04 + dTotOTITotal05 + dTotOTITotal06 + dTotOTITotal07 + dTotOTITotal08 + dTotOTITotal09 + dTotOTITotal10 + dTotOTITotal11;

                    var dValDiff1 = checkdTotGravado - dTotGravado1;

                    if (Math.Abs(dValDiff1) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2503",
                            dMsgRes = "dTotGravado: Suma total de monto gravado invalida"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dTotGravado: Suma total de monto gravado informada inválida"
                    };
                    errors.Add(error);
                }

                // Discount lines are summed after parsing, with no other per-line check. A null
                // gDescBonif leaves the sum at zero, so dTotDesc must then be within 0.50 of zero.
                if (data.gTot.gDescBonif != null)
                {
                    foreach (EBillGDescBonif descBonif in data.gTot.gDescBonif)
                    {
                        if (validateStringDecimal(descBonif.dValDesc))
                        {
                            var dValDesc = Convert.ToDecimal(descBonif.dValDesc);
                            dValDescuentosBonificaciones += dValDesc;
                        }
                        else
                        {
                            gResProcModel error = new gResProcModel
                            {
                                dCodRes = "A002",
                                dMsgRes = "dValDesc: Monto Descuentos/Bonificaciones y otros ajustes en concepto de "+ descBonif.dDetalDesc +" informado inválido"
                            };
                            errors.Add(error);
                        }
                    }
                }

                if (validateStringDecimal(data.gTot.dTotDesc))
                {
                    dTotDesc = Convert.ToDecimal(data.gTot.dTotDesc);

                    // The reported total discount must match the sum of the discount lines;
                    // dTotDesc is also kept for the dVTot formula.
                    var dValDiff1 = dValDescuentosBonificaciones - dTotDesc;

                    if (Math.Abs(dValDiff1) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2504",
                            dMsgRes = "dTotDesc: Suma de los descuentos y bonificaciones concedidos sobre el valor total de la factura invalida"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dTotDesc: Suma de los descuentos y bonificaciones concedidos sobre el valor total de la factura informada invalida"
                    };
                    errors.Add(error);
                }

                // dTotAcar and dTotSeg are numeric fields used directly. Besides the checks just
                // below, they also feed the dVTot formula.
                dTotAcar = data.gTot.dTotAcar;

                // Freight may be reported on the items or on the total, not on both. A zero on
                // either side passes.
                if (dPrAcarItems != 0 && dTotAcar != 0)
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "2505",
                        dMsgRes = "dTotAcar: No se puede informar valor del acarreo cobrado en el precio total porque ha sido informado valor del acarreo en alguno de los ítems"
                    };
                    errors.Add(error);
                }

                dTotSeg = data.gTot.dTotSeg;
                if (dPrSegItems != 0 && dTotSeg != 0)
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "2506",
                        dMsgRes = "dTotSeg: No se puede informar valor del seguro cobrado en el precio total porque ha sido informado valor de seguro en alguno de los ítems"
                    };
                    errors.Add(error);
                }

                // Installment values are summed here but compared only further down, inside the
                // dVTot branch, when iPzPag is 2 or 3.
                if (data.gTot.gPagPlazo != null)
                {
                    foreach (EBillGPagPlazoModel pagPlazo in data.gTot.gPagPlazo)
                    {
                        if (validateStringDecimal(pagPlazo.dValItPlazo))
                        {
                            var dValItPlazo = Convert.ToDecimal(pagPlazo.dValItPlazo);
                            dTotPzPag += dValItPlazo;
                        }
                        else
                        {
                            gResProcModel error = new gResProcModel
                            {
                                dCodRes = "A002",
                                dMsgRes = "dValItPlazo: Valor de la cuota numero "+ pagPlazo.dSecItem +" informado inválido"
                            };
                            errors.Add(error);
                        }
                    }
                }

                // The rounded item-total sum is compared with the reported dVTotItems. dVTot is
                // then checked from the reported dVTotItems, not from this sum.
                if (validateStringDecimal(data.gTot.dVTotItems))
                {
                    dVTotItems = Convert.ToDecimal(data.gTot.dVTotItems);

                    dTotItemsValue = Math.Round(dTotItemsValue, 2);
                    var dValDiff1 = dTotItemsValue - dVTotItems;

                    if (Math.Abs(dValDiff1) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2514",
                            dMsgRes = "dVTotItems: Valor total de los ítems inválidos"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dVTotItems: Total de Todos los Items informado inválido"
                    };
                    errors.Add(error);
                }

                if (validateStringDecimal(data.gTot.dVTot))
                {
                    dVTot = Convert.ToDecimal(data.gTot.dVTot);
                    // The expected invoice total is items minus discounts plus freight and
                    // insurance, rounded to two decimals. For example, 100.00 − 5.00 + 2.00 + 0 =
                    // 97.00, so a reported 97.40 passes and 97.50 fails. dVTotItems is zero here
                    // if that field failed parsing.
                    dCheckVTotalValue = Math.Round((dVTotItems - dTotDesc + dTotAcar + dTotSeg), 2);
                    var dValDiff1 = dCheckVTotalValue - dVTot;

                    if (Math.Abs(dValDiff1) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2507",
                            dMsgRes = "dVTot: Valor total de la factura inválido"
                        };
                        errors.Add(error);
                    }

                    // iPzPag must be 1, 2 or 3, and this test runs only when dVTot parsed. A value
                    // of 1 needs nothing more; 2 or 3 requires a gPagPlazo group whose
                    // installments add up to dVTot.
                    if (data.gTot.iPzPag != 1 && data.gTot.iPzPag != 2 && data.gTot.iPzPag != 3)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2512",
                            dMsgRes = "iPzPag: Tiempo de pago inválido"
                        };
                        errors.Add(error);
                    }
                    else if (data.gTot.iPzPag != 1)
                    {
                        if (data.gTot.gPagPlazo == null)
                        {
                            gResProcModel error = new gResProcModel
                            {
                                dCodRes = "A002",
                                dMsgRes = "gPagPlazo: Grupo de información de pago a plazo no informada"
                            };
                            errors.Add(error);
                        }
                        else
                        {
                            // Installments are compared with the reported dVTot, not the
                            // recomputed total. For example, three installments of 32.33 sum to
                            // 96.99, which is within 0.50 of 97.00.
                            var dValDiff2 = dTotPzPag - dVTot;
                            if (Math.Abs(dValDiff2) >= dIteamErrPer)
                            {
                                gResProcModel error = new gResProcModel
                                {
                                    dCodRes = "2508",
                                    dMsgRes = "gPagPlazo: Suma de los valores de las fracciones de pago a plazo inválida"
                                };
                                errors.Add(error);
                            }
                        }


                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dVTot: Valor total de la factura informado inválido"
                    };
                    errors.Add(error);
                }

                // A null gFormaPago records A002 and leaves dTotRec at zero, and that zero then
                // feeds the dTotRec comparison below.
                if (data.gTot.gFormaPago != null)
                {
                    foreach (EBillGFormaPagoModel formaPago in data.gTot.gFormaPago)
                    {
                        if (validateStringDecimal(formaPago.dVlrCuota))
                        {
                            var dVlrCuota = Convert.ToDecimal(formaPago.dVlrCuota);
                            dTotRec += dVlrCuota;
                        }
                        else
                        {
                            gResProcModel error = new gResProcModel
                            {
                                dCodRes = "A002",
                                dMsgRes = "dVlrCuota: Valor de la cuota pagada utilizando " + formaPago.iFormaPago + " como forma de pago informado inválido"
                            };
                            errors.Add(error);
                        }
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "gFormaPago: Grupo de formas de pago de la factura"
                    };
                    errors.Add(error);
                }

                // The sum of gFormaPago payments is compared with the reported amount received.
                // dTotRecBill is kept for the change check that follows.
                if (validateStringDecimal(data.gTot.dTotRec))
                {
                    dTotRecBill = Convert.ToDecimal(data.gTot.dTotRec);
                    var dValDiff1 = dTotRec - dTotRecBill;

                    if (Math.Abs(dValDiff1) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2510",
                            dMsgRes = "dTotRec: Suma de los valores recibidos inválida"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dTotRec: Suma de los valores recibidos informado inválido"
                    };
                    errors.Add(error);
                }

                if (validateStringDecimal(data.gTot.dVuelto))
                {
                    decimal dVueltoBill = Convert.ToDecimal(data.gTot.dVuelto);
                    // The expected change is the amount received minus the invoice total; for
                    // example, dTotRec 20.00 and dVTot 17.50 call for a dVuelto of 2.50. Both bill
                    // values fall back to zero when they failed parsing earlier.
                    var dValDiff0 = dTotRecBill - dVTot;
                    var dValDiff1 = dValDiff0 - dVueltoBill;

                    if (Math.Abs(dValDiff1) >= dIteamErrPer)
                    {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2511",
                            dMsgRes = "dVuelto: Vuelto entregado al cliente inválido"
                        };
                        errors.Add(error);
                    }
                }
                else
                {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "A002",
                        dMsgRes = "dVuelto: Vuelto entregado al cliente informado inválido"
                    };
                    errors.Add(error);
                }

                // The number of gItem entries is compared with the declared dNroItems. The check
                // is skipped when gItem is null.
                if (data.gItem != null && data.gItem.Count() != data.gTot.dNroItems) {
                    gResProcModel error = new gResProcModel
                    {
                        dCodRes = "2513",
                        dMsgRes = "dNroItems: Número total de ítems de la factura inválido"
                    };
                    errors.Add(error);
                }


                // The retention group may be absent. When present, its code must be one getRetent
                // recognises, since -1 marks an unknown code, and its amount only has to parse;
                // the amount is not compared with any total.
                if (data.gTot.gRetenc != null) {
                    if (getRetent(data.gTot.gRetenc.cCodRetenc) == -1) {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "2650",
                            dMsgRes = "cCodRetenc "+ data.gTot.gRetenc.cCodRetenc +": Código de Retención a aplicar no existe en el catálogo de objetos de retención"
                        };
                        errors.Add(error);
                    }

                    if(!validateStringDecimal(data.gTot.gRetenc.cValRetenc)) {
                        gResProcModel error = new gResProcModel
                        {
                            dCodRes = "A002",
                            dMsgRes = "cValRetenc: Monto de la retención a aplicar informado inválido"
                        };
                        errors.Add(error);
                    }

                }



            }
            else
            {
                // Without gTot none of the total checks run, but the item errors gathered above
                // are still returned.
                gResProcModel error = new gResProcModel
                {
                    dCodRes = "A002",
                    dMsgRes = "gTot: Grupo con información de subtotales y totales no informado"
                };
                errors.Add(error);
            }

            // The list holds every finding in the order the checks ran, with item findings first
            // and then total findings.
            return errors;
        }





        /// <summary>
        /// This adds one gOTITotal value to the running sum for its code and returns the new sum,
        /// which the caller stores back into that code's accumulator. A nonzero running sum means
        /// the code was already seen, so 2803 is recorded but the value is still added. For
        /// example, a first call with 0 and 5.00 returns 5.00; a second call for the same code with
        /// 2.00 records 2803 and returns 7.00.
        /// </summary>
        private decimal ValidateAddOTITotalValue(decimal dTotOTI, decimal dValOTITotal, string msgCodePart, ref List<gResProcModel> errors)
        {
            if (dTotOTI != 0)
            {
                gResProcModel error = new gResProcModel
                {
                    dCodRes = "2803",
                    dMsgRes = string.Format("dCodOTITotal {0}: Código se repite más de una vez.", msgCodePart)
                };
                errors.Add(error);
            }

            return dTotOTI = dTotOTI + dValOTITotal;
        }




    }
}

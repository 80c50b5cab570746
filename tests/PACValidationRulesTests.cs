/*
 * Breaks a valid consumer invoice one field at a time and checks that each validation rule reports
 * that field. validateAmount and PACErrorDgen return error lists, with a code or a bracketed field
 * tag in the message. PACErrorGitem and PACErrorGtot throw an Exception whose text sits in
 * Data["Message"]. The null rows of each theory check that the untouched sample passes, which the
 * other rows depend on.
 */
using System;
using System.Collections.Generic;
using SYRERA.PAC.Core;
using SYRERA.PAC.Models.FEModels;
using Xunit;

namespace TorroNia.Tests
{
    /// <summary>
    /// L13 (validateAmount) y L14 (PACErrorDgen, PACErrorGitem, PACErrorGtot sobre PACValidations).
    /// </summary>
    public class PACValidationRulesTests
    {
        /// <summary>
        /// Loads a fresh copy of the sample on every call and changes exactly one field. A null or
        /// unknown field matches no case and returns the sample unchanged, which is the baseline
        /// row of each theory. Item changes touch only the first item.
        /// </summary>
        private static EBillModel Mutated(string field)
        {
            var invoice = TestSupport.Invoice("factura_consumidor");
            var item = invoice.gItem[0];
            switch (field)
            {
                case "dPrItem": item.gPrecios.dPrItem = "12.00"; break;
                case "dTasaITBMS": item.gITBMSItem.dTasaITBMS = "09"; break;
                case "dValITBMS": item.gITBMSItem.dValITBMS = "0.90"; break;
                case "dVTot": invoice.gTot.dVTot = "11.70"; break;
                case "dNroItems": invoice.gTot.dNroItems = 2; break;
                case "iDoc": invoice.dGen.iDoc = "00"; break;
                case "dFechaEm": invoice.dGen.dFechaEm = "2026-12-10 09:30:00"; break;
                case "dRuc": invoice.dGen.gEmis.gRucEmi.dRuc = "155704849/2/2021"; break;
                case "dSucEm": invoice.dGen.gEmis.dSucEm = "01"; break;
                case "iNatOp": invoice.dGen.iNatOp = "05"; break;
                case "dTfnRec": invoice.dGen.gDatRec.dTfnRec = "60-00"; break;
            }
            return invoice;
        }

        // L13: una factura cuadrada no tiene errores; cada regla de montos da su codigo
        [Theory]
        [InlineData(null, null)]
        [InlineData("dPrItem", "2053")]
        [InlineData("dTasaITBMS", "2150")]
        [InlineData("dValITBMS", "2152")]
        [InlineData("dVTot", "2507")]
        [InlineData("dNroItems", "2513")]
        public void ValidateAmount_GivesTheRuleCode(string field, string code)
        {
            var errors = new PACMethods(TestSupport.Config()).validateAmount(Mutated(field));

            // Contains rather than Equal: a broken field may trip further rules, and only the
            // expected code has to appear.
            if (code == null) Assert.Empty(errors);
            else Assert.Contains(errors, e => e.dCodRes == code);
        }

        // L14: reglas de dGen (PACErrorDgen sobre PACValidations)
        [Theory]
        [InlineData(null, null)]
        [InlineData("iDoc", "[iDoc]")]
        [InlineData("dFechaEm", "[dFechaEm]")]
        [InlineData("dRuc", "[gRucEmi.dRuc]")]
        [InlineData("dSucEm", "[dSucEm]")]
        [InlineData("iNatOp", "[iNatOp]")]
        [InlineData("dTfnRec", "[dTfnRec]")]
        public void DgnDataChecker_GivesTheFieldError(string field, string fieldTag)
        {
            // The tag is matched inside dMsgRes, so for example the dRuc change must produce a
            // message containing "[gRucEmi.dRuc]".
            var errors = PACErrorDgen.Instance.DgnDataChecker(Mutated(field).dGen);

            if (fieldTag == null) Assert.Empty(errors);
            else Assert.Contains(errors, e => e.dMsgRes.Contains(fieldTag));
        }

        // L14: items (PACErrorGitem) y totales (PACErrorGtot)
        [Fact]
        public void ItemsAndTotals_AcceptGoodInvoiceAndThrowOnBadValues()
        {
            var invoice = TestSupport.Invoice("factura_consumidor");
            // The item totals returned here, 10.70 for the sample, are the computed side that
            // totalNullChecker compares with the declared gTot for one item.
            EBillGTotModel itemTotals = new PACErrorGitem().ItemsDataChecker(invoice.gItem, "2", null, null);
            Assert.Equal(10.70m, Convert.ToDecimal(itemTotals.dVTot));
            new PACErrorGtot().totalNullChecker(itemTotals, 1, invoice.gTot, "2", null, null);

            // Assert.Throws matches the exact type, so a derived exception type would fail this
            // check.
            var badItem = Assert.Throws<Exception>(() => new PACErrorGitem().ItemsDataChecker(Mutated("dValITBMS").gItem, "2", null, null));
            Assert.Contains("[dValITBMS]", (string)badItem.Data["Message"]);

            // The invoice is changed in sequence: first only dVTot is wrong, then dVTot is set
            // back to 10.70 and the payment list is emptied, so the last throw can only come from
            // the missing payment methods.
            invoice.gTot.dVTot = "12.00";
            var badTotal = Assert.Throws<Exception>(() => new PACErrorGtot().totalNullChecker(itemTotals, 1, invoice.gTot, "2", null, null));
            Assert.Contains("0.49", (string)badTotal.Data["Message"]);

            invoice.gTot.gFormaPago = new List<EBillGFormaPagoModel>();
            invoice.gTot.dVTot = "10.70";
            var noPayment = Assert.Throws<Exception>(() => new PACErrorGtot().totalNullChecker(itemTotals, 1, invoice.gTot, "2", null, null));
            Assert.Contains("[PaymentMethods]", (string)noPayment.Data["Message"]);
        }
    }
}

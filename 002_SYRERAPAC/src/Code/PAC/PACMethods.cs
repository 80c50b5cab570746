/*
 * Helper checks for an electronic-document model: a comparison of item-level against group-level
 * other-tax totals, decimal-string parsing and precision helpers, code-to-rate lookups for tax and
 * retention codes, and a cleanup that strips blank notification channels. The checks add their
 * findings to a caller-supplied error list, while the lookups return -1 for unknown codes rather
 * than throwing.
 */
using SYRERA.Core;
using SYRERA.Core.Entities;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models;
using SYRERA.PAC.Models.FEModels;
using Microsoft.ApplicationInsights;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Rounds the item-level sum to two places, then compares it with the group total. For
        /// example, 10.456 rounds to 10.46; against a group value of 10.40 with tolerance 0.01, the
        /// gap of 0.06 adds error 2802. The rounded sum is returned whether or not an error was
        /// added.
        /// </summary>
        private decimal ValidateOTIItemsAndGroupAmmounts(decimal localdTotOTI, decimal dTotOTI,decimal gTotDif, string msgCodePart, ref List<gResProcModel> errors)
        {
            decimal dTotOTI_Sum = Math.Round(localdTotOTI, 2);
            decimal dTotOTI_Dif = dTotOTI_Sum - dTotOTI;
            if (Math.Abs(dTotOTI_Dif) >= gTotDif)
            {
                gResProcModel error = new gResProcModel
                {
                    dCodRes = "2802",
                    dMsgRes = $"dTotOTI {msgCodePart}: El monto de otras tasas o impuestos por código a nivel de ítems, difiere del monto de otras tasas o impuestos por código a nivel del grupo de totales"
                };
                errors.Add(error);
            }
            return dTotOTI_Sum;
        }

        /// <summary>
        /// Convert.ToDecimal follows the current culture, so the accepted separators depend on it.
        /// A null string converts to zero and therefore counts as valid.
        /// </summary>
        private bool validateStringDecimal(string number)
        {
            try
            {
                decimal value = Convert.ToDecimal(number);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private int countDecimal(string number)
        {
            // Counts the characters after the first period, so "12.345" gives 6 - 2 - 1 = 3.
            return number.Length - number.IndexOf(".") - 1;
        }

        private decimal getgItemdif(int decimals)
        {
            // Builds a tolerance of one unit in the last decimal place, so 3 gives "0.001" and 1
            // gives "0.1". The value must be at least 1, because PadLeft throws on a negative
            // width.
            string numeric = "0." + "".PadLeft(decimals-1, '0') + "1";
            return Convert.ToDecimal(numeric);
        }
        private decimal getTasaITMBS(string dTasaITBMS)
        {
            switch (dTasaITBMS)
            {
                case "01":
                    return Convert.ToDecimal(0.07);
                case "02":
                    return Convert.ToDecimal(0.1);
                case "03":
                    return Convert.ToDecimal(0.15);
                case "00":
                    return Convert.ToDecimal(0);
                default:
                    // -1 marks a code outside the table, so it cannot be mistaken for the 0 rate
                    // of "00".
                    return Convert.ToDecimal(-1);
            }
        }

        private decimal getRetent(string cCodRetenc)
        {
            switch (cCodRetenc)
            {
                case "1":
                    return Convert.ToDecimal(1);
                case "2":
                    return Convert.ToDecimal(0.5);
                case "3":
                    return Convert.ToDecimal(1);
                case "4":
                    return Convert.ToDecimal(0.5);
                case "7":
                    return Convert.ToDecimal(0.5);
                case "8":
                    return Convert.ToDecimal(0);
                default:
                    // -1 marks an unknown code, kept apart from code "8", which maps to 0.
                    return Convert.ToDecimal(-1);
            }
        }
 
        public rFEModel VerifyAndRemoveBadNotification(rFEModel data)
        {
            try
            {
                if (data.gExtra.gNotification != null &&
                    data.gExtra.gNotification.DChannels != null)
                {
                    // Drops channels with blank names, then removes duplicates using the channel
                    // type's own equality.
                    data.gExtra.gNotification.DChannels = data.gExtra.gNotification.DChannels
                        .Where(s => !string.IsNullOrWhiteSpace(s.DChannelName))
                        .Distinct()
                        .ToList();

                    if(data.gExtra.gNotification.DChannels.Count == 0)
                    {
                        // A notification with no usable channel left is removed entirely.
                        data.gExtra.gNotification = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _telemetryClient.TrackException(ex);
            }
            return data;
        }

        /// <summary>
        /// Static, so a single lock object is shared by every PACMethods instance.
        /// </summary>
        private static readonly object padlock = new object();
        private static readonly TimeSpan _httpClientTimeout = TimeSpan.FromSeconds(30);
    }
}

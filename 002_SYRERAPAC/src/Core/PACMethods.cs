/*
 * Builds taxpayer lookup responses and blob read links. generateResponseFormatOne validates the
 * RUC and its type, then scans a supplied list of dynamic records for a matching pair. It wraps
 * the outcome in a response whose status code is 200 in every returned case. getSas takes the
 * container and blob names either from the model or from its URL, then signs a read-only SAS URI
 * with the given connection string. The methods share no state.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Sas;
using SYRERA.PAC.Interfaces;
using SYRERA.RalbevelApi.PAC.Models;
using SYRERA.Core.Models;
using SYRERA.PAC.Models;
using SYRERA.PAC.Models.FEModels;
using System;
using System.Collections.Generic;
using System.Net;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
        /// <summary>
        /// Validation failures are not thrown; they fill codigo and mensaje and the method still
        /// returns normally. Only the else branch below throws.
        /// </summary>
        public ResponseDGIModel generateResponseFormatOne(EBillRalbevelRucDvModel data, List<dynamic> response)
        {
            StandartDGIModel standart = new StandartDGIModel();
            // Set before any check, so this message stays on every returned result, found or not.
            standart.dMsgRes = "Hubo un error en al consultar a la DGI, la informacion mostrada es proporcionada por Ralbevel";

            if (data.dRuc != null && data.dTipoRuc.ToString() != null)
            {
                // Accepted lengths are 5 to 21 characters inclusive; for example "1234" (length 4)
                // yields code 0100.
                if (data.dRuc.Length > 21 || data.dRuc.Length < 5)
                {
                    standart.codigo = "0100";
                    standart.mensaje = "Fallo de schema XML del área de datos: The 'http://dgi-fep.mef.gob.pa/wsdl/FeRecepFE:dRuc' element is invalid - The value '" + data.dRuc + "' is invalid according to its datatype 'String' - The Pattern constraint failed.";
                }
                else if (data.dTipoRuc.ToString() != "1" && data.dTipoRuc.ToString() != "2")
                {
                    standart.codigo = "0100";
                    standart.mensaje = "Fallo de schema XML del área de datos: The 'http://dgi-fep.mef.gob.pa/wsdl/FeRecepFE:dTipoRuc' element is invalid - The value '" + data.dTipoRuc.ToString() + "' is invalid according to its datatype 'Integer' - The Enumeration constraint failed.";
                }
                else
                {
                    // Each non-matching record overwrites the result with a not-found entry, so
                    // the last record decides unless a match breaks out first. With an empty list,
                    // gResRucDV stays null.
                    foreach (var item in response)
                    {
                        var gResRucDV = new gResRucDVModel();
                        var gResProc = new gResProcModel();

                        // Both values are compared as strings, so the RUC must match exactly,
                        // including case and spacing.
                        if ((item.Ruc.ToString() == data.dRuc) && (item.RucType.ToString() == data.dTipoRuc.ToString()))
                        {
                            gResRucDV.dTipoRuc = item.RucType.ToString();
                            gResRucDV.dRuc = item.Ruc.ToString();
                            gResRucDV.dNomb = item.Nombre.ToString();
                            gResRucDV.dDV = item.Dv.ToString();
                            gResRucDV.iAfilFE = (item.AfilFE == true) ? "RUC afiliado al SFE" : "RUC no afiliado al SFE";
                            gResProc.dCodRes = "0680";
                            gResProc.dMsgRes = "CONTRIBUYENTE EXISTENTE EN LA BASE DE DATOS DE RALBEVEL";
                            // The processing time and iAmb are set only on a match.
                            standart.dFecProc = DateTime.Now.ToString("O");
                            standart.iAmb = "2";

                            gResRucDV.gResProc = gResProc;
                            standart.gResRucDV = gResRucDV;
                            break;
                        }
                        else
                        {
                            gResProc.dCodRes = "0640";
                            gResProc.dMsgRes = "RUC NO ENCONTRADO EN LA BASE DE DATOS DE RALBEVEL";
                            gResRucDV.gResProc = gResProc;
                            standart.gResRucDV = gResRucDV;
                        }
                    }
                }
            }
            else
            {
                throw new Exception("Error");
            }

            ResponseDGIModel responseModel = new ResponseDGIModel();

            responseModel.Data = standart;
            // The status text is mensaje, which is null unless a validation branch set it.
            responseModel.Status = new GenericRequestStatus<int, string>(200, standart.mensaje);
            responseModel.Info = new GenericRequestInfo<DateTime, bool>(DateTime.Now, true);

            return responseModel;
        }

        public SecurityProtocolType GetSecurityProtocolProvider()
        {
            SecurityProtocolType securityProtocolType = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            return securityProtocolType;
        }

        public string getSas(string connectionString, BlobInfoModel blobInfo)
        {
            // When url is empty, the model's own container and blob names are used as given;
            // otherwise the URL overwrites them.
            if (!String.IsNullOrEmpty(blobInfo.url))
            {
                // The text after the first ".net/" is split at its first slash, so "docs/a/b.pdf"
                // gives container "docs" and blob "a/b.pdf".
                string aux = blobInfo.url.Substring(blobInfo.url.IndexOf(".net/") + 5);
                blobInfo.BlobContainerName = aux.Substring(0, aux.IndexOf("/"));
                blobInfo.BlobName = aux.Substring(aux.IndexOf("/") + 1);
            }

            BlobClient b = new BlobClient(connectionString, blobInfo.BlobContainerName, blobInfo.BlobName);

            // Expiry is local now plus AccessMonth months, AccessDays days and AccessHours hours,
            // plus an extra 24 hours, so with all three at zero the link lasts one day.
            var azureSaS = b.GenerateSasUri(BlobSasPermissions.Read, DateTime.Now.AddMonths(blobInfo.AccessMonth).AddDays(blobInfo.AccessDays).AddHours(blobInfo.AccessHours + 24));

            return azureSaS.AbsoluteUri.ToString();
        }
    }
}

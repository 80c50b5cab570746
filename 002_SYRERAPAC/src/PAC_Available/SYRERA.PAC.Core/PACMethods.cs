/*
 * Builds a batch answer to a list of RUC lookups in the StandartDGIModel shape and wraps it in a
 * ResponseDGIModel. It first checks the batch size, then walks each requested entry and checks its
 * length and type. Valid entries are matched against the dynamic response rows first and against
 * the tblElectronicEntityRuc list second. Each entry gets one rResRucDVModel with a result code,
 * and both returned paths report status 200.
 */
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using SYRERA.Core.Entities;
using SYRERA.PAC.Interfaces;
using SYRERA.PAC.Models;
using SYRERA.PAC.Models.FEModels;
using Microsoft.ApplicationInsights;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace SYRERA.PAC.Core
{
    public partial class PACMethods : IPACMethods
    {
		public ResponseDGIModel generateResponseFormatRucBatch(EBillConsultFE consultData, List<tblElectronicEntityRuc> list, List<dynamic> response)
		{
			// These defaults (message, environment, timestamp, batch code 0720) are shared by both
			// returned paths; only the oversize branch replaces the batch code and message.
			StandartDGIModel requestResponse = new StandartDGIModel();
			ResponseDGIModel finalResponse = new ResponseDGIModel();

			requestResponse.gResProcLote = new gResProcLoteModel();
			requestResponse.mensaje = "Hubo un error en al consultar a la DGI, la informacion mostrada es proporcionada por Ralbevel";
			requestResponse.iAmb = "2";
			// The "O" round-trip format gives an ISO 8601 timestamp with fractional seconds and
			// the offset.
			requestResponse.dFecProc = DateTime.Now.ToString("O");
			requestResponse.gResProcLote.dCodResLote = "0720";
			requestResponse.gResProcLote.dMsgResLote = "Lote ruc recibido con éxito en Ralbevel";

			// consultData.xRucDV.rRucDV.gRucDV must be non-null, or this throws a
			// NullReferenceException. A batch of 1001 entries returns early with code 0722 and no
			// xResRucDV.
			if (consultData.xRucDV.rRucDV.gRucDV.Count > 1000) {
				requestResponse.gResProcLote.dCodResLote = "0722";
				requestResponse.gResProcLote.dMsgResLote = "Lote excede las 1000 consultas";

				finalResponse.Data = requestResponse;
				finalResponse.Status = new
				{
					StatusCode = 200,
					Message = requestResponse.mensaje
				};

				finalResponse.Info = new
				{
					Fecha = DateTime.Now,
					IVUDisponible = true
				};

				return finalResponse;
			}
            
			// An empty batch falls to the else branch and throws instead of returning a response.
			if(consultData.xRucDV.rRucDV.gRucDV.Count > 0) {
				requestResponse.xResRucDV = new xResRucDVModel();
				requestResponse.xResRucDV.rResRucDV = new List<rResRucDVModel>();

				foreach(var item in consultData.xRucDV.rRucDV.gRucDV) {
					rResRucDVModel rucDVResponse = new rResRucDVModel();
					rucDVResponse.gResRucDV = new gResRucDVModel();
					rucDVResponse.gResRucDV.gResProc = new gResProcModel();

					// Length 5 to 21 inclusive passes. For example, "123" (length 3) gets code
					// 0723 without any lookup. dRuc must be non-null, since .Length is read
					// directly.
					if(item.dRuc.Length > 21 || item.dRuc.Length < 5) {
						rucDVResponse.gResRucDV.dTipoRuc = item.dTipoRuc;
						rucDVResponse.gResRucDV.dRuc = item.dRuc;
						rucDVResponse.gResRucDV.dNomb = null;
						rucDVResponse.gResRucDV.dDV = null;
						rucDVResponse.gResRucDV.iAfilFE = "RUC no afiliado al SFE";
						rucDVResponse.gResRucDV.gResProc.dCodRes = "0723";
						rucDVResponse.gResRucDV.gResProc.dMsgRes = "RUC NO INSCRITO EN LA BASE DE DATOS DE RALBEVEL";
					}
					else if (item.dTipoRuc != "1" && item.dTipoRuc != "2") {
						rucDVResponse.gResRucDV.dTipoRuc = item.dTipoRuc;
						rucDVResponse.gResRucDV.dRuc = item.dRuc;
						rucDVResponse.gResRucDV.dNomb = null;
						rucDVResponse.gResRucDV.dDV = null;
						rucDVResponse.gResRucDV.iAfilFE = "RUC no afiliado al SFE";
						rucDVResponse.gResRucDV.gResProc.dCodRes = "0725";
						rucDVResponse.gResRucDV.gResProc.dMsgRes = "Tipo Contribuyente(dTipoRuc) Inválido";
					}
					else {
						// Each response row whose Ruc and RucType both match overwrites the
						// fields, so when several rows match, the last one wins. Dv, Nombre and
						// AfilFE are read through dynamic binding, so rows without those members
						// fail at runtime.
						foreach(var itemR in response) {
							if(itemR.Ruc.ToString() == item.dRuc && itemR.RucType.ToString() == item.dTipoRuc) {
								rucDVResponse.gResRucDV.dTipoRuc = itemR.RucType.ToString();
								rucDVResponse.gResRucDV.dRuc = itemR.Ruc.ToString();
								rucDVResponse.gResRucDV.dNomb = itemR.Nombre.ToString();
								rucDVResponse.gResRucDV.dDV = itemR.Dv.ToString();
								rucDVResponse.gResRucDV.iAfilFE = itemR.AfilFE == true ? "RUC afiliado al SFE" : "RUC no afiliado al SFE";
								rucDVResponse.gResRucDV.gResProc.dCodRes = "0724";
								rucDVResponse.gResRucDV.gResProc.dMsgRes = "RUC EXISTENTE EN LA BASE DE DATOS DE RALBEVEL";
							}
						}

						// Both fields are still null only when no response row matched. Only then
						// is the list searched, and a hit there gets 0723 with name, DV and
						// affiliation left null.
						if (rucDVResponse.gResRucDV.dRuc == null && rucDVResponse.gResRucDV.dTipoRuc == null)
						{
                            foreach (var itemR in list)
                            {
								if(item.dRuc == itemR.Ruc && item.dTipoRuc == itemR.RucType.ToString())
                                {
                                    rucDVResponse.gResRucDV.dTipoRuc = itemR.RucType.ToString();
                                    rucDVResponse.gResRucDV.dRuc = itemR.Ruc;
                                    rucDVResponse.gResRucDV.dNomb = null;
                                    rucDVResponse.gResRucDV.dDV = null;
                                    rucDVResponse.gResRucDV.iAfilFE = null;
                                    rucDVResponse.gResRucDV.gResProc.dCodRes = "0723";
                                    rucDVResponse.gResRucDV.gResProc.dMsgRes = "RUC NO ENCONTRADO EN LA BASE DE DATOS DE RALBEVEL";
                                }
                            }
						}
					}

                    // An entry that matches in neither source is still added, with all fields and
                    // result codes left null.
                    requestResponse.xResRucDV.rResRucDV.Add(rucDVResponse);
                }

				finalResponse.Data = requestResponse;
				finalResponse.Status = new
				{
					StatusCode = 200,
					Message = requestResponse.mensaje
				};

				finalResponse.Info = new
				{
					Fecha = DateTime.Now,
					IVUDisponible = true
				};
			}
			else {
				// Reached only when gRucDV is empty.
				throw new Exception("Error");
			}
				

			return finalResponse;
		}
	}
}

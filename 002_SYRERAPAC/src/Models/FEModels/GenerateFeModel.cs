/*
 * Holds three settable values with no behavior: a method name, an XDocument tree and an error
 * text.
 */
using System.Xml.Linq;
using SYRERA.Core.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYRERA.PAC.Models.FEModels
{
    public class GenerateFeModel
    {
        public string MethodName { get; set; }
        public XDocument xDocument { get; set; }
        public string Error { get; set; }
    }
}

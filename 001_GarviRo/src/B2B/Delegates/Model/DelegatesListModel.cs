/*
 * JSON envelope of the delegate list call, unwrapping the "delegateModelApp" array.
 */
using GarviRo.B2B.Models;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GarviRo.B2B.Delegates.Model
{
    class DelegatesListModel
    {
        [JsonProperty("delegateModelApp")]
        public List<DelegateModel> Delegates { get; set; }  
    }
}

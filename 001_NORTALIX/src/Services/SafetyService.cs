/*
 * Fetches the checklist items and saves a filled-in truck checklist through the inherited client.
 * GetCheckList GETs Safety/GetCheckList and falls back to an empty list when the request throws or
 * the status is not success. SaveTruckCheckList posts the model to Safety/InsertCheckList and
 * returns the server's boolean, or false otherwise. Both methods block on .Result and log
 * exceptions to the console.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

using NORTALIX.Models;

using Newtonsoft.Json;

namespace NORTALIX.Services
{
    public class SafetyService : BaseService, ISafetyService
    {
        public IEnumerable<CheckListModel> GetCheckList()
        {
            IEnumerable<CheckListModel> CheckList = new List<CheckListModel>();
            try
            {
                HttpResponseMessage response = client.GetAsync("Safety/GetCheckList").Result;
                if (response.IsSuccessStatusCode)
                {
                    // A body of JSON null deserializes to null, so callers can still receive null
                    // despite the empty-list default.
                    CheckList = JsonConvert.DeserializeObject<IEnumerable<CheckListModel>>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (HttpRequestException e)
            {
                Console.WriteLine(e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return CheckList;
        }
        public bool SaveTruckCheckList(SaveCheckListModel model)
        {
            bool result = false;
            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(model), Encoding.UTF8, "application/json");
                // A non-success status skips deserialization and returns the initial false.
                var httpResponse = client.PostAsync("Safety/InsertCheckList", content).Result;
                if (httpResponse.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<bool>(httpResponse.Content.ReadAsStringAsync().Result);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return result;
        }
    }
}

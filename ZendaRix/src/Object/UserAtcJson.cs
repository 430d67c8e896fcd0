/*
 * Fetches a list of users for a sales rep or staff member: it builds the query from the rep id and
 * the user type, sends one asynchronous GET, and deserializes the JSON reply into UserObject
 * items.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZendaRix.Object
{
    public class UserAtcJson
    {
        /** Clients d'un technico-commercial (ATC) ou, pour les administratifs, tous les clients */
        public async Task<List<UserObject>> GetList(string idAtcPrincipal, UserType userType)
        {
            // A null id is sent as an empty value and the id is percent-escaped. userType is
            // written by its enum name, so UserType.ATC gives "&UserType=ATC".
            var url = ApiClient.GetUrl("UrlApiUsersAtc", "&IdAtc=" + Uri.EscapeDataString(idAtcPrincipal ?? string.Empty) + "&UserType=" + userType);
            return JsonConvert.DeserializeObject<List<UserObject>>(await ApiClient.SendAsync(HttpMethod.Get, url));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZendaRix.Object
{
    public class LoginJson
    {
        /** Comptes de cet identifiant (liste vide si le mot de passe est faux) */
        public async Task<List<UserObject>> GetUserLogin(string codeExtranet, string pwd)
        {
            var url = ApiClient.GetUrl("UrlApiLogin", "&CodeExtranet=" + Uri.EscapeDataString(codeExtranet) + "&Pwd=" + Uri.EscapeDataString(pwd));
            return JsonConvert.DeserializeObject<List<UserObject>>(await ApiClient.SendAsync(HttpMethod.Get, url));
        }

        /** "true" si l'entité du tiers est active, sinon "false" */
        public async Task<string> CheckEntityForTiers(string idTiers)
        {
            var url = ApiClient.GetUrl("UrlApiCheckEntity", "&IdTiers=" + Uri.EscapeDataString(idTiers));
            return (await ApiClient.SendAsync(HttpMethod.Get, url)).Trim();
        }
    }
}

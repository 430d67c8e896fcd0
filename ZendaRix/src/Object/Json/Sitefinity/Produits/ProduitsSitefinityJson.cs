/*
 * Loads every product with one synchronous GET to the URL that ApiClient.GetUrl gives for
 * "UrlApiProduits", then deserializes the JSON array into ProduitSitefinity objects.
 */
using System.Collections.Generic;
using System.Net.Http;
using Console_ProductsStocks.Object.Sitefinity;
using Newtonsoft.Json;

namespace ZendaRix.Object.Json.Sitefinity.Produits
{
    public class ProduitsSitefinityJson
    {
        public List<ProduitSitefinity> GetAllProduitsSitefinity()
        {
            return JsonConvert.DeserializeObject<List<ProduitSitefinity>>(ApiClient.Send(HttpMethod.Get, ApiClient.GetUrl("UrlApiProduits")));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace ZendaRix.Object
{
    /// <summary>
    /// Pages du site extranet (navigation).
    /// </summary>
    public class NavSitefinityJson
    {
        /** Nom de la dernière page ouverte */
        public static string lastTitleName = "ACCUEIL";

        /** Pages filles de la racine rootKey, limitées à celles affichées dans l'application et/ou la navigation */
        public List<PageObject> GetAllPagesWithRootKeyIfDisplay(string rootKey, bool ifDisplayInApplication, bool ifDisplayInNavigation)
        {
            return GetPages("&RootKey=" + Uri.EscapeDataString(rootKey))
                .Where(p => (!ifDisplayInApplication || p.ShowInApplication) && (!ifDisplayInNavigation || p.ShowInNavigation))
                .ToList();
        }

        public List<PageObject> GetChildPages(string parentId)
        {
            return GetPages("&ParentId=" + Uri.EscapeDataString(parentId));
        }

        /** Page dont l'URL (sans requête) est url, null si aucune */
        public PageObject GetPageObjectUrlName(string url)
        {
            return GetPages("&Url=" + Uri.EscapeDataString(url)).FirstOrDefault();
        }

        /** Nom de la page d'une URL ("Extranet" pour la racine) ; une URL hors des pages garde le nom de la page en cours */
        public string GetResponseUrlName(string url)
        {
            var page = GetPageObjectUrlName(url);
            return page != null ? page.Title : lastTitleName;
        }

        /** Liste vide si le site ne répond pas */
        private List<PageObject> GetPages(string query)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<PageObject>>(ApiClient.Send(HttpMethod.Get, ApiClient.GetUrl("UrlApiPages", query)));
            }
            catch (Exception)
            {
                return new List<PageObject>();
            }
        }
    }
}

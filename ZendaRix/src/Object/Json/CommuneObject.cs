namespace ZendaRix.Object.Json
{
    /** Commune d'un utilisateur (réponse de UrlApiCommuneByCodeInsee) */
    public class Commune
    {
        public string CodeInsee { get; set; }
        public string NomComm { get; set; }
        /** Position "latitude,longitude" */
        public string GeoPoint2D { get; set; }
    }

    /** Regroupe les objets des communes (importé par le widget des cotations) */
    public class CommuneObject
    {
    }
}

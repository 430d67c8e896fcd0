/*
 * Plain data classes for the weather forecast. WeatherAllData wraps a list of WeatherDaily, and
 * each WeatherDaily holds one day's values as settable properties with no logic or checks.
 */
using System;
using System.Collections.Generic;

namespace ZendaRix.Object.Json
{
    /// <summary>
    /// Prévisions météo du widget (réponse de UrlApiMeteoByPosition).
    /// </summary>
    public class MeteoObject
    {
        /// <summary>
        /// Holds the whole forecast as one list of days.
        /// </summary>
        public class WeatherAllData
        {
            /** Aujourd'hui puis les jours suivants */
            public List<WeatherDaily> WeathersDaily { get; set; }
        }

        /// <summary>
        /// Each property stands alone: nothing checks that TemperatureMin is below TemperatureMax,
        /// or that LeverDuSoleil comes before CoucherDuSoleil.
        /// </summary>
        public class WeatherDaily
        {
            public DateTime Date { get; set; }
            public string CategoriesTotal { get; set; }
            /// <summary>
            /// These are full DateTime values, so the time of day is kept along with the date.
            /// </summary>
            public DateTime CoucherDuSoleil { get; set; }
            public DateTime LeverDuSoleil { get; set; }
            public double CouvertureNuageuseTotalMoy { get; set; }
            /// <summary>
            /// One yes/no value for the whole day, not a list of periods.
            /// </summary>
            public bool CrenauxDePulverisation { get; set; }
            public double DirectionDuVentMoy { get; set; }
            public double EnergiePotentielleDeConvectionDisponibleMoy { get; set; }
            public double EvapoTranspirationTotal { get; set; }
            public double HumiditeMoy { get; set; }
            /** Parties "Nom_Nombre" séparées par des ';' (ex. "Nuages_2;Pluie_1"), ou "TempsClair" */
            public string Icone { get; set; }
            public double NeigeTotal { get; set; }
            public double PluieTotal { get; set; }
            public double PrecipitationTotal { get; set; }
            public double PressionMoy { get; set; }
            public double RayonnementSolaireTotal { get; set; }
            public double TemperatureMax { get; set; }
            public double TemperatureMin { get; set; }
            public double TemperatureRessentieMax { get; set; }
            public double TemperatureRessentieMin { get; set; }
            public double VitesseDuVentEnRafaleMax { get; set; }
            public double VitesseDuVentMoy { get; set; }
        }
    }
}

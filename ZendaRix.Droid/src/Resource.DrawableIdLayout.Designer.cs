#pragma warning disable 1591

namespace ZendaRix.Droid
{
	// The resources the head's code uses that the other pieces lack: its drawables (Resources/drawable), layouts
	// (Resources/layout) and view ids.
	public partial class Resource
	{
		public partial class Drawable
		{
			// aapt resource value: 0x7f070215
			public const int clair_orage = 2131165717;
			
			// aapt resource value: 0x7f070216
			public const int ic_check_white_24dp = 2131165718;
			
			// aapt resource value: 0x7f070217
			public const int ic_clear_white_24dp = 2131165719;
			
			// aapt resource value: 0x7f070218
			public const int ic_stat_ic_notification = 2131165720;
			
			// aapt resource value: 0x7f070219
			public const int icone_utilisateur_ensoleille_20_10_2016 = 2131165721;
			
			// aapt resource value: 0x7f07021a
			public const int icone_utilisateur_neige_deux_20_10_2016 = 2131165722;
			
			// aapt resource value: 0x7f07021b
			public const int icone_utilisateur_neige_trois_20_10_2016 = 2131165723;
			
			// aapt resource value: 0x7f07021c
			public const int icone_utilisateur_neige_un_20_10_2016 = 2131165724;
			
			// aapt resource value: 0x7f07021d
			public const int icone_utilisateur_nuage_deux_20_10_2016 = 2131165725;
			
			// aapt resource value: 0x7f07021e
			public const int icone_utilisateur_nuage_trois_20_10_2016 = 2131165726;
			
			// aapt resource value: 0x7f07021f
			public const int icone_utilisateur_nuage_un_20_10_2016 = 2131165727;
			
			// aapt resource value: 0x7f070220
			public const int icone_utilisateur_pluie_deux_20_10_2016 = 2131165728;
			
			// aapt resource value: 0x7f070221
			public const int icone_utilisateur_pluie_trois_20_10_2016 = 2131165729;
			
			// aapt resource value: 0x7f070222
			public const int icone_utilisateur_pluie_un_20_10_2016 = 2131165730;
			
			// aapt resource value: 0x7f070223
			public const int neige_orage = 2131165731;
			
			// aapt resource value: 0x7f070224
			public const int nuages_orage = 2131165732;
			
			// aapt resource value: 0x7f070225
			public const int pluie_orage = 2131165733;
			
		}
		
		public class Id
		{
			// aapt resource value: 0x7f0a0000
			public const int dateDayMeteo = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public const int day1_circle = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public const int day2_circle = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public const int error_meteo_widget_config = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public const int groupMeteoWidget = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public const int header_Cotations = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int imageCrenauxLigneWidgetMeteo = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int imageCrenauxPrev1 = 2131361799;
			
			// aapt resource value: 0x7f0a0008
			public const int imageCrenauxPrev2 = 2131361800;
			
			// aapt resource value: 0x7f0a0009
			public const int imageCrenauxToday = 2131361801;
			
			// aapt resource value: 0x7f0a000a
			public const int imageViewPrevision1 = 2131361802;
			
			// aapt resource value: 0x7f0a000b
			public const int imageViewPrevision2 = 2131361803;
			
			// aapt resource value: 0x7f0a000c
			public const int imageView_today = 2131361804;
			
			// aapt resource value: 0x7f0a000d
			public const int img_Refresh = 2131361805;
			
			// aapt resource value: 0x7f0a000e
			public const int layoutRoot = 2131361806;
			
			// aapt resource value: 0x7f0a000f
			public const int layoutTodayMeteo = 2131361807;
			
			// aapt resource value: 0x7f0a0010
			public const int ligneWidgetCotation = 2131361808;
			
			// aapt resource value: 0x7f0a0011
			public const int ll_InfoWidget = 2131361809;
			
			// aapt resource value: 0x7f0a0012
			public const int ll_headerSale = 2131361810;
			
			// aapt resource value: 0x7f0a0013
			public const int lv_meteo_days = 2131361811;
			
			// aapt resource value: 0x7f0a0014
			public const int refresh_button_meteo = 2131361812;
			
			// aapt resource value: 0x7f0a0015
			public const int sv_cotations = 2131361813;
			
			// aapt resource value: 0x7f0a0016
			public const int temperatureLigneWidgetMeteo = 2131361814;
			
			// aapt resource value: 0x7f0a0017
			public const int textLigne2ColonnePrevision1 = 2131361815;
			
			// aapt resource value: 0x7f0a0018
			public const int textLigne2ColonnePrevision2 = 2131361816;
			
			// aapt resource value: 0x7f0a0019
			public const int textLigneMaxColonnePrevision1 = 2131361817;
			
			// aapt resource value: 0x7f0a001a
			public const int textLigneMaxColonnePrevision2 = 2131361818;
			
			// aapt resource value: 0x7f0a001b
			public const int textLigneMiniColonnePrevision1 = 2131361819;
			
			// aapt resource value: 0x7f0a001c
			public const int textLigneMiniColonnePrevision2 = 2131361820;
			
			// aapt resource value: 0x7f0a001d
			public const int text_banner_meteo = 2131361821;
			
			// aapt resource value: 0x7f0a001e
			public const int text_date_meteo = 2131361822;
			
			// aapt resource value: 0x7f0a001f
			public const int text_echeance = 2131361823;
			
			// aapt resource value: 0x7f0a0020
			public const int text_humidity = 2131361824;
			
			// aapt resource value: 0x7f0a0021
			public const int text_precipitation = 2131361825;
			
			// aapt resource value: 0x7f0a0022
			public const int text_pression = 2131361826;
			
			// aapt resource value: 0x7f0a0023
			public const int text_prix = 2131361827;
			
			// aapt resource value: 0x7f0a0024
			public const int text_produit = 2131361828;
			
			// aapt resource value: 0x7f0a0025
			public const int text_setting_message = 2131361829;
			
			// aapt resource value: 0x7f0a0026
			public const int text_temperature_max_meteo = 2131361830;
			
			// aapt resource value: 0x7f0a0027
			public const int text_temperature_min_meteo = 2131361831;
			
			// aapt resource value: 0x7f0a0028
			public const int text_temperature_ressentie_max_meteo = 2131361832;
			
			// aapt resource value: 0x7f0a0029
			public const int text_temperature_ressentie_min_meteo = 2131361833;
			
			// aapt resource value: 0x7f0a002a
			public const int text_vent = 2131361834;
			
			// aapt resource value: 0x7f0a002b
			public const int tv_MAJ = 2131361835;
			
			// aapt resource value: 0x7f0a002c
			public const int tv_error = 2131361836;
			
			// aapt resource value: 0x7f0a002d
			public const int tv_notconnected = 2131361837;
			
			private Id()
			{
			}
		}
		
		public class Layout
		{
			// aapt resource value: 0x7f0c0000
			public const int WidgetLayoutMeteo = 2131492864;
			
			// aapt resource value: 0x7f0c0001
			public const int ligneWidgetCotation = 2131492865;
			
			// aapt resource value: 0x7f0c0002
			public const int ligneWidgetMeteo = 2131492866;
			
			// aapt resource value: 0x7f0c0003
			public const int tabs = 2131492867;
			
			// aapt resource value: 0x7f0c0004
			public const int toolbar = 2131492868;
			
			// aapt resource value: 0x7f0c0005
			public const int widget_cotations = 2131492869;
			
			private Layout()
			{
			}
		}
	}
}
#pragma warning restore 1591

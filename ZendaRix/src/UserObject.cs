/*
 * Carries an extranet user's account and contact fields and derives the profile string and user
 * type used in access checks. The type comes from matching ID_Type_Tiers against comma-separated
 * lists in ConfigurationDynamic.AppSettings. GetString renders the fields as labelled lines, with
 * blank or null values flagged.
 */
using System;
namespace ZendaRix
{
    public class UserObject
    {
        /// <summary>
        /// The backing field starts empty, so the property reads as an empty string, not null,
        /// until null is assigned.
        /// </summary>
        private string _Code_Extranet_Contact = string.Empty;

        public string Code_Extranet_Contact
        {
            get { return _Code_Extranet_Contact; }
            set { _Code_Extranet_Contact = value; }
        }

        private string _Mot_De_Passe_Contact = string.Empty;

        public string Mot_De_Passe_Contact
        {
            get { return _Mot_De_Passe_Contact; }
            set { _Mot_De_Passe_Contact = value; }
        }

        public string Profil_Extranet_Contact { get; set; } = string.Empty;
        /// <summary>
        /// Kept as text defaulting to "true", not as a bool.
        /// </summary>
        public string Contact_Principal { get; set; } = "true";

        public string Profil_Extranet { get; set; } = string.Empty;
        public string ID { get; set; }
        public string Code { get; set; }
        public string Civilite { get; set; }
        public string Nom_Prenom { get; set; }
        public string Contact { get; set; }
        public string IdContact { get; set; }
        public string Adresse1 { get; set; }
        public string Adresse2 { get; set; }
        public string Adresse3 { get; set; }
        public string Code_Postal { get; set; }
        public string Code_Insee { get; set; }
        public string Ville { get; set; }
        public string Code_Siret { get; set; }

        public string Code_Intracom { get; set; }

        public string Telephone { get; set; }
        public string IdTelephone { get; set; }
        public string Fax { get; set; }
        public string IdFax { get; set; }
        public string Portable { get; set; }
        public string IdPortable { get; set; }
        public string Email { get; set; }
        public string IdEmail { get; set; }
        public string Code_Extranet { get; set; }
        public string Mot_De_Passe { get; set; }
        public string Status { get; set; }
        public string Niveau_Contrat_Extranet { get; set; }
        public string ID_ENTITE_RATTACHEMENT { get; set; }

        public string ID_Type_Tiers { get; set; }
        public string ID_Type_Tiers_Appro { get; set; }
        public string ID_Type_Tiers_Cere { get; set; }
        public string Type_Tiers { get; set; }
        public string Nature_Tiers { get; set; }
        public string ID_ATC_PRINCIPAL { get; set; }

        public string GetProfileExtranet()
        {
            // When App.AtysV19 is true, this returns the contact-level profile; otherwise it
            // returns the account-level Profil_Extranet.
            return (App.AtysV19) ? Profil_Extranet_Contact : Profil_Extranet;
        }

        public UserType GetUserType()
        {
            // The checks run in this order and the first list containing ID_Type_Tiers wins, so an
            // ID listed under both ATC and Collaborateur is ATC. An ID found in none of the first
            // three lists ends as Agris.
            if (IsTypeTiers("ATC"))
                return UserType.ATC;
            else if (IsTypeTiers("Administratifs"))
                return UserType.Administratifs;
            else if (IsTypeTiers("Collaborateur"))
                return UserType.Collaborateur;
            else if (IsTypeTiers("Agris")) { }
                return UserType.Agris;
        }

        public bool IsTypeTiers(string settingName)
        {
            // Items are compared exactly with no trimming, so a setting written "12, 15" matches
            // "12" but not "15". A null ID_Type_Tiers never matches.
            foreach (string s in Object.ConfigurationDynamic.AppSettings[settingName].Split(','))
                if (s == ID_Type_Tiers)
                    return true;

            return false;
        }

        public string GetString()
        {
            // Every value passes through IsEmptySpace, so each line shows either the value or a
            // marker. Code_Insee, ID_Type_Tiers_Appro, ID_Type_Tiers_Cere and the contact
            // credential and profile properties are not listed.
            return ""
                + "ID: " + IsEmptySpace(ID)
                + "\nCode: " + IsEmptySpace(Code)
                + "\nCivilite: " + IsEmptySpace(Civilite)
                + "\nNom_Prenom: " + IsEmptySpace(Nom_Prenom)
                + "\nContact: " + IsEmptySpace(Contact)
                + "\nIdContact: " + IsEmptySpace(IdContact)
                + "\nAdresse1: " + IsEmptySpace(Adresse1)
                + "\nAdresse2: " + IsEmptySpace(Adresse2)
                + "\nAdresse3: " + IsEmptySpace(Adresse3)
                + "\nCode_Postal: " + IsEmptySpace(Code_Postal)
                + "\nVille: " + IsEmptySpace(Ville)
                + "\nCode_Siret: " + IsEmptySpace(Code_Siret)
                + "\nCode_Intracom: " + IsEmptySpace(Code_Intracom)
                + "\nTelephone: " + IsEmptySpace(Telephone)
                + "\nIdTelephone: " + IsEmptySpace(IdTelephone)
                + "\nFax: " + IsEmptySpace(Fax)
                + "\nIdFax: " + IsEmptySpace(IdFax)
                + "\nPortable: " + IsEmptySpace(Portable)
                + "\nIdPortable: " + IsEmptySpace(IdPortable)
                + "\nEmail: " + IsEmptySpace(Email)
                + "\nIdEmail: " + IsEmptySpace(IdEmail)
                + "\nCode_Extranet: " + IsEmptySpace(Code_Extranet)
                + "\nMot_De_Passe: " + IsEmptySpace(Mot_De_Passe)
                + "\nStatus: " + IsEmptySpace(Status)
                + "\nNiveau_Contrat_Extranet: " + IsEmptySpace(Niveau_Contrat_Extranet)
                + "\nID_ENTITE_RATTACHEMENT: " + IsEmptySpace(ID_ENTITE_RATTACHEMENT)
                + "\nID_Type_Tiers: " + IsEmptySpace(ID_Type_Tiers)
                + "\nType_Tiers: " + IsEmptySpace(Type_Tiers)
                + "\nNature_Tiers: " + IsEmptySpace(Nature_Tiers)
                + "\nID_ATC_PRINCIPAL: " + IsEmptySpace(ID_ATC_PRINCIPAL);
        }

        private string IsEmptySpace(string source)
        {
            try
            {
                int spaceCounter = CountCharInString(source, ' ');

                // A string made only of spaces has as many spaces as characters: "   " gives 3 >=
                // 3 and "/!\ 3 espaces /!\". An empty string gives 0 >= 0 and a 0-space marker.
                if (spaceCounter >= source.Length)
                    return @"/!\ " + spaceCounter + " espaces " + @"/!\";
                else
                    return source;
            }
            catch (NullReferenceException)
            {
                // A null source makes Split throw inside CountCharInString, and execution lands
                // here.
                return @"/?\ NullReference " + @"/?\";
            }
        }

        private int CountCharInString(string source, char c)
        {
            // Splitting on c yields one more piece than there are occurrences: "a b c" splits into
            // 3 parts, giving 2.
            int result = source.Split(c).Length - 1;
            return result;
        }
    }
}

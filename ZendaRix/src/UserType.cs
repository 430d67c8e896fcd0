/*
 * The four kinds of user. UserAtcJson sends the chosen one by its name in the query string.
 */
namespace ZendaRix
{
    public enum UserType
    {
        Agris,
        Collaborateur,
        ATC,
        Administratifs
    }
}

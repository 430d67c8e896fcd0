/*
 * Platform contract for opening another app, given a single string argument.
 */
namespace ZendaRix.Object.OtherApp
{
    public interface IOpenApp
    {
        void OpenExternalApp(string data);
    }
}

/*
 * Platform contract for comparing the installed app version with the store version and opening the
 * store page.
 */
using System.Threading.Tasks;

namespace ZendaRix.Object.CrossLatestVersionMivarel
{
    public interface ILatestVersionMivarel
    {
        string InstalledVersionNumber { get; }

        Task<bool> IsUsingLatestVersion();

        Task OpenAppInStore();
    }
}

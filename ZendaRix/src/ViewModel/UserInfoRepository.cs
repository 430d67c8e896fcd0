/*
 * Copies the users of LoginPage.usersEnTantQue into a bindable list of UserInfo records (id, name
 * and code) when the repository is constructed.
 */
using System.Collections.ObjectModel;

namespace ZendaRix.ViewModel
{
    /// <summary>
    /// Clients auxquels le technico-commercial ou l'administratif peut envoyer une notification.
    /// </summary>
    public class UserInfoRepository
    {
        public ObservableCollection<UserInfo> UserInfo { get; } = new ObservableCollection<UserInfo>();

        public UserInfoRepository()
        {
            // Read only once, here: later changes to LoginPage.usersEnTantQue are not reflected,
            // and a null list throws.
            foreach (UserObject user in LoginPage.usersEnTantQue)
            {
                UserInfo.Add(new UserInfo { UserId = user.ID, UserName = user.Nom_Prenom, UserCode = user.Code });
            }
        }
    }

    public class UserInfo
    {
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserCode { get; set; }
    }
}

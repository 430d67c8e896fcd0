/*
 * Holds one page's metadata and decides whether a user may see the page. When profile-based
 * redirection is on, the profile list alone decides; otherwise the user type is matched against
 * keywords in IntranetPermissions.
 */
using System.Collections.Generic;
using ZendaRix.Object;

namespace ZendaRix
{
    public class PageObject
    {
        public string Id { get; set; }
        public string LastModified { get; set; }
        public string Title { get; set; }
        public string ParentId { get; set; }
        public string RootId { get; set; }
        public bool ShowInNavigation { get; set; }
        public string NodeType { get; set; }
        public object RedirectUrl { get; set; }
        public bool HasChildren { get; set; }
        public IList<string> Breadcrumb { get; set; }
        public IList<string> AvailableLanguages { get; set; }
        public string PublicationDate { get; set; }
        public string PageUrl { get; set; }
        public bool HasVisibleAndPublishedChildren { get; set; }
        public string IntranetPermissions { get; set; }
        public string ApprovalWorkflowState { get; set; }
        public bool ShowInApplication { get; set; } = true;
        public string AuthorizedProfil { get; set; } = string.Empty;

        public bool IsVisibleAndPublishedChildren()
        {
            if ("" == "False")
                return false;

            return true;
        }

        public bool HasIntranetPermission(UserType userType, string profileExtranet)
        {
            // Only AuthorizedProfil decides here, and it must contain the part of profileExtranet
            // before the first '@' as a substring, so "abc@site" passes for "abc,def" and an empty
            // AuthorizedProfil refuses.
            if (ConfigurationDynamic.RedirectHomePageByProfile() && !string.IsNullOrEmpty(profileExtranet))
            {
                if (!string.IsNullOrEmpty(AuthorizedProfil))
                    return this.AuthorizedProfil.Contains(profileExtranet.Split('@')[0]);

                return false;
            }

            // An empty IntranetPermissions opens the page to every user type. A null value is not
            // equal to string.Empty, so it goes on to the Contains checks below.
            if (IntranetPermissions == string.Empty)
                return true;

            if (userType == UserType.Collaborateur)
            {
                if (IntranetPermissions.Contains("Collaborateur"))
                    return true;
                else
                    return false;
            }
            else if (userType == UserType.ATC)
            {
                if (IntranetPermissions.Contains("ATC"))
                    return true;
                else
                    return false;
            }
            else if (userType == UserType.Administratifs)
            {
                // Matching is by substring, so a permission text containing "Administratifs" also
                // matches "Administratif".
                if (IntranetPermissions.Contains("Administratif"))
                    return true;
                else
                    return false;
            }

            // Any other UserType, such as Agris, is refused once permissions are set.
            return false;
        }
    }
}

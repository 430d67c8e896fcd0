/*
 * IPermission implementation that reports whether the current activity holds a permission. If it
 * does not, it starts a system request and returns false at once.
 */
using AndroidX.Core.App;
using AndroidX.Core.Content;
using ZendaRix.Object;
using Plugin.CurrentActivity;

namespace ZendaRix.Droid
{
    public class PermissionAndroid : IPermission
    {
        public PermissionAndroid()
        {
        }

        public bool CheckPermission(string permission)
        {
            if(ContextCompat.CheckSelfPermission(CrossCurrentActivity.Current.Activity, permission) == Android.Content.PM.Permission.Granted)
            {
                return true;
            }
            else
            {
                // The answer arrives later in MainActivity.OnRequestPermissionsResult with request
                // code 1, so callers must check again afterwards.
                ActivityCompat.RequestPermissions(CrossCurrentActivity.Current.Activity, new string[] { permission}, 1);
                return false;
            }
            
        }

        
    }
}

using UnityEngine;
using UnityEngine.Android;

public static class PermissionManager
{
    //function Request SMS Permissions
    public static void CheckSMSReadPermission()
    {
        //Checks platform is Android ?
        if (Application.platform == RuntimePlatform.Android)
        {
            //Check for Read SMS Permission is Granted?
            if (!Permission.HasUserAuthorizedPermission("android.permission.READ_SMS"))
            {
                //If not Granted then request for permission from user
                Permission.RequestUserPermission("android.permission.READ_SMS");

            }
            //Check for Recieve SMS Permission is Granted?
            if (!Permission.HasUserAuthorizedPermission("android.permission.RECEIVE_SMS"))
            {
                //If not Granted then request for permission from user
                Permission.RequestUserPermission("android.permission.RECEIVE_SMS");
            }
        }
    }
}

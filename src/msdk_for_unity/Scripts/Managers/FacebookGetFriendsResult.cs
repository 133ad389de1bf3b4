using System.Collections.Generic;

public class FacebookGetFriendsResult
{
    public bool IsSuccess;
    public List<MSDK.msdk_UserInfo> Friends = new List<MSDK.msdk_UserInfo>();
}

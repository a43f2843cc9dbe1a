using System;
using Newtonsoft.Json.Linq;

public class PlatformLocal : PlatformBase
{
    public new static string name = "local";

    private static PlatformLocal _instance;
    public PlatformLocal ()
    {
    }

    public static PlatformLocal instance
    {
        get
        {
            return _instance??(_instance = new PlatformLocal ());
        }
    }

    public override void Init (Action callback)
    {
        if (callback != null)
            callback();
    }

    protected override void LogIn (Action successCallback = null, Action failCallback = null)
    {
        if (successCallback!=null)successCallback();
    }

    public override string GetName ()
    {
        return "local";
    }

    public override string GetUserId ()
    {
        return String.Empty;
    }

    public override void IsMemberGroup (string groupId, string userId, Action<bool> callback)
    {

    }

    public override void JoinGroup (string groupId, Action<bool> callback)
    {

    }
}

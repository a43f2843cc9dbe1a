/*
 * Provides the social-platform implementation registered under the name "vk", following the same
 * PlatformBase contract and lazily created single instance. GetName returns "vk", GetUserId
 * returns an empty id, GetFriendData wraps a JSON token in a FriendData, and ChangeProfile records
 * the platform name and that id in SettingsManager. The private fields each hold a single callback
 * or parameter set. They can therefore carry state for only one request of each kind at a time.
 */
using System;
using System.Collections.Generic;

namespace Assets.Game.Scripts.SocialNetworking.VK
{
    public class PlatformVK : PlatformBase
    {
        private static PlatformVK _instance;

        /// <summary>
        /// Hides the base class's name member. GetName reads this field, and so does ChangeProfile
        /// through it.
        /// </summary>
        public static new string name = "vk";

        private Action loginSuccessCallback;
        private Action loginFailCallback;

        private Action<List<Newtonsoft.Json.Linq.JToken>> getFriendsCallback;
        private Action<List<Newtonsoft.Json.Linq.JToken>> inviteFriends;

        private string[] notificationParams;
        private Action<List<SocialResponse>> notificationCallback;

        private string[] wallpostParams;
        private Action wallPostCallback;

        private Action<bool> _groupIsMemberCallback;

        private Action<bool> _joinGroupCallback;

        private string appId = "YOUR_VK_APP_ID";

        private string _notificationMessage;

        private string _notificationLabel;
        private string[] _friendsId;
        private int _id;

        List<SocialResponse> _socialResponse = new List<SocialResponse>();

        public PlatformVK()
        {
        }

        /// <summary>
        /// Returns the same object on every read after the first, so all callers share its callback
        /// and parameter fields.
        /// </summary>
        public static PlatformVK instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlatformVK();
                }
                return _instance;
            }
        }

        public override void Init(Action callback)
        {
          
        }

        protected override void LogIn(Action successCallback = null, Action failCallback = null)
        {

        }

        public override void LogOut()
        {
           
        }

        public override string GetName()
        {
            return name;
        }

        public override string GetUserId()
        {
            return String.Empty;
        }

        /// <summary>
        /// Writes the platform name before the user id. Both values come from this object's own
        /// overrides, so the stored id is whatever GetUserId returns at that moment.
        /// </summary>
        public override void ChangeProfile()
        {
            SettingsManager.SetPlatform(GetName());
            SettingsManager.SetId(GetUserId());
        }

        public override void GetMe()
        {

        }

        private void OnGetMe(Newtonsoft.Json.Linq.JToken meToken)
        {

        }

        public override void GetFriends()
        {

        }

        void VKGetAppFriendsDone(List<Newtonsoft.Json.Linq.JToken> friends)
        {

        }

        public override void GetFriends(Action<List<Newtonsoft.Json.Linq.JToken>> callback)
        {

        }

        void VKGetAppFriendsDoneWithCallback(List<Newtonsoft.Json.Linq.JToken> friends)
        {
        
        }

        public override void GetFriendsInvite(Action<List<Newtonsoft.Json.Linq.JToken>> getFriends)
        {
         
        }

        private void OnGetInviteFriends(List<Newtonsoft.Json.Linq.JToken> friends)
        {

        }

        /// <summary>
        /// Any field extraction from the token is left to the FriendData constructor.
        /// </summary>
        public override FriendData GetFriendData(Newtonsoft.Json.Linq.JToken data)
        {
            return new FriendData(data);
        }

        #region NOTIFACATION

        public override void Notification(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callBack)
        {
           
        }

        #endregion

        #region WALL_POST

        public override void WallPost(string[] param, Action callback)
        {

        }

        #endregion

        public override void Invite(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callback)
        {

        }

        public override void IsMemberGroup(string groupId, string userId, Action<bool> callback)
        {

        }

        public override void JoinGroup(string groupId, Action<bool> callback)
        {

        }
    }
}

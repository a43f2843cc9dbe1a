/*
 * Provides the social-platform implementation registered under the name "ok", derived from
 * PlatformBase and reached through a single lazily created instance. Its working members answer
 * identity questions: GetName returns the static name, GetUserId returns an empty id, and
 * GetFriendData turns a raw JSON friend token into a FriendData. The other overrides keep the
 * PlatformBase signatures for login, friend lists, notifications, wall posts, invites and group
 * membership, and each takes its result callback from the caller.
 */
using System;
using System.Collections.Generic;

namespace Assets.Game.Scripts.SocialNetworking.OK
{
    public class PlatformOK : PlatformBase
    {
        private static PlatformOK _instance;

        /// <summary>
        /// Declared new so it hides the base class's name member. GetName reads this field, so
        /// reassigning it changes what the platform reports.
        /// </summary>
        public static new string name = "ok";

        public PlatformOK()
        {
        }

        /// <summary>
        /// Creates the instance on first read and returns that same object afterwards. The
        /// constructor stays public, so code that calls it directly gets a separate object.
        /// </summary>
        public static PlatformOK instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlatformOK();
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

        public override void ChangeProfile()
        {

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
        /// All reading of the token happens in the FriendData constructor; this override adds
        /// nothing on top of it.
        /// </summary>
        public override FriendData GetFriendData(Newtonsoft.Json.Linq.JToken data)
        {
            return new FriendData(data);
        }

        public override void Notification(string message, string[] friendsId, string notificationLabel, Action<List<SocialResponse>> callBack)
        {
          
        }

        public override void WallPost(string[] param, Action callback)
        {

        }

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

/*
 * Exposes a social account's id, display name, access token and profile picture as a Unity
 * Texture2D, along with Init and the InitComplete and InitFailed events.
 */
using System;
using UnityEngine;

namespace NorneRel.Social
{
        public interface ISocialData {
                #region Events

                event Action InitComplete;
                event Action InitFailed;

                #endregion

                string SocialID { get; }
                string SocialName { get; }
                string AccessToken { get; }
                Texture2D ProfilePic { get; }
                
                void Init();
        }
}

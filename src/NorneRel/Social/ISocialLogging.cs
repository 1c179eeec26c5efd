/*
 * Social login contract: Login and Logout, an IsLogin flag for the current state, and the
 * LoginCompleted and LoginFailed events.
 */
using System;

namespace NorneRel.Social
{
        public interface ISocialLogging {
                #region Events

                event Action LoginCompleted;
                event Action LoginFailed;

                bool IsLogin { get; }

                #endregion

                void Login();
                void Logout();
        }
}

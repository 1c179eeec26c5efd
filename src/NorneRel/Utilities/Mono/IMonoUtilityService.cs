/*
 * Update receives a time delta and returns an IEnumerator that a Unity caller can run as a
 * coroutine; Dispose ends the service.
 */
using System.Collections;

namespace NorneRel.Utilities.Mono
{
                public interface IMonoUtilityService {
                                #region Public methods

                                IEnumerator Update(float deltaTime);
                                void Dispose();

                                #endregion
                }
}

using System;
using UnityEngine;

namespace NorneRel.Data
{
    /// <summary>
    /// Defines the type of sync mode to use for the sync process.
    /// </summary>
    [Flags]
    public enum SyncMode
    {
        NONE        = 0,
        OFFLINE     = 1,
        /// <summary>
        /// Each mode is its own bit, so BOTH is 3 and tests such as (mode &amp; ONLINE) != 0 hold
        /// for ONLINE and BOTH alike.
        /// </summary>
        ONLINE      = 1 << 1,
        BOTH        = ONLINE | OFFLINE
    }

    /// <summary>
    /// Defines the list of possible server response errors when sending a sync request to the server.
    /// </summary>
    public enum ResponseError
    {
        MissingToken,
        InvalidToken,
        UnknownGame,
        MissingOperations,
        InvalidOperation,
        MissingRevision,
        InvalidRevision,
        /// <summary>
        /// A revision that is present and well formed, but is not the newest one the server holds.
        /// </summary>
        StaleRevision,
        UnknownError
    }


}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EventUtils
{

    /// <summary>
    /// Helpers for finding delegate handlers whose Unity target has been destroyed, so callers can
    /// unsubscribe them.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Returns a list of <see cref="Action"/> with all targets of this delegate that are destroyed Unity objects.
        /// If there are none, returns an empty list. Works for multicast action delegates built from assigning
        /// or from <see cref="Delegate.Combine(Delegate, Delegate)"/>.
        /// </summary>
        /// <param name="action"></param>
        /// <returns>
        /// An IEnumerable of <see cref="Action"/> that each represent one target of the delegate,
        /// which is a destroyed Unity object.
        /// </returns>
        public static IEnumerable<Action> GetNullTargets(this Action action)
        {
            if (action != null)
            {
                // Each invocation entry is checked on its own, so one multicast delegate can yield
                // several stale handlers.
                foreach (Delegate del in action.GetInvocationList())
                {
                    // Unity overrides == so a destroyed object compares equal to null while the
                    // reference is still set; static handlers have a null Target and are skipped.
                    if (del.Target is UnityEngine.Object && ((UnityEngine.Object)del.Target) == null)
                    {
                        yield return (Action)del;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of <see cref="Action"/> with all targets of this delegate that are destroyed Unity objects.
        /// If there are none, returns an empty list. Works for multicast action delegates built from assigning
        /// or from <see cref="Delegate.Combine(Delegate, Delegate)"/>.
        /// </summary>
        /// <typeparam name="T">The type of the single argument that the delegate represents.</typeparam>
        /// <param name="action"></param>
        /// <returns>
        /// An IEnumerable of <see cref="Action"/> that each represent one target of the delegate,
        /// which is a destroyed Unity object.
        /// </returns>
        public static IEnumerable<Action<T>> GetNullTargets<T>(this Action<T> action)
        {
            if (action != null)
            {
                foreach (Delegate del in action.GetInvocationList())
                {
                    // Same test as the plain Action version, applied to single-argument handlers.
                    if (del.Target is UnityEngine.Object && ((UnityEngine.Object)del.Target) == null)
                    {
                        yield return (Action<T>)del;
                    }
                }
            }
        }
    }
}

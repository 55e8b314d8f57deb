/*
 * Base class for saveable data objects that do not write anything themselves. Each one forwards
 * Save to an IPlayerSessionStore that is assigned from outside.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvnoVia {
    public abstract class PersistedDao
    {
        private IPlayerSessionStore playerSessionStore;

        public IPlayerSessionStore PlayerSessionStore
        {
            set
            {
                playerSessionStore = value;
                // Subclasses can override this hook to pass the new store down to nested objects,
                // for example through SetPlayerSessionStoreSetOnCollection, so the nested objects
                // save through the same chain.
                HandlePlayerSessionStoreSet();
            }
        }

        protected virtual void HandlePlayerSessionStoreSet()
        {
        }

        protected void SetPlayerSessionStoreSetOnCollection(IEnumerable<PersistedDao> collection)
        {
            foreach (var persistedDao in collection)
            {
                persistedDao.PlayerSessionStore = playerSessionStore;
            }
        }

        internal void Save()
        {
            // An object that was never given a store logs an error and does not save.
            if (playerSessionStore == null)
            {
                Debug.LogError("Unable to store state, session store not set");
                return;
            }

            playerSessionStore.Save();
        }
    }
}

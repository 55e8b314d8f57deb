/*
 * Acts as the session store for the items it holds. An added PersistedDao is pointed at this
 * collection, so that item's Save calls come here. The collection passes them to its parent DAO,
 * which passes them on to its own store.
 */
using Newtonsoft.Json;

namespace EvnoVia
{
    public abstract class PersistedCollection<T> : IPlayerSessionStore
    {
        private readonly PersistedDao parentDao;

        public PersistedCollection(PersistedDao parentDao)
        {
            this.parentDao = parentDao;
        }

        protected void Save()
        {
            parentDao.Save();
        }

        void IPlayerSessionStore.Save()
        {
            Save();
        }

        protected void HandleItemAdded(T item)
        {
            if (item is PersistedDao persistedDao)
            {
                persistedDao.PlayerSessionStore = this;
            }
        }
    }
}

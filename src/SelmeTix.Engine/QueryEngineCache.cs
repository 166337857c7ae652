using System;
using System.Collections.Generic;
using SelmeTix.Data.Model.SourceModel;
using SelmeTix.Database.Model;

namespace SelmeTix.Engine
{
    /// <summary>
    /// Keeps filtered data sets in memory per query and filter for CACHE_LIFETIME_MIN minutes. The
    /// dictionary has no locking of its own.
    /// </summary>
    public class QueryEngineCache : IQueryEngineCache
    {
        private readonly Dictionary<string, DataSetCached> _datasets = new Dictionary<string, DataSetCached>();


        internal static int CACHE_LIFETIME_MIN = 60; //60 min

        public QueryEngineCache()
        {
        }

        /// <summary>
        /// The key is the query id plus each condition's type, key and values in order. The same
        /// conditions in a different order give a different key.
        /// </summary>
        internal string Hash(SourceQuery query, QueryFilter filter)
        {
            string result = query.Id.ToString();
            if (filter != null)
            {
                foreach(QueryFilter.Condition condition in filter.Conditions)
                {
                    result = result + "|" + condition.ConditionType + "|" + condition.Key.ToString() + "|" + String.Join(",", condition.Values);
                }
            }
            return result;

        }

        public IAiDbDataSet Get(SourceQuery query, QueryFilter filter)
        {
            string hash = Hash(query, filter);
            if (!_datasets.ContainsKey(hash))
            {
                return null;
            }
            // Expired entries are not removed here; they stay until overwritten or until
            // ClearCache.
            DataSetCached dataset = _datasets[hash];
            if (dataset is null || dataset.Expired())
            {
                return null;
            }
            return _datasets[hash].dataset;
        }

        public void Save(SourceQuery query, QueryFilter filter, IAiDbDataSet dataset)
        {
            string hash = Hash(query, filter);
            _datasets[hash] = new DataSetCached()
            {
                dataset = new AiDbDataSet(dataset)
            };
        }

        public void ClearCache()
        {
            _datasets.Clear();
        }


        private class DataSetCached
        {
            internal IAiDbDataSet? dataset;
            private DateTime time = DateTime.Now;

            internal bool Expired()
            {
                // An entry expires once it is older than CACHE_LIFETIME_MIN minutes measured on
                // local time. With 60, an entry saved at 10:00 is stale after 11:00.
                return time < DateTime.Now.AddMinutes(-QueryEngineCache.CACHE_LIFETIME_MIN);
            }
        }

    }


}

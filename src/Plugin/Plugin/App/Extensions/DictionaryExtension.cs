using System.Collections.Generic;

namespace Plugin.App.Extensions
{
    /// <summary>
    /// Same effect as assigning through the indexer: a missing key is added and an existing one is
    /// overwritten.
    /// </summary>
    public static class DictionaryExtension
    {
        /// <summary>
        /// Обновляет значение по ключу. Если такого ключа нет, то оно вставляется в коллекцию
        /// </summary>
        public static void Update<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value) where TKey : notnull
        {
            if(dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }
    }
}

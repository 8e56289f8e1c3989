/*
 * Keeps a per-company cache of arbitrary objects in ASP.NET application state, one dictionary per
 * company id read from the session. GetCache and SetCache build the same composite string key from
 * an enum value and its parameters, so a value stored with given arguments is read back only with
 * the same arguments in the same order. ClearCache drops one composite key or the whole dictionary
 * of the current company.
 */
using System;
using System.Collections.Generic;
using System.Web;
using SettingsManager;

namespace CALVARA.Library.Web
{
    public class CacheProvider
    {
        public enum Keys
        {
            Com, Cat, CatType, Art, ArtCount, Pro, ProCount, Fil, Doc, Vid, Aud, Col, Sty, Mem, Man, Mod, Lin, Onl, Obj, ObjCount
        }

        // Concurrent requests share each company's dictionary.
        private static readonly object CacheLock = new object();

        public static T GetCache<T>(Keys key, params object[] listParam)
        {
            int companyId;
            // A session value that doesn't parse leaves companyId at 0, so such requests share the
            // dictionary stored under company 0.
            int.TryParse(HttpContext.Current.Session[Constants.SessionCompanyId].ToString(), out companyId);
            var cache = HttpContext.Current.Application[Constants.AllDataCache + companyId] as Dictionary<string, object>;
            if (cache != null)
            {
                // With no parameters the key ends in a bare bar, so Keys.Com alone gives "Com|".
                var joinParam = string.Join("|", listParam);
                // The key is the enum name, a bar, then the parameters joined with bars,
                // so ("1", "23") gives "Art|1|23" and ("12", "3") gives "Art|12|3".
                var cacheKey = key + "|" + joinParam;
                lock (CacheLock)
                    if (cache.ContainsKey(cacheKey))
                    {
                        if (cache[cacheKey] is T)
                            return (T)cache[cacheKey];
                        // A stored value of another type goes through Convert.ChangeType, so a
                        // stored int 5 read as long returns 5L; a type with no conversion returns
                        // default(T), the same result as a missing key.
                        try
                        {
                            return (T)Convert.ChangeType(cache[cacheKey], typeof(T));
                        }
                        catch (InvalidCastException)
                        {
                            return default(T);
                        }
                    }
            }
            return default(T);
        }

        public static void SetCache<T>(T value, Keys key, params object[] listParam)
        {
            int companyId;
            int.TryParse(HttpContext.Current.Session[Constants.SessionCompanyId].ToString(), out companyId);
            lock (CacheLock)
            {
                // The first write for a company creates its dictionary, and assigning it back to
                // Application makes it visible to later reads.
                var cache = HttpContext.Current.Application[Constants.AllDataCache + companyId] as Dictionary<string, object> ??
                            new Dictionary<string, object>();
                var joinParam = string.Join("|", listParam);
                var cacheKey = key + "|" + joinParam;
                cache[cacheKey] = value;
                HttpContext.Current.Application[Constants.AllDataCache + companyId] = cache;
            }
        }

        public static void ClearCache(string key)
        {
            int companyId;
            int.TryParse(HttpContext.Current.Session[Constants.SessionCompanyId].ToString(), out companyId);
            // A null or empty key removes the company's whole cache; any other key must be a full
            // composite key such as "Art|1|23", because every stored key contains a bar and the
            // enum name alone matches nothing.
            lock (CacheLock)
                if (string.IsNullOrEmpty(key))
                    HttpContext.Current.Application[Constants.AllDataCache + companyId] = null;
                else if (HttpContext.Current.Application[Constants.AllDataCache + companyId] is Dictionary<string, object>)
                {
                    var cache =
                        HttpContext.Current.Application[Constants.AllDataCache + companyId] as Dictionary<string, object>;
                    if (cache.ContainsKey(key))
                    {
                        cache.Remove(key);
                        HttpContext.Current.Application[Constants.AllDataCache + companyId] = cache;
                    }
                }
        }
    }
}

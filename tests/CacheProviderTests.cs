/*
 * Checks the cache helpers against a real HttpContext and in-process session, because the helpers
 * take the company from that session; each test uses its own company id so their entries stay
 * apart.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Web;
using System.Web.SessionState;
using static CALVARA.Library.Web.CacheProvider;
using SettingsManager;
using Xunit;

public class CacheProviderTests
{
    // Sets up a request and a session that holds the company id, as the web app has them.
    private static void SignIn(object companyId)
    {
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        var session = new HttpSessionStateContainer("test", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
            20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
        HttpContext.Current.Session[Constants.SessionCompanyId] = companyId;
    }

    [Fact]
    public void SetCacheStoresUnderCompanyAndKey()
    {
        SignIn(1);
        SetCache("value", Keys.Art, 5);
        // The company's store is a dictionary in Application state under AllDataCache plus the id,
        // here AllDataCache1, and the entry key joins key name and parameter with a bar.
        var cache = (Dictionary<string, object>)HttpContext.Current.Application[Constants.AllDataCache + 1];
        Assert.Equal("value", cache["Art|5"]);
        // Parallel writes of 50000 distinct parameters for company 8 must all survive as separate
        // entries.
        Parallel.For(0, 50000, n => { SignIn(8); SetCache(n, Keys.Obj, n); });
        Assert.Equal(50000, ((Dictionary<string, object>)HttpContext.Current.Application[Constants.AllDataCache + 8]).Count);
    }

    [Fact]
    public void GetCacheReadsBackUnderItsOwnParameters()
    {
        SignIn(2);
        // Arguments 1, 23 and 12, 3 share the same digits, so this checks that parameters stay
        // distinct in the key.
        SetCache("a", Keys.Art, 1, 23);
        SetCache("b", Keys.Art, 12, 3);
        Assert.Equal("a", GetCache<string>(Keys.Art, 1, 23));
        Assert.Equal("b", GetCache<string>(Keys.Art, 12, 3));
        Assert.Null(GetCache<string>(Keys.Pro, 1));
    }

    [Fact]
    public void ClearCacheRemovesOneEntryOrTheCompanysWholeCache()
    {
        SignIn(3);
        SetCache(1, Keys.Art, 5);
        SetCache(2, Keys.Art, 6);
        SignIn(4);
        SetCache(3, Keys.Art, 5);
        SignIn(3);
        ClearCache("Art|5");
        Assert.Equal(0, GetCache<int>(Keys.Art, 5));
        Assert.Equal(2, GetCache<int>(Keys.Art, 6));
        // An empty string drops company 3's whole store, while company 4's entry survives.
        ClearCache("");
        Assert.Equal(0, GetCache<int>(Keys.Art, 6));
        SignIn(4);
        Assert.Equal(3, GetCache<int>(Keys.Art, 5));
    }

    [Fact]
    public void GetCacheConvertsOrGivesDefault()
    {
        SignIn(7);
        SetCache(42, Keys.ArtCount);
        SetCache(new List<int>(), Keys.Lin);
        Assert.Equal(42L, GetCache<long>(Keys.ArtCount));
        // A list that can't become an int reads as default 0.
        Assert.Equal(0, GetCache<int>(Keys.Lin));
    }

    [Fact]
    public void UnparsableCompanyIdFallsToCompanyZero()
    {
        // A non-numeric id is expected to share company 0's store.
        SignIn("none");
        SetCache("shared", Keys.Doc);
        SignIn(0);
        Assert.Equal("shared", GetCache<string>(Keys.Doc));
    }
}

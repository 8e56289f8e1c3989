/*
 * Runs the cache helpers once: it builds a request and in-process session carrying company id 12,
 * stores three values, reads them back (one as a wider numeric type), then clears one entry and
 * shows that reading it gives null.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using static CALVARA.Library.Web.CacheProvider;
using SettingsManager;

public static class Program
{
    public static void Main()
    {
        // The caller's part: a request, and a session that holds the signed-in company's id.
        HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
        var session = new HttpSessionStateContainer("example", new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
            20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, session);
        // The helpers below take no company argument; this session value is what scopes them.
        HttpContext.Current.Session[Constants.SessionCompanyId] = 12;

        SetCache("Example company", Keys.Com);
        SetCache("Article five", Keys.Art, 5);
        SetCache(42, Keys.ArtCount);
        Console.WriteLine("Com: " + GetCache<string>(Keys.Com));
        Console.WriteLine("Art 5: " + GetCache<string>(Keys.Art, 5));
        Console.WriteLine("ArtCount as long: " + GetCache<long>(Keys.ArtCount));

        // The string matches the entry key built from Keys.Art and 5, as the tests also check.
        ClearCache("Art|5");
        Console.WriteLine("Art 5 after ClearCache(\"Art|5\"): " + (GetCache<string>(Keys.Art, 5) ?? "null"));
    }
}

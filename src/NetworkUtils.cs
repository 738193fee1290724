/*
 * Probes whether a web address is reachable. GetHtmlFromUri fetches the first characters of a
 * resource, or an empty string on failure, and isHostAvaiable checks that prefix for a page
 * marker.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

class NetworkUtils
{
    public static string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        HttpWebRequest req = (HttpWebRequest) WebRequest.Create(resource);
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse) req.GetResponse())
            {
                // Only statuses 200 to 298 count as success; any other status leaves html empty.
                bool isSuccess = (int) resp.StatusCode < 299 && (int) resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We will read data via the response stream
                        char[] cs = new char[80];
                        // A single read of at most 80 characters, and every slot is appended, so a
                        // successful result is always 80 characters long, with '\0' in any
                        // unfilled slot.
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            // Errors while getting or reading the response give an empty string. Create runs
            // before the try, so its exceptions are not handled here.
            return String.Empty;
        }

        return html;
    }

    public static bool isHostAvaiable(string url)
    {
        string html = GetHtmlFromUri(url);
        if (html == string.Empty)
            return false;
        // The marker must appear within those first 80 characters.
        if (html.Contains("schema.org/WebPage"))
        {
            return true;
        }

        return false;
    }
}

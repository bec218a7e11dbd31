/*
 * Asks NativeBridge for the launch URL on every Param access and splits its query into a new
 * dictionary each time.
 */
using System.Collections.Generic;

public static class IntentService 
{
    public static Dictionary<string, string> Param
    {
        get
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            string[] urlParts = Url.Split('?');
            if (urlParts.Length < 2)
            {
                // A URL without ? gives an empty dictionary.
                return param;
            }
            string query = urlParts[1];
            // A URL ending in ?a=1&b=2 gives a→1 and b→2; a repeated key keeps its last value.
            string[] pairs = query.Split('&');
            foreach (string item in pairs)
            {
                string[] kv = item.Split('=');
                string key = kv[0];
                string value = kv.Length > 1 ? kv[1] : "";
                param[key] = value;
            }

            return param;
        }
    }
    
   
    private static string Url => NativeBridge.SyncCall("IntentServiceNative", "GetUrl");
}

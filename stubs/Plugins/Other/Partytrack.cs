// Stand-in for the Partytrack analytics SDK: records the calls made to it (no analytics are sent).
using System.Collections.Generic;

public static class Partytrack
{
    /// <summary>Calls made, e.g. "start 123 key", "openDebugInfo", "sendPayment name 1 JPY 120".</summary>
    public static readonly List<string> calls = new List<string>();

    public static void start(int app_id, string app_key)
    {
        lock (calls) calls.Add("start " + app_id + " " + app_key);
    }

    public static void openDebugInfo()
    {
        lock (calls) calls.Add("openDebugInfo");
    }

    public static void sendPayment(string item_name, int item_num, string item_price_currency, double item_price)
    {
        lock (calls)
            calls.Add("sendPayment " + item_name + " " + item_num + " " + item_price_currency + " "
                + item_price.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}

/// <summary>
/// Names which currency changed, posted through NotificationManager under the id
/// "CurrencyUpdatedNotification" with an optional sender; receivers check the code with the Is
/// properties, which match "LV", "XP", "SC" or "HC" exactly.
/// </summary>
public class CurrencyUpdatedNotification
{
    public const string id = "CurrencyUpdatedNotification";

    public string Currency;

    public static void Post(string currency)
    {
        Post(null, currency);
    }

    public static void Post(object sender, string currency)
    {
        NotificationManager.PostNotification(sender, id, new CurrencyUpdatedNotification() {
            Currency = currency
        });
    }

    public bool IsLevel
    {
        get { return Currency == "LV"; }
    }

    public bool IsXP
    {
        get { return Currency == "XP"; }
    }

    public bool IsSC
    {
        get { return Currency == "SC"; }
    }

    public bool IsHC
    {
        get { return Currency == "HC"; }
    }
}

namespace SettingsManager
{
    public static class Constants
    {
        // The session key under which the signed-in company's id is kept.
        public const string SessionCompanyId = "CompanyId";

        // The start of the Application key that holds one company's cache; the company id follows it.
        public const string AllDataCache = "AllDataCache";
    }
}

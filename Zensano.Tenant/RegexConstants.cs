namespace Zensano.Tenant
{
    public static class RegexConstants
    {
        public const string EmailValidationRegex = @"^([\w\.\-\+]+)@([\w\-]+)((\.(\w){2,})+)$";
    }
}

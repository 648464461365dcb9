namespace Canvas.Common
{
    using System.Text.RegularExpressions;

    /// <summary>
    /// Checks of what the user types.
    /// </summary>
    public static class Validations
    {
        private static readonly Regex _email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Whether the text is one e-mail address (name@domain.tld, no spaces).
        /// </summary>
        public static bool EmailAddressCheck(string email)
        {
            return email != null && _email.IsMatch(email);
        }
    }
}

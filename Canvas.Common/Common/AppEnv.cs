namespace Canvas.Common.Common
{
    /// <summary>
    /// Paths and user details that the client's start hands to the libraries below it.
    /// </summary>
    public class AppEnv
    {
        public static string DBFilePath { get; set; }

        public static string UserName { get; set; }

        public static string UserID { get; set; }

        public static string FirstName { get; set; }

        public static string LastName { get; set; }

        public static string CompanyName { get; set; }

        public static string CurrentBrowsePathForImage { get; set; }
    }
}

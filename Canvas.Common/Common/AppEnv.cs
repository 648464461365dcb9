namespace Canvas.Common.Common
{
    /// <summary>
    /// Paths and user details that the client's start hands to the libraries below it.
    /// </summary>
    public class AppEnv
    {
        public static string DBFilePath { get; set; }
    }
}

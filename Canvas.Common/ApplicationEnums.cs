namespace Canvas.Common
{
    /// <summary>
    /// Enums shared by the client and the data layer. A static class, as callers write both
    /// ApplicationEnums.LOG_LEVEL.X and "using static Canvas.Common.ApplicationEnums".
    /// </summary>
    public static class ApplicationEnums
    {
        public enum LOG_LEVEL
        {
            OFF = 0,
            ERROR = 1,
            WARN = 2,
            INFO = 3,
            DEBUG = 4,
            ALL = 5,
        }
    }
}

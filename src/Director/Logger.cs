namespace Director
{
    /// <summary>
    /// Logging helper that Game scripts alias as Logger; none of them calls a member of it.
    /// </summary>
    public static class Logger
    {
    }
}

namespace NeocronSuite.Plugins.AccountManagement
{
    /// <summary>
    /// The actions that an AccountActionRequest asks this plugin to open.
    /// </summary>
    public enum AccountActions
    {
        Ban,
        Lift,
        Warn,
        Details
    }
}

namespace Photooptimizer
{
    /// <summary>
    /// A tab of the tool menu: a main entry whose command names the tab.
    /// </summary>
    public class TabMenuItem : menuItemMain
    {
    }
}

namespace WindowsUI.scripts
{
    /// <summary>
    /// Marks the layout sub-pages (2, 3 and 5 panes) shown in the interaction page's frame.
    /// </summary>
    public interface InteractionSubPageInterface
    {
    }
}

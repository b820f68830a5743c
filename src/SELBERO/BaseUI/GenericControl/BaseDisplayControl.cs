namespace SELBERO.BaseUI.GenericControl
{
    /// <summary>A bound control that is a display of its own, known by its display name.</summary>
    public class BaseDisplayControl : BaseControl
    {
        public BaseDisplayControl() : this("", true)
        {
        }
        public BaseDisplayControl(string displayname, bool autoscroll)
        {
            DisplayName = displayname;
            AutoScroll = autoscroll;
        }

        public string DisplayName { get; internal set; }
    }
}

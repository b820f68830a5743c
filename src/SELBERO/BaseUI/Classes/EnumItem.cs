namespace SELBERO.BaseUI.Classes
{
    /// <summary>One entry of a variable's value list.</summary>
    public class EnumItem
    {
        public EnumItem(int id, string text)
        {
            Id = id;
            Text = text;
        }
        public int Id { get; private set; }
        public string Text { get; private set; }
    }
}

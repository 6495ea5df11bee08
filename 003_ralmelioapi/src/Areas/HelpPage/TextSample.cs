namespace ralmelio.api.Areas.HelpPage
{
    /// <summary>
    /// A sample shown as plain text on the help page.
    /// </summary>
    public class TextSample
    {
        public TextSample(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }
}

namespace NoRA.Controller
{
    /// <summary>
    /// One printed screen of the text display: the lines a printer built, read back by index.
    /// </summary>
    public class TextLineDisplay : ITextLineDisplay
    {
        private readonly string[] lines;

        public TextLineDisplay(string[] lines)
        {
            this.lines = lines;
        }

        public string GetLine(int index)
        {
            return lines[index];
        }
    }
}

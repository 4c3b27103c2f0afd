/// <summary>
/// A scenario text: the first line is the title, the rest the content.
/// </summary>
public class ScenarioParser
{
    public string Title { get; private set; }
    public string Content { get; private set; }

    public ScenarioParser(string text)
    {
        var lines = text.Replace("\r\n", "\n").Split(new[] { '\n' }, 2);
        this.Title = lines[0];
        this.Content = lines.Length > 1 ? lines[1].TrimEnd() : string.Empty;
    }
}

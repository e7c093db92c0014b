using Xunit;
using Microsoft.Research.Rin.Authoring.Utility;

public class MicrosoftTests
{
    [Fact]
    public void Placeholder() { Assert.Null(DataParser.LoadChildFromHtmlNode("")); }
}

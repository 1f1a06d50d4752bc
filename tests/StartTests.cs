using Xunit;

public class StartTests
{
    [Fact]
    public void TheStartReachesTheStartMenu()
    {
        Session game = Play.Start();
        Assert.Contains("StartMenu: Play | Options | Credits", game.Screen());
    }
}

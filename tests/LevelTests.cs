using Xunit;

/// <summary>Issue 7: playing a level through the real Game and GameUI scenes.</summary>
public class LevelTests : Play
{
    [Fact]
    public void TheLevelSetsUpItsClientsHeroAndObjective()
    {
        StartLevel("1");
        Assert.Equal(Game.State.BRIEFING, Game.game.state);
        Assert.NotNull(Game.game.hero);
        Assert.NotEmpty(Game.game.patrons);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}

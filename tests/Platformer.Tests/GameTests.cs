using Microsoft.Xna.Framework;
using Xunit;

namespace Platformer.Tests
{
    public class GameTests
    {
        [Fact]
        public void StartShowsMenuAndStickMovesHighlight()
        {
            GameRun run = new GameRun(1);
            Assert.True(run.game.inMenu);
            run.Press(0, "LeftY", 1, -1);
            Assert.Equal(1, GameRun.Field<int>(run.game.mainMenu, "selectedIndex"));
            run.Press(0, "LeftY", 1, 1);
            Assert.Equal(0, GameRun.Field<int>(run.game.mainMenu, "selectedIndex"));
        }

        [Fact]
        public void NewGameBuildsTutorialWithOnePlayerPerPad()
        {
            GameRun run = new GameRun(2);
            run.NewGame();
            Assert.False(run.game.inMenu);
            Assert.Equal(1, run.level.progress);
            Assert.Equal(2, run.level.scene.players.Count);
            Assert.Equal(PlayerIndex.Two, run.level.scene.players[1].playerIndex);
        }
    }
}

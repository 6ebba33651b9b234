using Microsoft.Xna.Framework;
using Xunit;

namespace Platformer.Tests
{
    /// <summary>
    /// Touch tests of a 100 x 100 block at (0, 0): each answer is the overlap depth, or -1.
    /// </summary>
    public class SpriteTests
    {
        Sprite block = new Sprite(new Point(0, 0), new Point(100, 100), null, false);

        [Theory]
        [InlineData(10, -50, 0)]     // resting on the top edge
        [InlineData(10, -46, 4)]     // sunk 4 into the top
        [InlineData(10, -51, -1)]    // just above
        [InlineData(100, -50, -1)]   // beside the block, sharing only a corner
        [InlineData(10, 60, -1)]     // below the top by a whole height
        public void FloorIsDepthIntoTop(int x, int y, double expected)
        {
            Assert.Equal(expected, block.isTouchingFloor(new Rectangle(x, y, 50, 50)));
        }

        [Theory]
        [InlineData(10, 100, 0)]
        [InlineData(10, 96, 4)]
        [InlineData(10, 101, -1)]
        public void RoofIsDepthIntoBottom(int x, int y, double expected)
        {
            Assert.Equal(expected, block.isTouchingRoof(new Rectangle(x, y, 50, 50)));
        }

        [Theory]
        [InlineData(100, 0)]   // left edge on the block's right side
        [InlineData(96, 4)]
        [InlineData(101, -1)]
        public void WallOnLeftIsDepthIntoRightSide(int x, double expected)
        {
            Assert.Equal(expected, block.isTouchingWallOnLeft(new Rectangle(x, 10, 50, 50)));
        }

        [Theory]
        [InlineData(-50, 0)]   // right edge on the block's left side
        [InlineData(-46, 4)]
        [InlineData(-51, -1)]
        [InlineData(50, -1)]   // reaching the far side is no longer a right-hand wall
        public void WallOnRightIsDepthIntoLeftSide(int x, double expected)
        {
            Assert.Equal(expected, block.isTouchingWallOnRight(new Rectangle(x, 10, 50, 50)));
        }

        [Fact]
        public void SpriteNeverTouchesItself()
        {
            Assert.Equal(-1, block.isTouchingRoof(block));
            Assert.Equal(-1, block.isTouchingWallOnLeft(block));
            Assert.Equal(-1, block.isTouchingWallOnRight(block));
        }

        [Fact]
        public void LedgesCountOnceTheCentrePassesAnEdge()
        {
            Sprite player = new Sprite(new Point(30, -50), new Point(40, 50), null, false);
            Assert.False(block.isLedgeOnRight(player));
            Assert.False(block.isLedgeOnLeft(player));

            player.rectangle.X = 80;   // centre at 100, the right edge
            Assert.True(block.isLedgeOnRight(player));

            player.rectangle.X = -20;  // centre at 0, the left edge
            Assert.True(block.isLedgeOnLeft(player));

            player.rectangle.Y = -60;  // lifted off the block
            Assert.False(block.isLedgeOnLeft(player));
        }

        [Fact]
        public void CollisionOffsetsShrinkTheHitbox()
        {
            block.collisionOffsets = new Rectangle(10, 10, -20, -20);
            Assert.Equal(-1, block.isTouchingFloor(new Rectangle(10, -50, 50, 50)));
            Assert.Equal(0, block.isTouchingFloor(new Rectangle(10, -40, 50, 50)));
        }
    }
}

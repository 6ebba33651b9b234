/*
 * Checks the Camera's arithmetic with no graphics device: how the play area is worked out from
 * level pieces, centring and clamping on a target, easing toward a target zoom, and screen shake.
 * Each test builds its own Camera, and GameTime values carry only elapsed time.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Platformer.Tests
{
    public class CameraTests
    {
        /// <summary>
        /// A null SpriteBatch is enough, because these tests only call methods that calculate and
        /// never draw.
        /// </summary>
        Camera camera = new Camera(null);
        Rectangle window = new Rectangle(0, 0, 1280, 720);

        static GameTime Frame(int milliseconds)
        {
            // Only the elapsed part is set. The camera's timed methods read how long this frame
            // took, not total time.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(milliseconds));
        }

        [Fact]
        public void PlayAreaIsLevelGeometryPaddedByHalfAWindow()
        {
            // Horizontally, the pieces run from x 0 to x 600 (the second block's 500 plus its 100
            // width). Half the 1280 window pads each side by 640, giving left -640, right 1240 and
            // width 1880. A player at x -5000 would have pulled the left edge much further out if
            // players were counted.
            Level.allSprites scene = new Level.allSprites(true);
            scene.sprites.Add(new Sprite(new Point(0, 0), new Point(100, 100), null, false));
            scene.sprites.Add(new Sprite(new Point(500, -200), new Point(100, 100), null, false));
            // Players do not widen the area; moving platforms widen it by their travel.
            scene.players.Add(new Player());
            scene.players[0].rectangle = new Rectangle(-5000, -5000, 10, 10);
            scene.movingPlatforms.Add(new MovingPlatform(new Point(200, 300), new Point(100, 50), null, 0.1f, new Point(0, 40)));

            camera.FindPlayArea(ref scene, window);

            Assert.Equal(new Rectangle(-640, -560, 1880, 1350), camera.limits);
        }

        [Fact]
        public void UpdateCameraCentresOnTargetAndClampsToLimits()
        {
            camera.limits = new Rectangle(0, 0, 1000, 500);

            // With true, the position is the target's centre clamped inside limits: (100, 100, 50,
            // 50) centres on (125, 125), which is inside, while (2000, -900) centres on (2025,
            // -875) and clamps to the corner (1000, 0).
            camera.UpdateCamera(new Rectangle(100, 100, 50, 50), true);
            Assert.Equal(new Point(125, 125), camera.position);

            camera.UpdateCamera(new Rectangle(-400, 900, 50, 50), true);
            Assert.Equal(new Point(0, 500), camera.position);

            camera.UpdateCamera(new Rectangle(2000, -900, 50, 50), true);
            Assert.Equal(new Point(1000, 0), camera.position);

            // With false, the limits are ignored and the raw centre comes through.
            camera.UpdateCamera(new Rectangle(2000, -900, 50, 50), false);
            Assert.Equal(new Point(2025, -875), camera.position);
        }

        [Fact]
        public void UpdateScaleEasesTowardTargetAndSnapsWithinDelta()
        {
            camera.scale = 0.5;
            camera.targetScale = 1.0;
            // One 100 ms frame moves the scale by 0.05 either way: 0.5 rises to 0.55, then with a
            // target of 0.2 it falls back to 0.5.
            camera.UpdateScale(Frame(100));
            Assert.Equal(0.55, camera.scale, 6);

            camera.targetScale = 0.2;
            camera.UpdateScale(Frame(100));
            Assert.Equal(0.5, camera.scale, 6);

            camera.targetScale = 0.505;
            camera.UpdateScale(Frame(100));
            // The target 0.505 is closer than one 0.05 step, so the scale lands on it exactly and
            // does not overshoot; hence an exact comparison with no precision argument.
            Assert.Equal(0.505, camera.scale);
        }

        [Fact]
        public void ShakeSwapsSidesThenStopsAfterMaxTime()
        {
            // A fixed seed makes the shake's random size repeatable; the tests allow any size from
            // 5 to 9 pixels.
            Random r = new Random(1);
            Assert.True(camera.ShakeCamera(Frame(16), r));
            int first = camera.shakeOffset.X;
            Assert.True(camera.ShakeCamera(Frame(16), r));
            Assert.InRange(first, 5, 9);
            Assert.InRange(camera.shakeOffset.X, -9, -5);

            // A 999 ms frame runs past the shake's time limit, so the call returns false and sets
            // the offset and timer back to zero.
            Assert.False(camera.ShakeCamera(Frame(999), r));
            Assert.Equal(Point.Zero, camera.shakeOffset);
            Assert.Equal(0, camera.shakeTimer);
        }
    }
}

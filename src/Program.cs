/*
 * Entry point: makes the game, runs its loop, then disposes of it.
 */
namespace Platformer
{
    public static class Program
    {
        static void Main()
        {
            using (PlatformerGame game = new PlatformerGame())
                game.Run();
        }
    }
}

/*
 * Creates the game engine, initializes it, runs it, then disposes it.
 */
using NorreLor;

namespace MyGame {
    class Program {
        static void Main(string[] args) {
            var engine = new MyGame();

            engine.Init();
            engine.Run();

            engine.Dispose();
        }
    }
}

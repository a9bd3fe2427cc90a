using System;
using OpenTK;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Input;
using OpenTK.Audio;

namespace NorreLor
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The window and loop settings must be set before Run, which blocks until the window
            // closes.
            var game = new BEApp();
            // Use adaptive vsync.
            game.VSync = VSyncMode.Adaptive;

            // Run the game at 200 updates per second
            game.Run(0.0, 200.0);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NorreLor;
using OpenTK;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BEApp.Tests
{
    /// <summary>
    /// The demo's window, driven through its own handlers in the order GameWindow.Run calls them.
    /// </summary>
    public class TestApp : NorreLor.BEApp
    {
        public void Load()
        {
            Visible = true;
            OnLoad(EventArgs.Empty);
            OnResize(EventArgs.Empty);
        }

        public void Update(double dt = 1 / 60.0)
        {
            ProcessEvents();
            OnUpdateFrame(new FrameEventArgs(dt));
        }

        public void Frame(double dt = 1 / 60.0)
        {
            Update(dt);
            OnRenderFrame(new FrameEventArgs(dt));
        }

        public void Type(char c)
        {
            OnKeyPress(new KeyPressEventArgs(c));
        }
    }

    /// <summary>
    /// One window for all the tests (the demo's SceneManager is made once per process), owned by a
    /// thread of its own, as its GL context must be; real key and mouse events come from xdotool.
    /// </summary>
    public class AppFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        TestApp app;

        public AppFixture()
        {
            // ImGui keeps its windows' places in imgui.ini: without it they start where the tests click.
            File.Delete("imgui.ini");
            new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            Run(_ =>
            {
                app = new TestApp();
                app.Load();
                app.Frame();
            });
        }

        public T Run<T>(Func<TestApp, T> f)
        {
            var result = new TaskCompletionSource<T>();
            work.Add(() =>
            {
                try { result.SetResult(f(app)); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public void Run(Action<TestApp> action)
        {
            Run(a => { action(a); return 0; });
        }

        public void Frames(int count)
        {
            Run(a => { for (int i = 0; i < count; i++) a.Frame(); });
        }

        public void Updates(int count)
        {
            Run(a => { for (int i = 0; i < count; i++) a.Update(); });
        }

        public static void Xdo(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
                p.WaitForExit();
            Thread.Sleep(100);
        }

        /// <summary>
        /// Moves the pointer to a point of the window; keys go to the window under the pointer.
        /// </summary>
        public void Point(int x, int y)
        {
            Point p = Run(a => a.PointToScreen(new Point(x, y)));
            Xdo("mousemove " + p.X + " " + p.Y);
        }

        public void Click(int x, int y)
        {
            Point(x, y);
            Xdo("mousedown 1");
            Frames(2);
            Xdo("mouseup 1");
            // Past ImGui's double-click time (0.3 s of frame time), so the next click is a click.
            Frames(20);
        }

        /// <summary>
        /// Holds the keys (xdotool names) down for that many updates.
        /// </summary>
        public void Hold(string keys, int updates)
        {
            Point(700, 500);
            Xdo("keydown " + keys);
            Updates(updates);
            Xdo("keyup " + keys);
            Updates(1);
        }

        public void Dispose()
        {
            Run(a => a.Dispose());
            work.CompleteAdding();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}

/*
 * Collects per-frame timings in parallel ring buffers and shows their averages, draw-state switch
 * counts and window toggles in an ImGui panel. Setters write the slot at _sampleIndex, NextSample
 * advances it with wraparound, and each getter averages every slot. Until the buffers have filled
 * once, the averages therefore include slots still at zero. BEApp stores the intervals and timings
 * each frame, calls SwitchCounterReset at the start of rendering and NextSample at the end, and
 * calls RenderDebugInfo inside an ImGui frame.
 */
using System;
using System.Drawing;

using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class PerformanceInfo
    {
        readonly GameWindow _gameWindow;
        readonly int _samples;

        /// <summary>
        /// Current slot, shared by all five buffers.
        /// </summary>
        int _sampleIndex;

        float[] _framesPerSecond;
        double[] _updateInterval;
        double[] _renderInterval;
        double[] _controllersTime;
        double[] _renderTime;

        /// <summary>
        /// Checkbox state, which starts checked without reading the window's current VSync mode.
        /// </summary>
        bool vSync = true;
        bool fullscreen = false;
        /// <summary>
        /// Window bounds saved on entering fullscreen and restored on leaving it.
        /// </summary>
        Size prevSize;
        Point prevLoc;

        int _shaderSwitches;
        int _vaoSwitches;
        int _materialSwitches;

        public PerformanceInfo(GameWindow gameWindow, int samples = 10)
        {
            _gameWindow = gameWindow;
            // The sample count is clamped to 1 through 1000, so 0 becomes 1 and 5000 becomes 1000;
            // every buffer gets that many slots.
            _samples = MathHelper.Clamp(samples, 1, 1000);

            _framesPerSecond = new float[_samples];
            _updateInterval = new double[_samples];
            _renderInterval = new double[_samples];
            _controllersTime = new double[_samples];
            _renderTime = new double[_samples];
        }

        public int Samples { get { return _samples; } }

        /// <summary>
        /// With 10 samples the index goes 0 through 9, and the step from 9 to 10 wraps back to 0.
        /// </summary>
        public void NextSample()
        {
            _sampleIndex++;

            if (_sampleIndex == _samples)
                _sampleIndex = 0;
        }

        /// <summary>
        /// Each label is followed by SameLine(130) so the values line up in one column. Times are
        /// stored in seconds and shown in milliseconds; for example, 0.0167 becomes 16.7 ms.
        /// </summary>
        public void RenderDebugInfo()
        {
            // GC
            ImGui.Text("GC Total memory:");
            ImGui.SameLine(130);
            ImGui.Int((int)GC.GetTotalMemory(false));

            // FPS
            ImGui.Text("FPS:");
            ImGui.SameLine(130);
            ImGui.Float(FramesPerSecond, 1);

            // Update and render intervals
            ImGui.Text("Update interval:");
            ImGui.SameLine(130);
            ImGui.Double(UpdateInterval * 1000f, 4);
            ImGui.SameLine(0, 0);
            ImGui.Text("ms");
            ImGui.Text("Render interval:");
            ImGui.SameLine(130);
            ImGui.Double(RenderInterval * 1000f, 4);
            ImGui.SameLine(0, 0);
            ImGui.Text("ms");
            ImGui.Text("Controllers time:");
            ImGui.SameLine(130);
            ImGui.Double(ControllersTime * 1000f, 4);
            ImGui.SameLine(0, 0);
            ImGui.Text("ms");
            ImGui.Text("Render time:");
            ImGui.SameLine(130);
            ImGui.Double(RenderTime * 1000f, 4);
            ImGui.SameLine(0, 0);
            ImGui.Text("ms");

            // Switches
            ImGui.Text("Shader switches:");
            ImGui.SameLine(130);
            ImGui.Int(_shaderSwitches);
            ImGui.Text("VAO switches:");
            ImGui.SameLine(130);
            ImGui.Int(_vaoSwitches);
            ImGui.Text("Material switches:");
            ImGui.SameLine(130);
            ImGui.Int(_materialSwitches);

            // VSync
            if (ImGui.Checkbox("Vsync", ref vSync))
            {
                // Checked selects adaptive vsync; unchecked turns vsync off.
                if (vSync)
                    _gameWindow.VSync = VSyncMode.Adaptive;
                else
                    _gameWindow.VSync = VSyncMode.Off;
            }
            ImGui.SameLine(100);
            // Fullscreen

            if (ImGui.Checkbox("Fullscreen", ref fullscreen))
            {
                if (fullscreen)
                {
                    // Fullscreen here is a borderless window moved to the origin and sized to the
                    // default display; the previous bounds are saved first.
                    prevLoc = _gameWindow.Location;
                    prevSize = _gameWindow.Size;
                    _gameWindow.WindowBorder = WindowBorder.Hidden;
                    _gameWindow.Location = new Point(0, 0);
                    _gameWindow.Size = new Size(DisplayDevice.Default.Width, DisplayDevice.Default.Height);
                }
                else
                {
                    // Leaving fullscreen restores a fixed border and the saved bounds.
                    _gameWindow.WindowBorder = WindowBorder.Fixed;
                    _gameWindow.Location = prevLoc;
                    _gameWindow.Size = prevSize;
                }
            }
        }

        /// <summary>
        /// Average of the per-sample frame rates. In BEApp's loop those are written by the
        /// RenderInterval setter, not by this setter.
        /// </summary>
        public float FramesPerSecond
        {
            get
            {
                float fps = 0f;
                for (int i = 0; i < _samples; i++) { fps += _framesPerSecond[i]; }
                return fps / _samples;
            }
            internal set { _framesPerSecond[_sampleIndex] = value; }
        }

        // Update loop interval
        public double UpdateInterval
        {
            get
            {
                double time = 0;
                for (int i = 0; i < _samples; i++) { time += _updateInterval[i]; }
                return time / _samples;
            }
            internal set { _updateInterval[_sampleIndex] = value; }
        }

        // Render loop interval
        public double RenderInterval
        {
            get
            {
                double time = 0;
                for (int i = 0; i < _samples; i++) { time += _renderInterval[i]; }
                return time / _samples;
            }
            internal set
            {
                _renderInterval[_sampleIndex] = value;
                // Each render interval also yields a whole-number frame rate for the same slot;
                // for example, 0.016 s gives 1 / 0.016 = 62.5, stored as 62.
                _framesPerSecond[_sampleIndex] = (int)(1.0f / value);
            }
        }

        // Game controllers (and node) update time
        public double ControllersTime
        {
            get
            {
                double time = 0;
                for (int i = 0; i < _samples; i++) { time += _controllersTime[i]; }
                return time / _samples;
            }
            internal set { _controllersTime[_sampleIndex] = value; }
        }

        // Render state calls time
        public double RenderTime
        {
            get
            {
                double time = 0;
                for (int i = 0; i < _samples; i++) { time += _renderTime[i]; }
                return time / _samples;
            }
            internal set { _renderTime[_sampleIndex] = value; }
        }


        internal void ShaderSwitchIncrement()
        {
            _shaderSwitches++;
        }
        internal void VAOSwitchIncrement()
        {
            _vaoSwitches++;
        }
        internal void MaterialSwitchIncrement()
        {
            _materialSwitches++;
        }
        /// <summary>
        /// Zeroed by OnRenderFrame at the start of each frame, unlike the timing buffers, which
        /// keep their history across frames.
        /// </summary>
        internal void SwitchCounterReset()
        {
            _shaderSwitches = 0;
            _vaoSwitches = 0;
            _materialSwitches = 0;
        }
        public int ShaderSwitches { get { return _shaderSwitches; } }
        public int VAOSwitches { get { return _vaoSwitches; } }
        public int MaterialSwitches { get { return _materialSwitches; } }
    }
}

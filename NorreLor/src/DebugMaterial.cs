/*
 * Draws geometry in one flat colour with the "DEBUG" shader. The constructor looks up the position
 * attribute and the projection, view, model and debugColor uniforms, and each setter uploads its
 * value to the program currently in use.
 */
using NorreLor;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class DebugMaterial : Material
    {
        public Color4 Color { get; set; } = Color4.White;

        private int _debugColorIndex = -1;

        public DebugMaterial() : base()
        {
            _program = ShaderManager.GetShader("DEBUG");

            //att
            _positionAttribIndex = _program.GetAttributeLocation("aPos");

            //unif
            _projUniformIndex = _program.GetUniformLocation("projection");
            _viewUniformIndex = _program.GetUniformLocation("view");
            _modelUniformIndex = _program.GetUniformLocation("model");

            _debugColorIndex = _program.GetUniformLocation("debugColor");
        }

        public override void SetProjectionUniform(Matrix4 projection)
        {
            GL.UniformMatrix4(_projUniformIndex, false, ref projection);
        }

        public override void SetViewUniform(Matrix4 view)
        {
            GL.UniformMatrix4(_viewUniformIndex, false, ref view);
        }

        public override void SetModelUniform(Matrix4 model)
        {
            GL.UniformMatrix4(_modelUniformIndex, false, ref model);
        }

        public override void SetMaterialUniforms()
        {
            // Only R, G and B reach the shader and the alpha of Color is dropped, e.g. (1, 0, 0,
            // 0.5) is sent as (1, 0, 0).
            Vector3 debugColor = new Vector3(Color.R, Color.G, Color.B);
            GL.Uniform3(_debugColorIndex, ref debugColor);
        }
    }
}

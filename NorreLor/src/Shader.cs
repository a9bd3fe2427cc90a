/*
 * Creates and compiles one OpenGL shader in the constructor, which needs a current GL context;
 * compile errors are not thrown but left in InfoLog.
 */
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class Shader
    {
        public int Handle { get; private set; }
        public string InfoLog { get; private set; }

        public Shader(ShaderType type, string code)
        {
            Handle = GL.CreateShader(type);
            GL.ShaderSource(Handle, code);
            GL.CompileShader(Handle);

            InfoLog = GL.GetShaderInfoLog(Handle);
        }
    }
}

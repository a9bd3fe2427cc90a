/*
 * Links compiled shaders into an OpenGL program and looks up its attribute and uniform locations;
 * link errors are reported only through InfoLog.
 */
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class ShaderProgram
    {
        public int Handle { get; private set; }
        public string InfoLog { get; private set; }

        public ShaderProgram(params Shader[] shaders)
        {
            Handle = GL.CreateProgram();
            foreach (var s in shaders)
                GL.AttachShader(Handle, s.Handle);

            GL.LinkProgram(Handle);
            InfoLog = GL.GetProgramInfoLog(Handle);

            // Detaching after the link is allowed because the linked program keeps what it needs;
            // the shader objects themselves are not deleted here.
            foreach (var s in shaders)
                GL.DetachShader(Handle, s.Handle);
        }

        public void Use()
        {
            GL.UseProgram(Handle);
        }

        public int GetAttributeLocation(string name)
        {
            return GL.GetAttribLocation(Handle, name);
        }

        public int GetUniformLocation(string name)
        {
            return GL.GetUniformLocation(Handle, name);
        }
    }
}

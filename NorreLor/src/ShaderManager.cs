/*
 * Compiles a vertex and fragment shader from files under the configured assets folder, links them
 * into a program and registers it by name for later lookup.
 */
using System.Collections.Generic;
using System.IO;
using OpenTK.Graphics.OpenGL;
using System.Configuration;

namespace NorreLor
{
    public abstract class ShaderManager
    {
        static Dictionary<string, ShaderProgram> Shaders { get; set; } = new Dictionary<string, ShaderProgram>();

        public static ShaderProgram CreateShader(string name, string vertexShader, string fragmentShader)
        {
            // The configured path is joined by plain concatenation, so it must end with its own
            // separator.
            string gameContentFolder = ConfigurationManager.AppSettings["AssetsPath"];
            var vShader = new Shader(ShaderType.VertexShader, File.ReadAllText(gameContentFolder + vertexShader));
            var fShader = new Shader(ShaderType.FragmentShader, File.ReadAllText(gameContentFolder + fragmentShader));
            var shaderPgm = new ShaderProgram(vShader, fShader);
            // The linked program keeps the code, so the shader objects are deleted.
            GL.DeleteShader(vShader.Handle);
            GL.DeleteShader(fShader.Handle);
            // Dictionary.Add throws when the name is already registered.
            Shaders.Add(name, shaderPgm);
            return shaderPgm;

        }

        public static ShaderProgram GetShader(string name)
        {
            // An unknown name returns null rather than throwing.
            if (Shaders.ContainsKey(name))
            {
                return Shaders[name];
            }
            return null;
        }
    }
}

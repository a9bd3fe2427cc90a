/*
 * Draws a cube map loaded from six image files around the viewer with the "SKYBOX" shader. Its
 * Texture is also the source cube map that the irradiance and prefilter materials bind.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class SkyboxMaterial : Material
    {
        private Texture _skyboxTexture;
        public Texture Texture { get { return _skyboxTexture; } }

        private int _skyboxUniformIndex = -1;

        public SkyboxMaterial() : base()
        {
            _program = ShaderManager.GetShader("SKYBOX");

            _positionAttribIndex = _program.GetAttributeLocation("aPos");

            _projUniformIndex = _program.GetUniformLocation("projection");
            _viewUniformIndex = _program.GetUniformLocation("view");

            _skyboxUniformIndex = _program.GetUniformLocation("skybox");

            // LoadCubemap registers the result under the name "SKYBOX" with Dictionary.Add, which
            // throws on a duplicate key, so building a second SkyboxMaterial in the same run
            // throws here.
            _skyboxTexture = TextureManager.LoadCubemap("SKYBOX", new string[] {
                @"skybox/miramar_ft.png",
                @"skybox/miramar_bk.png",
                @"skybox/miramar_up.png",
                @"skybox/miramar_dn.png",
                @"skybox/miramar_rt.png",
                @"skybox/miramar_lf.png"
            });
        }

        public override void SetProjectionUniform(Matrix4 projection)
        {
            GL.UniformMatrix4(_projUniformIndex, false, ref projection);
        }

        public override void SetViewUniform(Matrix4 view)
        {
            // Removing the translation keeps the cube centred on the viewer, so moving the camera
            // turns the view but never brings the sky closer.
            Matrix4 newView = view.ClearTranslation();
            GL.UniformMatrix4(_viewUniformIndex, false, ref newView);
        }

        public override void SetModelUniform(Matrix4 model)
        {
            
        }

        public override void SetMaterialUniforms()
        {
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.TextureCubeMap, _skyboxTexture.TextureHandle);
        }
    }
}

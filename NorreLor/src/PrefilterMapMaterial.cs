/*
 * Builds a prefiltered environment cube map from the skybox. The constructor fetches the
 * "PREFILTER" shader and its position, projection, view and roughness locations, and prepares a
 * PrefilterMapBuffer. GenerateCubemap passes this material to that buffer's Render.
 * SetMaterialUniforms binds the skybox cube map to unit 0.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class PrefilterMapMaterial : Material
    {
        private PrefilterMapBuffer _prefilterMapBuffer;
        public PrefilterMapBuffer PrefilterMapBuffer { get { return _prefilterMapBuffer; } }

        private int _roughnessUniformIndex = -1;
        
        public PrefilterMapMaterial(int width, int height) : base()
        {
            _program = ShaderManager.GetShader("PREFILTER");
            _prefilterMapBuffer = new PrefilterMapBuffer(width, height);

            //att
            _positionAttribIndex = _program.GetAttributeLocation("aPos");

            //unif
            _projUniformIndex = _program.GetUniformLocation("projection");
            _viewUniformIndex = _program.GetUniformLocation("view");

            _roughnessUniformIndex = _program.GetUniformLocation("roughness");

            _prefilterMapBuffer.Prepare();
        }

        public void GenerateCubemap()
        {
            _prefilterMapBuffer.Render(this);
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

        }

        /// <summary>
        /// Writes the roughness uniform to whichever program is current, so it only reaches the
        /// prefilter shader while that shader is in use. It is not part of the Material contract
        /// and must be called by name.
        /// </summary>
        public void SetRoughness(float roughness)
        {
            GL.Uniform1(_roughnessUniformIndex, roughness);
        }

        public override void SetMaterialUniforms()
        {
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.TextureCubeMap, SceneManager.Skybox.SkyBoxMaterial.Texture.TextureHandle);
        }
    }
}

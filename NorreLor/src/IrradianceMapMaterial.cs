/*
 * Renders an irradiance cube map from the scene's skybox. The constructor fetches the "IRRADIANCE"
 * shader, its position attribute and its projection and view uniforms, and prepares an
 * IrradianceBuffer of the given size. GenerateCubemap hands this material to the buffer's Render,
 * which calls back into the setters below.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class IrradianceMapMaterial : Material
    {
        private IrradianceBuffer _irradianceBuffer;
        public IrradianceBuffer IrradianceMapBuffer { get { return _irradianceBuffer; } }

        public IrradianceMapMaterial(int width, int height) : base()
        {
            _program = ShaderManager.GetShader("IRRADIANCE");
            _irradianceBuffer = new IrradianceBuffer(width, height);

            //att
            _positionAttribIndex = _program.GetAttributeLocation("aPos");

            //unif
            _projUniformIndex = _program.GetUniformLocation("projection");
            _viewUniformIndex = _program.GetUniformLocation("view");

            _irradianceBuffer.Prepare();
        }

        public void GenerateCubemap()
        {
            _irradianceBuffer.Render(this);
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

        public override void SetMaterialUniforms()
        {
            // Binds the skybox cube map to unit 0 as the source, so SceneManager.Skybox must
            // already exist when the cube map is generated.
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.TextureCubeMap, SceneManager.Skybox.SkyBoxMaterial.Texture.TextureHandle);
        }
    }
}

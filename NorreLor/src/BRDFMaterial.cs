/*
 * Pairs the "BRDF" shader with a BRDFBuffer render target of the given size. GenerateTexture has
 * that buffer draw with this material, and the result is the texture PbrMaterial binds as brdfLUT.
 * The matrix and material setters do nothing, so this class uploads no uniforms to the shader.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class BRDFMaterial : Material
    {
        private BRDFBuffer _brdfBuffer;
        public BRDFBuffer BRDFBuffer { get { return _brdfBuffer; } }

        public BRDFMaterial(int width, int height) : base()
        {
            _program = ShaderManager.GetShader("BRDF");
            _brdfBuffer = new BRDFBuffer(width, height);

            //att
            _positionAttribIndex = _program.GetAttributeLocation("aPos");
            _texCoordAttribIndex = _program.GetAttributeLocation("aTexCoords");

            _brdfBuffer.Prepare();
        }

        public void GenerateTexture()
        {
            _brdfBuffer.Render(this);
        }

        public override void SetProjectionUniform(Matrix4 projection)
        {
        }

        public override void SetViewUniform(Matrix4 view)
        {
        }

        public override void SetModelUniform(Matrix4 model)
        {
            
        }

        public override void SetMaterialUniforms()
        {
        }
    }
}

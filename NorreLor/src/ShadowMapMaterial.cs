/*
 * Renders depth into a ShadowMapBuffer of the given size, which PbrMaterial later samples through
 * DepthFrameBuffer. Only the model matrix and the directional light's lightSpaceMatrix reach the
 * "SHADOWMAP" shader. The projection and view setters are no-ops, so camera matrices have no
 * effect in this pass.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class ShadowMapMaterial : Material
    {
        private ShadowMapBuffer _depthMap;
        public ShadowMapBuffer DepthFrameBuffer { get { return _depthMap; } }

        private int _lightSpaceMatrixUniformIndex = -1;

        public ShadowMapMaterial(int width, int height) : base()
        {
            _program = ShaderManager.GetShader("SHADOWMAP");
            _depthMap = new ShadowMapBuffer(width, height);
            // The buffer is prepared in the constructor, so its depth texture exists before any
            // pass or PbrMaterial bind uses it.
            _depthMap.Prepare();

            _positionAttribIndex = _program.GetAttributeLocation("aPos");
            _modelUniformIndex = _program.GetUniformLocation("model");
            _lightSpaceMatrixUniformIndex = _program.GetUniformLocation("lightSpaceMatrix");
        }

        public override void SetProjectionUniform(Matrix4 projection){ }

        public override void SetViewUniform(Matrix4 view) { }

        public override void SetModelUniform(Matrix4 model)
        {
            GL.UniformMatrix4(_modelUniformIndex, false, ref model);
        }

        public override void SetMaterialUniforms()
        {
            // LightSpaceMatrix
            Matrix4 lightSpaceMatrix = SceneManager.DirectionalLight.LightSpaceMatrix;
            GL.UniformMatrix4(_lightSpaceMatrixUniformIndex, false, ref lightSpaceMatrix);
        }
    }
}

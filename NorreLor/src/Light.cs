/*
 * Declares an abstract light node and a directional light that owns a 2048 by 2048 shadow-map
 * material and builds its light-space matrix.
 */
using OpenTK;
using OpenTK.Graphics;

namespace NorreLor
{
    public abstract class Light : Node
    {
        protected Light()
        {
        }
    }

    public class DirectionalLight : Light
    {
        public Color4 Color { get; set; } = Color4.White;
        public float Intensity { get; set; } = 10.0f;

        private ShadowMapMaterial _material;

        public ShadowMapMaterial ShadowMap { get { return _material; } }

        public DirectionalLight()
        {
            _material = new ShadowMapMaterial(2048, 2048);
        }

        public Matrix4 LightSpaceMatrix
        {
            get
            {
                // The inverted world transform serves as the light's view matrix. It is followed
                // by an orthographic box 30 wide, 26 tall and 60 deep.
                var lightProjection = Matrix4.CreateOrthographicOffCenter(-15.0f, 15f, 13f, -13f, -10.0f, 50f);
                return MathTools.Matrix4Invert(WorldTransform) * lightProjection;
            }
        }
    }
}

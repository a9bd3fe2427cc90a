/*
 * A scene node that draws a cube mesh with its own SkyboxMaterial. Render ignores its material
 * argument, so any material passed in is never used.
 */
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class Skybox : RenderNode
    {
        private Mesh _mesh;
        private SkyboxMaterial _material;

        public SkyboxMaterial SkyBoxMaterial { get { return _material; } }

        public Skybox() : base()
        {
            _mesh = Mesh.CreateSkyBoxData();
            _material = new SkyboxMaterial();
        }

        public override void Render(Material material = null)
        {
            Draw(_material, _mesh);
        }
    }
}

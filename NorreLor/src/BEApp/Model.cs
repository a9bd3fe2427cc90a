namespace NorreLor
{
    /// <summary>
    /// Draws a mesh with its own material, or with the material it is handed (the shadow map
    /// during the shadow pass).
    /// </summary>
    public class Model : RenderNode
    {
        private Mesh _mesh;
        private Material _material;

        public Model(string name, Mesh mesh, Material material) : base(name)
        {
            _mesh = mesh;
            _material = material;
        }

        public override void Render(Material material)
        {
            Draw(material ?? _material, _mesh);
        }
    }
}

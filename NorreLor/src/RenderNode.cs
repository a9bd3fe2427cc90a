/*
 * Base for scene nodes that draw themselves. Draw lets RenderState bind only what changed, then
 * uploads this node's world transform as the model matrix and draws the mesh.
 */
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public abstract class RenderNode : Node
    {
        public RenderNode() : base()
        {

        }

        public RenderNode(string name) : base(name)
        {

        }

        public abstract void Render(Material material);

        protected virtual void Draw(Material material, Mesh mesh)
        {
            SceneManager.RenderState.StateChange(material, mesh);
           
            material.SetModelUniform(_worldTransform);

            mesh.Draw();
        }
    }
}

/*
 * Caches the shader program, mesh and material last bound, compares them by reference and rebinds
 * only those that differ, counting each switch. The program is switched first because the camera's
 * projection and view, and then the material uniforms, are set on the program in use. Camera
 * matrices are uploaded only when the program changes.
 */
namespace NorreLor
{
    public sealed class RenderState
    {
        public ShaderProgram ActiveShaderProgram { get; set; }
        public Material ActiveMaterial { get; set; }
        public Mesh ActiveMesh { get; set; }

        public void StateChange(Material material, Mesh mesh)
        {
            if (ActiveShaderProgram != material.ShaderProgram)
            {
                material.ShaderProgram.Use();
                ActiveShaderProgram = material.ShaderProgram;
                //set projection and view matrices
                material.SetProjectionUniform(SceneManager.ActiveCamera.projMat);
                material.SetViewUniform(SceneManager.ActiveCamera.viewMat);
                SceneManager.PerformanceInfo.ShaderSwitchIncrement();
            }
            if (ActiveMesh != mesh)
            {
                mesh.BindVAO();
                ActiveMesh = mesh;
                SceneManager.PerformanceInfo.VAOSwitchIncrement();
            }
            if (ActiveMaterial != material)
            {
                ActiveMaterial = material;
                material.SetMaterialUniforms();
                SceneManager.PerformanceInfo.MaterialSwitchIncrement();
            }
        }
    }
}

/*
 * Shades meshes with a physically based shader in one of two modes, chosen by whether
 * AlbedoTexture is null. One mode uses constant albedo, metallic and roughness values with
 * "PBR_NOTEXTURE"; the other uses four texture maps with "PBR_TEXTURED". SetMaterialUniforms reads
 * the directional light, active camera, shadow map and the irradiance, prefilter and BRDF buffers
 * from SceneManager, so all of these must exist before it runs. It also assigns sampler units that
 * differ between the two modes.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class PbrMaterial : Material
    {
        #region Uniform Variables
        /// <summary>
        /// Both default to white, and the texture constructor never changes them, so a textured
        /// material sends white ambient unless Ambient is set.
        /// </summary>
        private Color4 _ambient = Color4.White;
        private Color4 _albedo = Color4.White;

        /// <summary>
        /// Each constructor looks up only the locations its own mode uses, so the others stay -1.
        /// </summary>
        private int _ambientUniformIndex = -1;
        private int _albedoUniformIndex = -1;
        private int _metallicUniformIndex = -1;
        private int _roughnessUniformIndex = -1;

        private int _albedoMapUniformIndex = -1;
        private int _normalMapUniformIndex = -1;
        private int _metallicMapUniformIndex = -1;
        private int _roughnessMapUniformIndex = -1;

        private int _lightDirUniformIndex = -1;
        private int _lightColorUniformIndex = -1;
        private int _camPosUniformIndex = -1;
        private int _lightSpaceMatrixUniformIndex = -1;

        /// <summary>
        /// Samplers for the scene-wide maps, used in both modes but bound to different units in
        /// each.
        /// </summary>
        private int _shadowMapUniformIndex = -1;
        private int _irradianceUniformIndex = -1;
        private int _prefilterUniformIndex = -1;
        private int _brdfUniformIndex = -1;
        #endregion

        /**
         * Ambient color of the material.
         */
        public Color4 Ambient
        {
            get { return _ambient; }
            set { _ambient = value; }
        }

        /**
         * Albedo (base color) of the material.
         */
        public Color4 Albedo
        {
            get { return _albedo; }
            set { _albedo = value; }
        }

        /**
         * Metallic coefficient of the material.
         */
        public float Metallic { get; set; }

        /**
         * Roughness coefficient of the material.
         */
        public float Roughness { get; set; }

        /**
         * Albedo (base color) texture of the material.
         */
        public Texture AlbedoTexture { get; set; }

        /**
         * Normal texture of the material.
         */
        public Texture NormalTexture { get; set; }

        /**
         * Metallic coefficients texture of the material.
         */
        public Texture MetallicTexture { get; set; }

        /**
         * Roughness coefficients texture of the material.
         */
        public Texture RoughnessTexture { get; set; }

        /**
         * Constructor of the class PbrMaterial.
         * This constructor create a Pbr material who's albedo value given in parameters.
         */
        public PbrMaterial(Color4 albedo, float metallic, float roughness) : base()
        {
            // Leaves every texture property null, which is what later selects the constant-value
            // branch of SetMaterialUniforms.
            _albedo = albedo;
            Metallic = metallic;
            Roughness = roughness;

            // Chooses the shader variant that takes constant albedo, metallic and roughness
            // uniforms instead of texture maps.
            _program = ShaderManager.GetShader("PBR_NOTEXTURE");

            //att
            _positionAttribIndex = _program.GetAttributeLocation("aPos");
            _normalAttribIndex = _program.GetAttributeLocation("aNormal");
            _texCoordAttribIndex = _program.GetAttributeLocation("aTexCoords");

            //unif
            _projUniformIndex = _program.GetUniformLocation("projection");
            _viewUniformIndex = _program.GetUniformLocation("view");
            _modelUniformIndex = _program.GetUniformLocation("model");
            _ambientUniformIndex = _program.GetUniformLocation("ambient");
            _albedoUniformIndex = _program.GetUniformLocation("albedo");
            _metallicUniformIndex = _program.GetUniformLocation("metallic");
            _roughnessUniformIndex = _program.GetUniformLocation("roughness");
            _lightDirUniformIndex = _program.GetUniformLocation("lightDir");
            _lightColorUniformIndex = _program.GetUniformLocation("lightColor");
            _camPosUniformIndex = _program.GetUniformLocation("camPos");
            _lightSpaceMatrixUniformIndex = _program.GetUniformLocation("lightSpaceMatrix");
            _shadowMapUniformIndex = _program.GetUniformLocation("shadowMap");
            _irradianceUniformIndex = _program.GetUniformLocation("irradianceMap");
            _prefilterUniformIndex = _program.GetUniformLocation("prefilterMap");
            _brdfUniformIndex = _program.GetUniformLocation("brdfLUT");
        }

        /**
         * Constructor of the class Pbr Material,
         * This constructor create a Pbr materialwith 4 textures given in parameters.
         */
        public PbrMaterial(string albedoTexture, string normalTexture, string metallicTexture, string roughnessTexture)
        {
            // Textures are looked up by name and loaded from the textures folder on first use, so
            // repeated names share one Texture. Metallic and Roughness stay 0 in this mode.
            AlbedoTexture = TextureManager.GetTexture(albedoTexture);
            NormalTexture = TextureManager.GetTexture(normalTexture);
            MetallicTexture = TextureManager.GetTexture(metallicTexture);
            RoughnessTexture = TextureManager.GetTexture(roughnessTexture);

            // This constructor never looks up the albedo, metallic or roughness value uniforms, so
            // those locations stay -1 and are never written in map mode.
            _program = ShaderManager.GetShader("PBR_TEXTURED");

            //att
            _positionAttribIndex = _program.GetAttributeLocation("aPos");
            _normalAttribIndex = _program.GetAttributeLocation("aNormal");
            _texCoordAttribIndex = _program.GetAttributeLocation("aTexCoords");

            //unif
            _projUniformIndex = _program.GetUniformLocation("projection");
            _viewUniformIndex = _program.GetUniformLocation("view");
            _modelUniformIndex = _program.GetUniformLocation("model");
            _ambientUniformIndex = _program.GetUniformLocation("ambient");
            _albedoMapUniformIndex = _program.GetUniformLocation("albedoMap");
            _normalMapUniformIndex = _program.GetUniformLocation("normalMap");
            _metallicMapUniformIndex = _program.GetUniformLocation("metallicMap");
            _roughnessMapUniformIndex = _program.GetUniformLocation("roughnessMap");
            _lightDirUniformIndex = _program.GetUniformLocation("lightDir");
            _lightColorUniformIndex = _program.GetUniformLocation("lightColor");
            _camPosUniformIndex = _program.GetUniformLocation("camPos");
            _lightSpaceMatrixUniformIndex = _program.GetUniformLocation("lightSpaceMatrix");
            _shadowMapUniformIndex = _program.GetUniformLocation("shadowMap");
            _irradianceUniformIndex = _program.GetUniformLocation("irradianceMap");
            _prefilterUniformIndex = _program.GetUniformLocation("prefilterMap");
            _brdfUniformIndex = _program.GetUniformLocation("brdfLUT");
        }

        /// <summary>
        /// The three matrix setters write to the program currently in use, so the caller must have
        /// made this material's shader current first.
        /// </summary>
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
            GL.UniformMatrix4(_modelUniformIndex, false, ref model);
        }

        /// <summary>
        /// Uploads all per-draw state in this order: material values or map units, light, camera,
        /// shadow matrix, scene sampler units, then the texture binds. It overwrites texture units
        /// 0 to 3 or 0 to 7, so anything bound there earlier is replaced.
        /// </summary>
        public override void SetMaterialUniforms()
        {
            //uniforms
            Vector3 ambient = new Vector3(Ambient.R, Ambient.G, Ambient.B);
            // Alpha is dropped, and ambient is sent in both modes.
            GL.Uniform3(_ambientUniformIndex, ref ambient);

            // A null AlbedoTexture selects constant values. Any non-null one selects map mode, in
            // which NormalTexture, MetallicTexture and RoughnessTexture are also dereferenced
            // below and must be set.
            if (AlbedoTexture == null)
            {
                Vector3 albedo = new Vector3(Albedo.R, Albedo.G, Albedo.B);
                GL.Uniform3(_albedoUniformIndex, ref albedo);
                // Metallic and Roughness go out as raw floats with no clamping.
                GL.Uniform1(_metallicUniformIndex, Metallic);
                GL.Uniform1(_roughnessUniformIndex, Roughness);
            } else
            {
                // Sampler uniforms take texture unit numbers, not handles. The albedo, normal,
                // metallic and roughness maps read units 0 to 3, matching the binds at the end.
                GL.Uniform1(_albedoMapUniformIndex, 0);
                GL.Uniform1(_normalMapUniformIndex, 1);
                GL.Uniform1(_metallicMapUniformIndex, 2);
                GL.Uniform1(_roughnessMapUniformIndex, 3);
            }

            // Light Uniforms
            DirectionalLight light = SceneManager.DirectionalLight;
            // TransformVector applies only the rotation and scale of WorldTransform, so the
            // light's local -Z axis becomes its world direction wherever the light is placed.
            Vector3 lightDir = Vector3.TransformVector(-Vector3.UnitZ, light.WorldTransform);
            GL.Uniform3(_lightDirUniformIndex, ref lightDir);

            // Intensity scales the RGB colour, e.g. colour (1, 0.5, 0) at intensity 2 gives (2, 1,
            // 0).
            Vector3 lightColor = new Vector3(light.Color.R, light.Color.G, light.Color.B) * light.Intensity;
            GL.Uniform3(_lightColorUniformIndex, ref lightColor);

            // Camera Uniforms
            Vector3 camPos = SceneManager.ActiveCamera.WorldPosition;
            // The camera position is read fresh on every call, so the uniform follows the active
            // camera as it moves or is switched.
            GL.Uniform3(_camPosUniformIndex, ref camPos);

            // ShadowMap Uniforms
            Matrix4 lightSpaceMatrix = SceneManager.DirectionalLight.LightSpaceMatrix;
            // ShadowMapMaterial reads this same SceneManager matrix for its depth pass, so both
            // programs get identical values as long as the light is unchanged between the passes.
            GL.UniformMatrix4(_lightSpaceMatrixUniformIndex, false, ref lightSpaceMatrix);

            // The scene maps follow the material maps: units 0 to 3 without textures and 4 to 7
            // with them. For example, the irradiance map reads unit 1 in constant mode and unit 5
            // in map mode.
            if (AlbedoTexture == null)
            {

                GL.Uniform1(_shadowMapUniformIndex, 0);
                GL.Uniform1(_irradianceUniformIndex, 1);
                GL.Uniform1(_prefilterUniformIndex, 2);
                GL.Uniform1(_brdfUniformIndex, 3);
            }
            else
            {
                GL.Uniform1(_shadowMapUniformIndex, 4);
                GL.Uniform1(_irradianceUniformIndex, 5);
                GL.Uniform1(_prefilterUniformIndex, 6);
                GL.Uniform1(_brdfUniformIndex, 7);
            }

            //textures
            if (AlbedoTexture == null)
            {
                // Each bind must target the unit its sampler uniform was given above. The shadow
                // and BRDF maps are 2D textures, while irradiance and prefilter are cube maps.
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.BindTexture(TextureTarget.Texture2D, SceneManager.DirectionalLight.ShadowMap.DepthFrameBuffer.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture1);
                GL.BindTexture(TextureTarget.TextureCubeMap, SceneManager.IrradianceMapMaterial.IrradianceMapBuffer.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture2);
                GL.BindTexture(TextureTarget.TextureCubeMap, SceneManager.PrefilterMapMaterial.PrefilterMapBuffer.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture3);
                GL.BindTexture(TextureTarget.Texture2D, SceneManager.BRDFMaterial.BRDFBuffer.TextureHandle);
            }
            else
            {
                // Material maps occupy units 0 to 3 in the order albedo, normal, metallic,
                // roughness, and the four scene maps follow on units 4 to 7.
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.BindTexture(TextureTarget.Texture2D, AlbedoTexture.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture1);
                GL.BindTexture(TextureTarget.Texture2D, NormalTexture.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture2);
                GL.BindTexture(TextureTarget.Texture2D, MetallicTexture.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture3);
                GL.BindTexture(TextureTarget.Texture2D, RoughnessTexture.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture4);
                GL.BindTexture(TextureTarget.Texture2D, SceneManager.DirectionalLight.ShadowMap.DepthFrameBuffer.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture5);
                GL.BindTexture(TextureTarget.TextureCubeMap, SceneManager.IrradianceMapMaterial.IrradianceMapBuffer.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture6);
                GL.BindTexture(TextureTarget.TextureCubeMap, SceneManager.PrefilterMapMaterial.PrefilterMapBuffer.TextureHandle);
                GL.ActiveTexture(TextureUnit.Texture7);
                GL.BindTexture(TextureTarget.Texture2D, SceneManager.BRDFMaterial.BRDFBuffer.TextureHandle);
            }
        }
    }
}

/*
 * Defines the contract each material here follows. A subclass picks a shader program in its
 * constructor and stores the attribute and uniform locations it looks up. It then implements the
 * four setters, which upload values to that program while it is in use.
 */
using OpenTK;

namespace NorreLor
{
    public abstract class Material
    {
        /*
         * Shader Program of this material.
         */
        protected ShaderProgram _program;
        public ShaderProgram ShaderProgram { get { return _program; } }


        public int PositionAttrib { get { return _positionAttribIndex; } }
        public int NormalAttrib { get { return _normalAttribIndex; } }
        public int TexCoordAttrib { get { return _texCoordAttribIndex; } }

        protected int _positionAttribIndex = -1;
        protected int _normalAttribIndex = -1;
        protected int _texCoordAttribIndex = -1;

        /// <summary>
        /// The value -1 stays when a subclass never looks a uniform up, and OpenGL ignores uniform
        /// uploads to location -1, so such uploads have no effect.
        /// </summary>
        protected int _projUniformIndex = -1;
        protected int _viewUniformIndex = -1;
        protected int _modelUniformIndex = -1;

        /**
         * Set projection matrix uniform.
         */
        public abstract void SetProjectionUniform(Matrix4 projection);

        /**
         * Set view matrix uniform.
         */
        public abstract void SetViewUniform(Matrix4 view);

        /**
         * Set model matrix uniform.
         */
        public abstract void SetModelUniform(Matrix4 model);

        public abstract void SetMaterialUniforms();
    };
}

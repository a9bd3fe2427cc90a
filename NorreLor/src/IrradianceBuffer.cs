/*
 * Holds an RGB16F cube map whose faces are Width by Height and fills it by drawing a skybox cube
 * from the origin into each face. Prepare must run first so the texture exists. Render then
 * creates a framebuffer and a depth renderbuffer and draws six times with the supplied
 * IrradianceMapMaterial, attaching one face per pass. At the end it rebinds the default
 * framebuffer.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;

namespace NorreLor
{
    public class IrradianceBuffer
    {
        public int FBOHandle { get { return _fboHandle; } }
        public int RBOHandle { get { return _rboHandle; } }
        public int TextureHandle { get { return _texHandle; } }
        public int Width { get; private set; }
        public int Height { get; private set; }

        // Identifers
        private int _fboHandle = -1;
        private int _rboHandle = -1;
        private int _texHandle = -1;

        public IrradianceBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Prepare()
        {
            GL.GenTextures(1, out _texHandle);
            GL.BindTexture(TextureTarget.TextureCubeMap, _texHandle);
            // Allocates all six faces with a null data pointer, so storage exists but its contents
            // are undefined until Render draws into them.
            for (int i = 0; i < 6; ++i)
            {
                GL.TexImage2D(TextureTarget.TextureCubeMapPositiveX + i, 0, PixelInternalFormat.Rgb16f, Width, Height, 0, PixelFormat.Rgb, PixelType.Float, IntPtr.Zero);
            }

            // Clamping on S, T and R keeps filtering at a face edge from wrapping round to texels
            // on the far side of that face.
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapR, (int)TextureWrapMode.ClampToEdge);

            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
        }

        /*
         * Render Function to generate Irradiance CubeMap
         */
        internal void Render(IrradianceMapMaterial material)
        {
            // ---- Framebuffer ----
            GL.GenFramebuffers(1, out _fboHandle);
            GL.GenRenderbuffers(1, out _rboHandle);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fboHandle);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _rboHandle);

            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.DepthComponent24, Width, Height);

            // Prepare Shader program
            material.ShaderProgram.Use();
            material.SetMaterialUniforms();
            // Create mesh
            Mesh mesh = Mesh.CreateSkyBoxData();

            // Configure matrices
            Matrix4 proj = Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(90.0f), 1.0f, 0.1f, 10.0f);
            // The order +X, -X, +Y, -Y, +Z, -Z matches the cube map face enumeration, so views[i]
            // pairs with TextureCubeMapPositiveX + i. The up vectors follow the cube map face
            // orientation convention.
            Matrix4[] views =
            { 
                Matrix4.LookAt(Vector3.Zero, Vector3.UnitX, -Vector3.UnitY ),
                Matrix4.LookAt(Vector3.Zero, -Vector3.UnitX, -Vector3.UnitY ),
                Matrix4.LookAt(Vector3.Zero, Vector3.UnitY, Vector3.UnitZ ),
                Matrix4.LookAt(Vector3.Zero, -Vector3.UnitY, -Vector3.UnitZ ),
                Matrix4.LookAt(Vector3.Zero, Vector3.UnitZ, -Vector3.UnitY ),
                Matrix4.LookAt(Vector3.Zero, -Vector3.UnitZ, -Vector3.UnitY )
            };

            material.SetProjectionUniform(proj);

            // Render to framebuffer
            GL.Viewport(0, 0, Width, Height);

            for (int i = 0; i < 6; ++i)
            {
                // get each face of the cubemap
                material.SetViewUniform(views[i]);
                GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.TextureCubeMapPositiveX + i, _texHandle, 0);
                // Each face is cleared to a colour whose blue component grows with the face index
                // before the mesh is drawn over it, e.g. face 3 gets blue 0.5.
                GL.ClearColor(new Color4(0.1f, 0.1f, 1.0f/6f * i, 1.0f));
                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

                // Bind Mesh, Draw
                mesh.BindVAO();
                mesh.Draw();
            }
            // The viewport is left at Width by Height, so the caller must reset it before drawing
            // to the screen.
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
        }
    }
}

/*
 * Builds a mipmapped half-float cube map and fills each mip level with one pass of the given
 * material's shader, at a roughness that rises with the level. Prepare must run before Render,
 * because it creates the texture and its mip chain. Render then draws a skybox mesh six times per
 * level, once per face, through a 90-degree square projection and a view along that face's axis.
 */
using System;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class PrefilterMapBuffer
    {
        public int FBOHandle { get { return _fboHandle; } }
        public int RBOHandle { get { return _rboHandle; } }
        public int TextureHandle { get { return _texHandle; } }

        public int Width { get; private set; }
        public int Height { get; private set; }

        int _fboHandle = -1;
        int _rboHandle = -1;

        int _texHandle = -1;

        public PrefilterMapBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Prepare()
        {
            GL.GenTextures(1, out _texHandle);
            GL.BindTexture(TextureTarget.TextureCubeMap, _texHandle);

            for (int i = 0; i < 6; i++)
            {
                // TextureCubeMapPositiveX + i walks the faces in OpenGL order: +X, -X, +Y, -Y, +Z,
                // -Z.
                GL.TexImage2D(TextureTarget.TextureCubeMapPositiveX + i, 0, PixelInternalFormat.Rgb16f, Width, Height, 0, PixelFormat.Rgb, PixelType.Float, IntPtr.Zero);
            }

            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapR, (int)TextureWrapMode.ClampToEdge);

            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.LinearMipmapLinear);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);

            // Allocates the mip chain that Render later writes level by level; a 128 by 128 face
            // has eight levels, from 128 down to 1.
            GL.GenerateMipmap(GenerateMipmapTarget.TextureCubeMap);
        }

        internal void Render(PrefilterMapMaterial material)
        {
            GL.GenFramebuffers(1, out _fboHandle);
            GL.GenRenderbuffers(1, out _rboHandle);


            material.ShaderProgram.Use();
            material.SetMaterialUniforms();
            Mesh mesh = Mesh.CreateSkyBoxData();

            // A 90-degree field of view with aspect 1 makes one square frustum cover exactly one
            // cube face.
            var projMatrix = Matrix4.CreatePerspectiveFieldOfView(MathHelper.DegreesToRadians(90), 1f, 0.1f, 10f);
            // Each view looks from the origin along one face axis, in the same order as the face
            // targets.
            Matrix4[] views =
            {
                Matrix4.LookAt(Vector3.Zero, Vector3.UnitX, -Vector3.UnitY),
                Matrix4.LookAt(Vector3.Zero, -Vector3.UnitX, -Vector3.UnitY),
                Matrix4.LookAt(Vector3.Zero, Vector3.UnitY, Vector3.UnitZ),
                Matrix4.LookAt(Vector3.Zero, -Vector3.UnitY, -Vector3.UnitZ),
                Matrix4.LookAt(Vector3.Zero, Vector3.UnitZ, -Vector3.UnitY),
                Matrix4.LookAt(Vector3.Zero, -Vector3.UnitZ, -Vector3.UnitY),
            };

            material.SetProjectionUniform(projMatrix);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fboHandle);

            // Levels 0 to 4 are written, so Width and Height must be at least 16 for level 4 to
            // exist.
            int mipCount = 5;
            for (int i = 0; i < mipCount; i++)
            {
                //Update depth buffer size for mipmap level
                var mipWidth = (int)(Width * Math.Pow(0.5, i));
                // Example with 128: level i is 128 × 0.5^i, giving 128, 64, 32, 16 and 8, and the
                // depth storage is resized to match.
                var mipHeight = (int)(Height * Math.Pow(0.5, i));
                GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _rboHandle);
                GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.DepthComponent24, mipWidth, mipHeight);
                GL.Viewport(0, 0, mipWidth, mipHeight);

                //Set roughness for the mipmap level
                float roughness = (float)i / (mipCount - 1);
                // roughness = i / 4, so the five levels get 0, 0.25, 0.5, 0.75 and 1.
                material.SetRoughness(roughness);

                for (int j = 0; j < 6; j++)
                {
                    material.SetViewUniform(views[j]);
                    // The last argument selects mip level i of face j as the colour target.
                    GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.TextureCubeMapPositiveX + j, _texHandle, i);

                    GL.ClearColor(new Color4(0.1f, 0.1f, 1.0f/6f * j, 1.0f));
                    GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

                    mesh.BindVAO();
                    mesh.Draw();
                }
            }

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);

        }
    }
}

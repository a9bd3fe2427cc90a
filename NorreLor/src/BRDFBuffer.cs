/*
 * Holds a two-channel half-float 2D texture and fills it by drawing one quad with a given
 * material's shader into a framebuffer. Prepare must run first, because it creates the texture
 * that Render attaches as the colour target. Render then creates the framebuffer and depth
 * renderbuffer, draws once, and rebinds the default framebuffer.
 */
using System;

using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class BRDFBuffer
    {
        public int FBOHandle { get { return _fboHandle; } }
        public int RBOHandle { get { return _rboHandle; } }
        public int TextureHandle { get { return _texHandle; } }

        public int Width { get; private set; }
        public int Height { get; private set; }

        int _fboHandle = -1;
        int _rboHandle = -1;

        int _texHandle = -1;

        public BRDFBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Prepare() 
        {
            GL.GenTextures(1, out _texHandle);
            GL.BindTexture(TextureTarget.Texture2D, _texHandle);

            // Rg16f stores two float channels per texel, and IntPtr.Zero allocates Width by Height
            // storage without initial data.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rg16f, Width, Height, 0, PixelFormat.Rg, PixelType.Float, IntPtr.Zero);

            // Clamping stops lookups at the 0 and 1 edges from wrapping to the opposite side.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
        }

        internal void Render(BRDFMaterial material)
        {
            // New framebuffer and renderbuffer names are created on each call and stored in the
            // handle fields.
            GL.GenFramebuffers(1, out _fboHandle);
            GL.GenRenderbuffers(1, out _rboHandle);


            material.ShaderProgram.Use();
            var mesh = Mesh.CreateQuad();

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fboHandle);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, _rboHandle);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferStorage.DepthComponent24, Width, Height);
            // Attaches mip level 0 of the texture from Prepare; _texHandle stays -1 until Prepare
            // has run.
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.ColorAttachment0, TextureTarget.Texture2D, _texHandle, 0);

            // The viewport is left at Width by Height when this method returns.
            GL.Viewport(0, 0, Width, Height);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            mesh.BindVAO();
            mesh.Draw();

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
        }
    }
}

/*
 * Sets up an off-screen framebuffer whose only attachment is a depth texture, for rendering depth
 * and later sampling it as a shadow map. The constructor only records the size. Prepare must run
 * with a current GL context before Bind, and Bind and Unbind switch drawing between this
 * framebuffer and the default one.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class ShadowMapBuffer
    {
        public int FBOHandle
        {
            get { return _fboHandle; }
        }

        public int TextureHandle
        {
            get { return _texHandle; }
        }

        public int Width
        {
            get; private set;
        }

        public int Height
        {
            get; private set;
        }

        /// <summary>
        /// Both stay -1 until Prepare fills them with GL names.
        /// </summary>
        private int _fboHandle = -1;
        private int _texHandle = -1;

        public ShadowMapBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Prepare()
        {
            GL.GenFramebuffers(1, out _fboHandle);
            GL.GenTextures(1, out _texHandle);

            GL.BindTexture(TextureTarget.Texture2D, _texHandle);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.DepthComponent16, Width, Height, 0,
                            PixelFormat.DepthComponent, PixelType.Float, System.IntPtr.Zero);

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureBorderColor, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
            // Compare mode makes a texture fetch return the result of comparing a reference depth
            // with the stored one using less-or-equal, rather than the raw depth, as shadow
            // samplers expect.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureCompareMode, (int)TextureCompareMode.CompareRToTexture);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureCompareFunc, (int)All.Lequal);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fboHandle);
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferAttachment.DepthAttachment, TextureTarget.Texture2D, _texHandle, 0);

            // With no color attachment, color drawing and reading are turned off so the
            // framebuffer can be complete with depth alone.
            GL.DrawBuffer(DrawBufferMode.None);
            GL.ReadBuffer(ReadBufferMode.None);

            // Restores the default framebuffer so later drawing does not go into the shadow map.
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
        }

        public void Bind()
        {
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, _fboHandle);
        }

        public void Unbind()
        {
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
        }
    }
}

/*
 * Loads images from the assets folder into OpenGL textures: either one 2D texture with mipmaps, or
 * a cube map from six face images. Each loader generates and binds a texture name, copies locked
 * bitmap rows into it and sets filtering. The private constructor leaves creation to these two
 * methods.
 */
using System;
using OpenTK.Graphics;
using System.Drawing;
using System.Configuration;
using OpenTK.Graphics.OpenGL;

namespace NorreLor
{
    public class Texture
    {
        int _textureHandle = -1;

        public TextureType TextureType { get; set; }
        public int TextureHandle { get => _textureHandle; private set => _textureHandle = value; }

        private Texture()
        {

        }

        static internal Texture LoadTexture(string file)
        {
            Texture tex = new Texture();
            tex.TextureType = TextureType.Texture2D;
            GL.GenTextures(1, out tex._textureHandle);
            GL.BindTexture(TextureTarget.Texture2D, tex._textureHandle);

            Bitmap image = new Bitmap(ConfigurationManager.AppSettings.Get("AssetsPath") + file);
            // Bitmap rows run top to bottom while OpenGL reads the first row as the bottom, so the
            // image is flipped vertically before upload.
            image.RotateFlip(RotateFlipType.RotateNoneFlipY);
            // Locking as Format32bppArgb lays out bytes as B, G, R, A in memory, which is why the
            // upload uses PixelFormat.Bgra.
            var bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, bmData.Width, bmData.Height, 0, PixelFormat.Bgra, PixelType.UnsignedByte, bmData.Scan0);
            image.UnlockBits(bmData);
            image.Dispose();

            // No wrap mode is set, so the texture keeps OpenGL's default of repeat.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            // This mipmapped minification filter relies on the chain built by GenerateMipmap just
            // below.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.LinearMipmapLinear);
            GL.GenerateMipmap(GenerateMipmapTarget.Texture2D);

            return tex;

        }

        static internal Texture LoadCubemap(string[] files)
        {
            // A null array, or any count other than six, throws before any GL object is created.
            if (files == null || files.Length != 6)
            {
                throw new Exception("6 texture files must be supplied");
            }

            Texture tex = new Texture();
            tex.TextureType = TextureType.TextureCubemap;
            GL.GenTextures(1, out tex._textureHandle);
            GL.BindTexture(TextureTarget.TextureCubeMap, tex._textureHandle);

            string gameContentFolder = ConfigurationManager.AppSettings["AssetsPath"];

            // files[i] goes to face +X, -X, +Y, -Y, +Z, -Z in that order, and unlike LoadTexture,
            // no vertical flip is applied.
            for (int i = 0; i < 6; i++)
            {
                Bitmap image = new Bitmap(gameContentFolder + files[i]);
                var bmData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                GL.TexImage2D(TextureTarget.TextureCubeMapPositiveX + i, 0, PixelInternalFormat.Rgba, bmData.Width, bmData.Height, 0, PixelFormat.Bgra, PixelType.UnsignedByte, bmData.Scan0);
                image.UnlockBits(bmData);
                image.Dispose();
            }

            // No mipmaps are generated here, so plain linear minification is used.
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.TextureCubeMap, TextureParameterName.TextureWrapR, (int)TextureWrapMode.ClampToEdge);

            return tex;
        }
    }
}

/*
 * Lists the two kinds of texture: a flat 2D image or a cube map.
 */
using OpenTK.Graphics.OpenGL;
using System.Drawing.Imaging;

namespace NorreLor
{
    public enum TextureType
    {
        Texture2D, TextureCubemap
    }
}

using System.Collections.Generic;
using System.Linq;

namespace NorreLor
{
    /**
     * Abstract class to manage texture loading and caching
     */
    public abstract class TextureManager
    {
        /**
         * Dictionary containing added textures.
         */
        private static Dictionary<string, Texture> Textures { get; set; } = new Dictionary<string, Texture>();

        /**
         * Load a new texture and add it to the dictionary.
         */
        public static Texture LoadTexture(string name, string file)
        {
            Texture tex = Texture.LoadTexture(file);
            // Dictionary.Add throws on a duplicate name, so loading the same name twice fails
            // after the file has already been read.
            Textures.Add(name, tex);
            return tex;
        }

        /**
         * Load a new cubemap and add it to the dictionary.
         */
        public static Texture LoadCubemap(string name, string[] files)
        {
            Texture tex = Texture.LoadCubemap(files);
            // The same duplicate-name rule applies to cubemaps; the skybox registers itself under
            // "SKYBOX", so a second SkyboxMaterial would throw here.
            Textures.Add(name, tex);
            return tex;
        }

        /**
         * Get a texture given its name. If no texture with this name exists, load it from the textures folder.
         */
        public static Texture GetTexture(string name)
        {
            // A miss falls through to a disk load under the textures folder, so the name doubles
            // as a relative file path.
            if(Textures.ContainsKey(name))
                return Textures[name];
            else
                return LoadTexture(name, @"textures/" + name);
        }
    }
}

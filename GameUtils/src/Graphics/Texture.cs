/*
 * Image resource loaded either from a stream or from a file path. Exactly one of the two is set by
 * the constructors. The data is built from that source each time the factory provides one. Width
 * and Height read 0 until the data exists.
 */
using System;
using System.IO;
using GameUtils.Math;

using Vector2 = GameUtils.Math.Vector2;

namespace GameUtils.Graphics
{
    public class Texture : Resource<Data.TextureData>
    {
        private readonly Stream stream;
        private readonly string path;

        /// <summary>
        /// Both read IsCreated, so they report 0 before creation and after disposal.
        /// </summary>
        public int Width { get { if (!IsCreated) return 0; return Data.Width; } }
        public int Height { get { if (!IsCreated) return 0; return Data.Height; } }

        /// <summary>
        /// Checks Data for null rather than IsCreated, so it returns a zero vector only while no
        /// data has ever been created.
        /// </summary>
        public Vector2 Size
        { 
            get 
            {
                if (Data == null)
                    return new Vector2();

                return new Vector2(Data.Width, Data.Height); 
            } 
        }

        public Texture(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            this.stream = stream;
            this.path = null;
        }

        public Texture(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            this.stream = null;
            this.path = path;
        }

        /// <summary>
        /// Texture data has nothing to update after creation.
        /// </summary>
        protected override void ApplyChanges()
        {
            // Not necessary at now.
        }

        protected override Data.TextureData CreateData(Data.Factory factory)
        {
            // The stream source is preferred, and the path is used only when no stream was given.
            if (stream != null)
                return factory.CreateTexture(stream);
            else
                return factory.CreateTexture(path);
        }
    }
}

/*
 * Brush that paints with a texture and a wrap mode. It keeps its own lock and changed flags
 * alongside the opacity and transform state held by Brush. ApplyChanges pushes any flagged texture
 * or wrap-mode values and then calls the base to push opacity and transform. CreateData builds the
 * data from the current texture and wrap mode. Brush.DataCreated then adds opacity and transform
 * to that data.
 */
using System;

namespace GameUtils.Graphics
{
    public class TextureBrush : Brush<Data.TextureBrushData>
    {
        private readonly object locker;

        private Texture texture;
        private TextureWrapMode wrapMode;

        // All these state variables (fields) are accessed with locker locked.
        private bool textureChanged;
        private bool wrapModeChanged;

        public Texture Texture
        {
            get { return texture; }
            set 
            {
                // Null is rejected before the lock is taken, so the field always holds a texture.
                if (value == null)
                    throw new ArgumentNullException("value");

                lock (locker) 
                {
                    texture = value;
                    textureChanged = true;
                }
            }
        }

        public TextureWrapMode WrapMode
        {
            get { return wrapMode; }
            set 
            { 
                lock(locker) 
                {
                    wrapMode = value;
                    wrapModeChanged = true;
                }
            }
        }

        public TextureBrush(Texture texture)
        {
            if (texture == null)
                throw new ArgumentNullException("texture");
            this.texture = texture;

            locker = new object();
        }

        /// <summary>
        /// Its own lock is released before the base call, so this method never holds both locks at
        /// once.
        /// </summary>
        protected override void ApplyChanges()
        {
            lock (locker)
            {
                if (textureChanged)
                {
                    Data.Texture = texture;
                    textureChanged = false;
                }

                if(wrapModeChanged)
                {
                    Data.WrapMode = wrapMode;
                    wrapModeChanged = false;
                }
            }
            // The base call pushes any pending opacity or transform changes.
            base.ApplyChanges();
        }

        protected override Data.TextureBrushData CreateData(Data.Factory factory)
        {
            lock (locker) 
            {
                // No need to apply changes here, because Data is null.
                textureChanged = wrapModeChanged = false;

                var instance = factory.CreateTextureBrush(texture);
                instance.WrapMode = wrapMode;

                // Brush<T>.DataCreated handles opacity and transform stuffs.

                return instance;
            }
        }
    }
}

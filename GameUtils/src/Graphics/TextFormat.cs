/*
 * Text layout settings made of horizontal alignment, vertical alignment and word wrapping, each
 * kept with its own changed flag under a private lock. A property setter stores the value and
 * raises its flag. ApplyChanges later copies only the flagged values into the backing data and
 * clears those flags. CreateData builds a new instance from the current values, so pending flags
 * are dropped at that point.
 */
namespace GameUtils.Graphics
{
    public class TextFormat : Resource<Data.TextFormatData>
    {
        private readonly object locker;
        /// <summary>
        /// These three values are the settings that ApplyChanges and CreateData copy into the data.
        /// </summary>
        private HorizontalAlignment horizontalAlignment;
        private VerticalAlignment verticalAlignment;
        private WordWrapping wordWrapping;

        // All these fields must be accessed through locker.
        private bool hAlignChanged;
        private bool vAlignChanged;
        private bool wrappingChanged;

        public HorizontalAlignment HorizontalAlignment
        {
            get { return horizontalAlignment; }
            set 
            {
                lock (locker)
                {
                    horizontalAlignment = value;
                    hAlignChanged = true;
                }
            }
        }
        
        public VerticalAlignment VerticalAlignment
        {
            get { return verticalAlignment; }
            set 
            {
                lock (locker)
                {
                    verticalAlignment = value;
                    vAlignChanged = true;
                }
            }
        }

        public WordWrapping WordWrapping
        {
            get { return wordWrapping; }
            set 
            {
                lock (locker)
                {
                    wordWrapping = value;
                    wrappingChanged = true;
                }
            }
        }

        public TextFormat() 
        { 
            locker = new object();
        }

        /// <summary>
        /// The flags are tested one at a time, so changing only the wrapping touches one data
        /// property.
        /// </summary>
        protected override void ApplyChanges()
        {
            lock (locker)
            {
                // A flag can be set by more than one assignment, but only the last value is
                // copied.
                if (hAlignChanged)
                {
                    Data.HorizontalAlignment = horizontalAlignment;
                    hAlignChanged = false;
                }
                if (vAlignChanged)
                {
                    Data.VerticalAlignment = verticalAlignment;
                    vAlignChanged = false;
                }
                if (wrappingChanged)
                {
                    Data.WordWrapping = wordWrapping;
                    wrappingChanged = false;
                }
            }
        }

        protected override Data.TextFormatData CreateData(Data.Factory factory)
        {
            lock (locker)
            {
                // No need to apply changes here, because the Data is null.
                hAlignChanged = vAlignChanged = wrappingChanged = false;

                // The instance is filled in while the lock is held, so a setter running at the
                // same time cannot be lost between the copy and the flag reset.
                var instance = factory.CreateTextFormat();
                instance.HorizontalAlignment = horizontalAlignment;
                instance.VerticalAlignment = verticalAlignment;
                instance.WordWrapping = wordWrapping;

                return instance;
            }
        }
    }
}

/*
 * Base class for brushes that keeps opacity and an optional transform under a private lock and
 * tracks each with a changed flag. Setters only record the new value and raise its flag.
 * ApplyChanges copies just the flagged values into the backing data and clears the flags.
 * DataCreated copies the full current state into freshly created data instead.
 */
using GameUtils.Math;

namespace GameUtils.Graphics
{
    public abstract class Brush<T> : Resource<T>
        where T : Data.BrushData
    {
        private readonly object locker;

        private float opacity;
        private Matrix2x3 matrix;
        /// <summary>
        /// True while a custom matrix is set; false means the data should carry no transform.
        /// </summary>
        private bool transformed;

        // Access all these state variables (fields) with locker locked.
        private bool opacityChanged;
        private bool transformChanged;

        public float Opacity
        {
            get { return opacity; }
            set 
            { 
                lock(locker)
                {
                    // Values outside the range are clamped, so 1.5 becomes 1 and -0.2 becomes 0.
                    opacity = MathHelper.Clamp(value, 0f, 1f);
                    opacityChanged = true;
                } 
            }
        }

        protected Brush()
        {
            opacity = 1f;
            locker = new object();
        }
        
        protected override void DataCreated(T data)
        {
            lock (locker)
            {
                data.Opacity = opacity;
                if (transformed)
                    data.SetTransform(matrix);

                // No need to set changed to true here, there will be a ApplyChanges call.
                opacityChanged = transformChanged = false;
            }
        }

        protected override void ApplyChanges()
        {
            lock (locker)
            {
                if (opacityChanged)
                {
                    Data.Opacity = opacity;
                    opacityChanged = false;
                }

                if (transformChanged)
                {
                    // A cleared transform is pushed as a reset rather than as an identity matrix.
                    if (transformed)
                        Data.SetTransform(matrix);
                    else
                        Data.ResetTransform();

                    transformChanged = false;
                }
            }
        }

        public void SetTransform(Matrix2x3 matrix)
        {
            lock (locker)
            {
                this.matrix = matrix;
                transformed = true;
                transformChanged = true;
            }
        }

        public void ResetTransform()
        {
            lock (locker)
            {
                // Sets the matrix to identity so a later read of the field holds a neutral value.
                matrix = Matrix2x3.Identity;
                transformed = false;
                transformChanged = true;
            }
        }
    }
}

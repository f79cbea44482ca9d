/*
 * Holds one buffered frame of the intro animation; each Update derives every value from the
 * previous state plus the elapsed time. Scale, speed, rotation and elapsed time are copied forward
 * as numbers. The two brushes, however, are the same objects handed along, so opacity changes
 * build up on them across updates. Past 15 seconds every Update raises AnimationComplete, which
 * EngineIntro forwards only once.
 */
namespace GameUtils.Graphics
{
    using System;
    using System.Linq;
    using GameUtils.Math;

    partial class EngineIntro
    {
        public sealed class IntroState : IBufferedState<IntroState>, IDisposable
        {
            private float scaleSpeed;
            private double elapsedMilliseconds;

            internal IntroState()
            {
                // The gear starts five times larger and shrinks at one scale unit per second.
                this.GearScale = 5.0f;
                this.scaleSpeed = 1.0f;
            }

            public float GearScale { get; private set; }

            public float GearRotation { get; private set; }

            public SolidColorBrush GearBrush { get; private set; }

            public SolidColorBrush TextBrush { get; private set; }

            public event EventHandler AnimationComplete;

            /// <summary>
            /// Invokes the <see cref="EngineIntro.IntroState.AnimationComplete"/> event.
            /// </summary>
            /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
            private void OnAnimationComplete(EventArgs e)
            {
                if (this.AnimationComplete != null)
                {
                    this.AnimationComplete(this, e);
                }
            }

            void IBufferedState<IntroState>.Update(IntroState oldState, TimeSpan elapsed)
            {
                this.elapsedMilliseconds = oldState.elapsedMilliseconds + elapsed.TotalMilliseconds;

                // Speed drops by 0.125 per second and reaches zero at 8 s. Summed over those 8 s,
                // the scale falls by 8 − 4 = 4, so it lands on the floor of 1 at about that time.
                this.scaleSpeed = Math.Max(oldState.scaleSpeed - (0.125f * (float)elapsed.TotalSeconds), 0.0f);
                this.GearScale = Math.Max(oldState.GearScale - (this.scaleSpeed * (float)elapsed.TotalSeconds), 1.0f);

                // Turns at π/10 radians per second, which is one full turn every 20 seconds.
                this.GearRotation = oldState.GearRotation + ((MathHelper.PI / 10.0f) * (float)elapsed.TotalSeconds);

                this.GearBrush = oldState.GearBrush;

                // The first update that finds no earlier brush creates one. Every later update
                // reuses that same object.
                if (this.GearBrush == null)
                {
                    this.GearBrush = new SolidColorBrush(Color4.White);
                }
                else
                {
                    // From 10 s on, the gear fades by 0.5 opacity per second.
                    if (this.elapsedMilliseconds >= 10000.0d)
                    {
                        this.GearBrush.Opacity -= 0.5f * (float)elapsed.TotalSeconds;
                    }
                }

                this.TextBrush = oldState.TextBrush;

                if (this.TextBrush == null)
                {
                    // The text brush starts invisible.
                    this.TextBrush = new SolidColorBrush(Color4.White) { Opacity = 0.0f };
                }
                else
                {
                    // Between 5.5 s and 10 s the text fades in at 0.5 per second. From 10 s it
                    // fades out at the same rate as the gear.
                    if (this.elapsedMilliseconds >= 10000.0d)
                    {
                        this.TextBrush.Opacity -= 0.5f * (float)elapsed.TotalSeconds;
                    }
                    else
                    {
                        if (this.elapsedMilliseconds >= 5500.0d)
                        {
                            this.TextBrush.Opacity += 0.5f * (float)elapsed.TotalSeconds;
                        }
                    }
                }

                // Raised on every update from 15 s on; EngineIntro's flag limits its own event and
                // message to one.
                if (this.elapsedMilliseconds >= 15000.0d)
                {
                    this.OnAnimationComplete(EventArgs.Empty);
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            private bool disposed = false;

            private void Dispose(bool disposing)
            {
                // The flag makes repeated calls do nothing.
                if (!this.disposed)
                {
                    if (this.GearBrush != null)
                    {
                        this.GearBrush.Dispose();
                    }

                    if (this.TextBrush != null)
                    {
                        this.TextBrush.Dispose();
                    }

                    this.disposed = true;
                }
            }

            ~IntroState()
            {
                this.Dispose(false);
            }
        }
    }
}

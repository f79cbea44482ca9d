namespace GameUtils.Graphics
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents the animation provided by the GameEngine when starting the application.
    /// </summary>
    public sealed partial class EngineIntro : RegistrationContext<EngineIntro.IntroState>, IDisposable
    {
        private readonly List<EngineIntro.IntroState> updateables;
        private readonly EngineIntro.IntroRenderer renderer;

        /// <summary>
        /// Every buffer keeps raising its own completion on each update after 15 seconds. This flag
        /// limits the event and the message to a single delivery per intro.
        /// </summary>
        private bool eventRisen;

        /// <summary>
        /// Initializes a new instance of the <see cref="EngineIntro"/> class.
        /// </summary>
        public EngineIntro()
        {
            // Sized for two buffers. The list grows if CreateBuffer is called more often.
            this.updateables = new List<EngineIntro.IntroState>(2);
            this.renderer = new EngineIntro.IntroRenderer();
        }

        /// <summary>
        /// Occurs when this <see cref="EngineIntro"/> is completely passed by the GameEngine.
        /// </summary>
        public event EventHandler AnimationComplete;

        /// <summary>
        /// Invokes the <see cref="EngineIntro.AnimationComplete"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnAnimationComplete(EventArgs e)
        {
            if (!this.eventRisen)
            {
                this.eventRisen = true;

                if (this.AnimationComplete != null)
                {
                    this.AnimationComplete(this, e);
                }

                // Posted after local handlers have run. Like the event, it is sent only once.
                GameEngine.PostMessage(new AnimationCompleteMessage());
            }
        }

        /// <summary>
        /// Creates a buffer of this <see cref="EngineIntro"/>.
        /// </summary>
        /// <returns>A new <see cref="IntroState"/> buffer.</returns>
        protected internal override IntroState CreateBuffer()
        {
            var state = new IntroState();

            this.updateables.Add(state);
            // Each buffer forwards its completion to this context. The handler references this
            // context, so each buffer keeps it reachable.
            state.AnimationComplete += (sender, e) => this.OnAnimationComplete(e);

            return state;
        }

        /// <summary>
        /// Gets the <see cref="IStateRenderer{TState}"/> associated with the <see cref="EngineIntro"/>.
        /// </summary>
        /// <value>
        /// The <see cref="IStateRenderer{TState}"/> associated with the <see cref="EngineIntro"/>.
        /// </value>
        protected internal override IStateRenderer<IntroState> Renderer
        {
            get
            {
                return this.renderer;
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
            if (!this.disposed)
            {
                // Every buffer handed out by CreateBuffer is owned by this context and is disposed
                // with it, but not from the finalizer, where they may already be finalized.
                if (disposing)
                {
                    foreach (var item in updateables)
                    {
                        item.Dispose();
                    }

                    this.renderer.Dispose();
                }

                this.disposed = true;
            }
        }

        ~EngineIntro()
        {
            this.Dispose(false);
        }
    }
}

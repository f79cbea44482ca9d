namespace GameUtils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using GameUtils.Graphics;

    /// <summary>
    /// Runs the game loop on its own thread. Each tick delivers the queued messages, updates every
    /// registered context from its previous state and, while a <see cref="Renderer"/> is
    /// registered, draws a frame.
    /// </summary>
    public static class GameEngine
    {
        /// <summary>
        /// Guards every list below and is held for a whole tick, so registrations and removals
        /// from other threads happen between two ticks.
        /// </summary>
        private static readonly object locker = new object();

        private static readonly LinkedList<IEngineComponent> components = new LinkedList<IEngineComponent>();
        private static readonly LinkedList<IMessageListener> listeners = new LinkedList<IMessageListener>();
        private static readonly Queue<EngineMessage> messages = new Queue<EngineMessage>();
        private static readonly List<IContext> contexts = new List<IContext>();

        /// <summary>
        /// Resources wait here, in the order they registered, until the loop makes their data on
        /// the renderer's factory; then they move to <see cref="resources"/>.
        /// </summary>
        private static readonly LinkedList<IFactoryDependentResource> pendingResources = new LinkedList<IFactoryDependentResource>();
        private static readonly LinkedList<IFactoryDependentResource> resources = new LinkedList<IFactoryDependentResource>();

        private static Renderer renderer;
        private static Control surface;
        private static PresentationOption presentationOption;
        private static AntiAliasMode antiAliasMode;

        private static Thread loop;
        private static volatile bool running;

        private static EngineIntro intro;
        private static IDisposable introContext;

        static GameEngine()
        {
            RegisterMessageListener<AnimationCompleteMessage>(message => RemoveIntro());
        }

        /// <summary>
        /// Starts the game loop for the specified surface and plays the <see cref="EngineIntro"/>.
        /// </summary>
        public static void Initialize(Control surface, PresentationOption presentationOption, AntiAliasMode antiAliasMode)
        {
            lock (locker)
            {
                if (loop != null)
                    throw new InvalidOperationException("The engine is already running.");

                GameEngine.surface = surface;
                GameEngine.presentationOption = presentationOption;
                GameEngine.antiAliasMode = antiAliasMode;

                intro = new EngineIntro();
                introContext = RegisterContext(intro);

                running = true;
                loop = new Thread(Run) { IsBackground = true, Name = "GameEngine" };
                loop.Start();
            }
        }

        /// <summary>
        /// Stops the game loop and waits for its thread to end.
        /// </summary>
        public static void Shutdown()
        {
            Thread thread;
            lock (locker)
            {
                thread = loop;
                loop = null;
                running = false;
            }

            if (thread != null)
                thread.Join();

            RemoveIntro();
        }

        /// <summary>
        /// Registers a component, refused when it and a registered component are not compatible to
        /// each other. A <see cref="Renderer"/> is initialized with the surface and draws the
        /// following frames.
        /// </summary>
        public static EngineHandle RegisterComponent(IEngineComponent component)
        {
            lock (locker)
            {
                foreach (IEngineComponent registered in components)
                {
                    if (!registered.IsCompatibleTo(component) || !component.IsCompatibleTo(registered))
                        throw new ArgumentException("The component is not compatible to a registered component.", "component");
                }

                var newRenderer = component as Renderer;
                if (newRenderer != null)
                {
                    newRenderer.Initialize(surface, presentationOption, antiAliasMode);
                    renderer = newRenderer;
                }

                var handle = new EngineHandle(components, components.AddLast(component), locker);
                handle.Disposed += ComponentRemoved;
                return handle;
            }
        }

        /// <summary>
        /// When the renderer leaves, every resource releases its data and waits for the next one.
        /// </summary>
        private static void ComponentRemoved(object sender, EventArgs e)
        {
            lock (locker)
            {
                if (((EngineHandle)sender).Component != renderer)
                    return;

                renderer = null;
                while (resources.Last != null)
                {
                    var node = resources.Last;
                    resources.RemoveLast();
                    node.Value.FactoryChanged(null);
                    pendingResources.AddFirst(node);
                }
            }
        }

        /// <summary>
        /// Registers a context; the engine creates its buffers, updates and renders it each tick
        /// until the returned handle is disposed.
        /// </summary>
        public static IDisposable RegisterContext<TState>(RegistrationContext<TState> context)
            where TState : IBufferedState<TState>
        {
            var registered = new Context<TState>(context);
            lock (locker)
                contexts.Add(registered);
            return registered;
        }

        public static MessageListenerHandle RegisterMessageListener<TMessage>(Action<TMessage> callback)
            where TMessage : EngineMessage
        {
            lock (locker)
                return new MessageListenerHandle(listeners, listeners.AddLast(new MessageListener<TMessage>(callback)), locker);
        }

        /// <summary>
        /// Queues the message; the loop delivers it to the listeners on its next tick.
        /// </summary>
        public static void PostMessage(EngineMessage message)
        {
            lock (locker)
                messages.Enqueue(message);
        }

        internal static ResourceHandle RegisterResource(IFactoryDependentResource resource)
        {
            lock (locker)
                return new ResourceHandle(pendingResources.AddLast(resource), locker);
        }

        private static void RemoveIntro()
        {
            lock (locker)
            {
                if (intro == null)
                    return;

                introContext.Dispose();
                intro.Dispose();
                intro = null;
            }
        }

        private static void Run()
        {
            var watch = Stopwatch.StartNew();
            while (running)
            {
                TimeSpan elapsed = watch.Elapsed;
                watch.Restart();

                lock (locker)
                    Tick(elapsed);

                // Lets other threads take the lock between two ticks.
                Thread.Sleep(1);
            }
        }

        private static void Tick(TimeSpan elapsed)
        {
            // Messages posted while these are delivered wait for the next tick.
            for (int count = messages.Count; count > 0; count--)
            {
                EngineMessage message = messages.Dequeue();
                foreach (IMessageListener listener in listeners.ToArray())
                    listener.PushMessage(message);
                message.Processed = true;
            }

            foreach (IContext context in contexts.ToArray())
                context.Update(elapsed);

            if (renderer == null)
                return;

            Graphics.Data.Factory factory = renderer.Factory;
            while (pendingResources.First != null)
            {
                var node = pendingResources.First;
                pendingResources.RemoveFirst();
                node.Value.FactoryChanged(factory);
                resources.AddLast(node);
            }

            foreach (IFactoryDependentResource resource in resources)
                resource.ApplyChanges();

            renderer.BeginRender();
            renderer.Clear(Color4.Black);
            foreach (IContext context in contexts.OrderBy(context => context.DepthPosition))
                context.Render(renderer);
            renderer.EndRender();
        }

        private interface IContext
        {
            float DepthPosition { get; }

            void Update(TimeSpan elapsed);

            void Render(Renderer renderer);
        }

        /// <summary>
        /// Holds the two buffers of a registered context: each tick the one not shown is updated
        /// from the shown one and becomes the current state.
        /// </summary>
        private sealed class Context<TState> : IContext, IDisposable
            where TState : IBufferedState<TState>
        {
            private readonly RegistrationContext<TState> context;
            private readonly TState[] buffers;
            private int current;

            public Context(RegistrationContext<TState> context)
            {
                this.context = context;
                this.buffers = new[] { context.CreateBuffer(), context.CreateBuffer() };
            }

            public float DepthPosition
            {
                get { return this.context.Renderer.DepthPosition; }
            }

            public void Update(TimeSpan elapsed)
            {
                int next = (this.current + 1) % this.buffers.Length;
                this.buffers[next].Update(this.buffers[this.current], elapsed);
                this.current = next;
                this.context.CurrentState = this.buffers[next];
            }

            public void Render(Renderer renderer)
            {
                this.context.Renderer.Render(this.context.CurrentState, renderer);
            }

            public void Dispose()
            {
                lock (locker)
                    contexts.Remove(this);
            }
        }

        private sealed class MessageListener<TMessage> : IMessageListener
            where TMessage : EngineMessage
        {
            private readonly Action<TMessage> callback;

            public MessageListener(Action<TMessage> callback)
            {
                this.callback = callback;
            }

            public void PushMessage(EngineMessage message)
            {
                var typed = message as TMessage;
                if (typed != null)
                    this.callback(typed);
            }
        }
    }
}

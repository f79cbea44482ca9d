/*
 * Opens an 800×600 window and starts the engine on it with a renderer chosen by the first
 * argument. If a second argument names a sound file, the CSCore audio engine plays it. Keyboard
 * and mouse states go to the console through LogListener, which hands each state to the logger.
 * Components are registered with GameEngine only after Initialize, and each device is initialized
 * on the form before it starts capturing. Application.Run blocks until the form closes; the close
 * handler undoes what was started before the loop returns.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GameUtils;
using GameUtils.Audio;
using GameUtils.Audio.CsCore;
using GameUtils.Graphics;
using GameUtils.Input;
using GameUtils.Input.DefaultDevices;
using GameUtils.Logging;
using GameUtils.Renderers.Direct2D1;
using GameUtils.Renderers.Direct2D1_1;
using GameUtils.Renderers.Gdi;

namespace GameUtils.Example
{
    /// <summary>
    /// Shows the engine intro in a window, plays the WAV file, if given, and writes the keyboard and
    /// mouse states to the console: Example.exe [gdi|direct2d1|direct2d1_1] [sound.wav]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var form = new Form { Text = "GameUtils", ClientSize = new Size(800, 600) };
            GameEngine.Initialize(form, PresentationOption.Limited, AntiAliasMode.AntiAlias);
            // With no arguments the GDI renderer is used; an unknown name throws from
            // CreateRenderer before the window is ever shown.
            GameEngine.RegisterComponent(CreateRenderer(args.Length > 0 ? args[0] : "gdi"));

            AudioHandle sound = null;
            if (args.Length > 1)
            {
                var audio = new CSCoreEngine();
                GameEngine.RegisterComponent(audio);
                // sound stays null without a second argument, which is why the close handler
                // checks it before disposing.
                sound = audio.CreateHandle(args[1]);
                sound.Play();
            }

            // VisualStudioTrace writes through Trace, so this console listener is what makes the
            // logged input visible.
            Trace.Listeners.Add(new ConsoleTraceListener());
            var logger = new VisualStudioTrace();
            var keyboard = new Keyboard();
            var mouse = new Mouse();
            keyboard.Initialize(form);
            mouse.Initialize(form);
            GameEngine.RegisterComponent(keyboard);
            GameEngine.RegisterComponent(mouse);
            // string.Join over no pressed keys yields an empty string, so a state with nothing
            // pressed logs just "Keys: ".
            keyboard.RegisterListener(new LogListener<KeyboardState>(logger, state => "Keys: " + string.Join(", ", state.PressedKeys)));
            mouse.RegisterListener(new LogListener<MouseState>(logger, state => string.Format(
                "Mouse: {0} moved {1},{2} at {3},{4} wheel {5}",
                state.PressedButtons, state.RelativeX, state.RelativeY, state.AbsoluteX, state.AbsoluteY, state.Delta)));
            keyboard.BeginCapture();
            mouse.BeginCapture();

            // Runs on the UI thread once the form has closed, just before Application.Run returns
            // and Main ends.
            form.FormClosed += (sender, e) =>
            {
                keyboard.EndCapture();
                mouse.EndCapture();
                if (sound != null)
                    sound.Dispose();
                GameEngine.Shutdown();
            };

            Application.Run(form);
        }

        private static Renderer CreateRenderer(string name)
        {
            // Names are matched exactly and case-sensitively, so "GDI" or "Direct2D1" throws
            // ArgumentException.
            switch (name)
            {
                case "gdi":
                    return new GdiRenderer();
                case "direct2d1":
                    return new Direct2D1Renderer();
                case "direct2d1_1":
                    return new Direct2D1_1Renderer();
                default:
                    throw new ArgumentException("Unknown renderer: " + name);
            }
        }

        /// <summary>
        /// One generic class serves both devices: the format function turns a keyboard or mouse
        /// state into text, and each state received is logged as low-priority information.
        /// </summary>
        private sealed class LogListener<TState> : IInputListener<TState>
        {
            private readonly Logger logger;
            private readonly Func<TState, string> format;

            public LogListener(Logger logger, Func<TState, string> format)
            {
                this.logger = logger;
                this.format = format;
            }

            public void OnInputReceived(TState state)
            {
                logger.Log(format(state), LogMessageKind.Information, LogMessagePriority.Low);
            }
        }
    }
}

using System;
using System.Drawing;
using System.Windows.Forms;
using GameUtils;
using GameUtils.Audio;
using GameUtils.Audio.CsCore;
using GameUtils.Graphics;
using GameUtils.Renderers.Direct2D1;
using GameUtils.Renderers.Direct2D1_1;
using GameUtils.Renderers.Gdi;

namespace GameUtils.Example
{
    /// <summary>
    /// Shows the engine intro in a window and plays the WAV file, if given: Example.exe [gdi|direct2d1|direct2d1_1] [sound.wav]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var form = new Form { Text = "GameUtils", ClientSize = new Size(800, 600) };
            GameEngine.Initialize(form, PresentationOption.Limited, AntiAliasMode.AntiAlias);
            GameEngine.RegisterComponent(CreateRenderer(args.Length > 0 ? args[0] : "gdi"));

            AudioHandle sound = null;
            if (args.Length > 1)
            {
                var audio = new CSCoreEngine();
                GameEngine.RegisterComponent(audio);
                sound = audio.CreateHandle(args[1]);
                sound.Play();
            }

            form.FormClosed += (sender, e) =>
            {
                if (sound != null)
                    sound.Dispose();
                GameEngine.Shutdown();
            };

            Application.Run(form);
        }

        private static Renderer CreateRenderer(string name)
        {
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
    }
}

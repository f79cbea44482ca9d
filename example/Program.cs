using System;
using System.Drawing;
using System.Windows.Forms;
using GameUtils;
using GameUtils.Graphics;
using GameUtils.Renderers.Gdi;

namespace GameUtils.Example
{
    /// <summary>
    /// Shows the engine intro in a window: Example.exe [gdi]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var form = new Form { Text = "GameUtils", ClientSize = new Size(800, 600) };
            GameEngine.Initialize(form, PresentationOption.Limited, AntiAliasMode.AntiAlias);
            GameEngine.RegisterComponent(CreateRenderer(args.Length > 0 ? args[0] : "gdi"));
            form.FormClosed += (sender, e) => GameEngine.Shutdown();

            Application.Run(form);
        }

        private static Renderer CreateRenderer(string name)
        {
            switch (name)
            {
                case "gdi":
                    return new GdiRenderer();
                default:
                    throw new ArgumentException("Unknown renderer: " + name);
            }
        }
    }
}

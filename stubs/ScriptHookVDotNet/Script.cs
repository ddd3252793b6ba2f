// Stand-in for ScriptHookVDotNet (GTA V's .NET script host): scripts, screen and game time, with no game behind them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public int Interval { get; set; }
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Here Wait only moves the game clock forward. In ScriptHookVDotNet it pauses the calling
        /// script while the game runs on.
        /// </summary>
        public static void Wait(int ms)
        {
            Game.GameTime += ms;
        }

        // What the host does in the game: raise a script's Tick, hand it a key.
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseKeyDown(KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
        }
    }

    public static class Game
    {
        public static int GameTime { get; set; }
        public static Player Player { get; } = new Player();
    }

    public sealed class Player
    {
        public Ped Character { get; set; }
    }

    public interface UIElement
    {
        void Draw();
        void Draw(Size offset);
    }

    public class UIRectangle : UIElement
    {
        public Point Position { get; set; }
        public Size Size { get; set; }
        public Color Color { get; set; }

        public UIRectangle(Point position, Size size, Color color)
        {
            Position = position;
            Size = size;
            Color = color;
        }

        public void Draw()
        {
            Draw(Size.Empty);
        }

        public virtual void Draw(Size offset)
        {
            UI.Record("box " + Color.Name + " " + Size.Width + "x" + Size.Height, Position + offset);
        }
    }

    public class UIContainer : UIRectangle
    {
        public List<UIElement> Items { get; } = new List<UIElement>();

        public UIContainer(Point position, Size size, Color color) : base(position, size, color)
        {
        }

        public override void Draw(Size offset)
        {
            base.Draw(offset);
            foreach (var item in Items)
            {
                item.Draw(offset + new Size(Position));
            }
        }
    }

    public class UIText : UIElement
    {
        public string Caption { get; set; }
        public Point Position { get; set; }

        /// <summary>
        /// Scale, colour, font and centring are dropped here, whereas ScriptHookVDotNet keeps them
        /// for drawing.
        /// </summary>
        public UIText(string caption, Point position, float scale, Color color, Font font, bool centered)
        {
            Caption = caption;
            Position = position;
        }

        public void Draw()
        {
            Draw(Size.Empty);
        }

        public void Draw(Size offset)
        {
            UI.Record("\"" + Caption + "\"", Position + offset);
        }
    }

    public static class UI
    {
        public const int WIDTH = 1280;
        public const int HEIGHT = 720;

        // What lands on screen, for the host's part to read and clear.
        public static readonly List<string> Drawn = new List<string>();
        public static string Subtitle;

        public static void ShowSubtitle(string message)
        {
            Subtitle = message;
        }

        /// <summary>
        /// The duration is ignored here, whereas ScriptHookVDotNet shows the subtitle for that many
        /// milliseconds.
        /// </summary>
        public static void ShowSubtitle(string message, int duration)
        {
            Subtitle = message;
        }

        internal static void Record(string what, Point at)
        {
            Drawn.Add(what + " at " + at.X + "," + at.Y);
        }
    }

    public enum Font
    {
        HouseScript = 1,
        ChaletComprimeCologne = 4,
        Pricedown = 7
    }
}

// Stand-in for the Bunifu UI controls (a commercial WinForms library that is not served here):
// plain WinForms controls with only the members that ValteRo and its InitializeComponent use.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Bunifu.Framework.UI
{
    public class BunifuCustomLabel : Label
    {
    }

    public class BunifuImageButton : Button
    {
    }

    public class BunifuGradientPanel : Panel
    {
    }

    public class BunifuDragControl : Component
    {
    }

    public class BunifuElipse : Component
    {
    }

    public class BunifuCircleProgressbar : Control
    {
        private int value;

        public bool LabelVisible { get; set; }

        public int Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int size = System.Math.Min(Width, Height) - 8;
            using (Pen back = new Pen(Color.Gainsboro, 6))
            using (Pen fill = new Pen(Color.SeaGreen, 6))
            {
                e.Graphics.DrawEllipse(back, 4, 4, size, size);
                e.Graphics.DrawArc(fill, 4, 4, size, size, -90, 360 * value / 100);
            }
            if (LabelVisible)
            {
                TextRenderer.DrawText(e.Graphics, value.ToString(), Font, new Rectangle(4, 4, size, size), ForeColor);
            }
        }
    }
}

namespace Bunifu.UI.WinForms
{
    public class BunifuPages : TabControl
    {
    }

    public class BunifuFormDock : Component
    {
    }
}

namespace Bunifu.UI.WinForms.BunifuButton
{
    public class BunifuButton : Button
    {
        public Color IdleFillColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        public Color IdleBorderColor
        {
            get { return FlatAppearance.BorderColor; }
            set
            {
                FlatStyle = FlatStyle.Flat;
                FlatAppearance.BorderColor = value;
            }
        }

        public Image IdleIconLeftImage
        {
            get { return Image; }
            set
            {
                Image = value;
                ImageAlign = ContentAlignment.MiddleLeft;
            }
        }
    }
}

namespace BunifuAnimatorNS
{
    public class BunifuTransition : Component
    {
    }
}

// Stand-in for the DevExpress.XtraEditors controls that HotlineForm uses, which no registry here
// serves: plain Windows Forms controls with only the members that HotlineForm calls.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        public bool AllowHtmlString { get; set; }
    }

    public class AppearanceObject
    {
        private readonly Control owner;
        private Font font;

        internal AppearanceObject(Control owner)
        {
            this.owner = owner;
            Options = new AppearanceOptions(this);
        }

        public AppearanceOptions Options { get; }

        public Font Font
        {
            get { return font; }
            set { font = value; Apply(); }
        }

        // While UseFont is set the control draws in Font; else in its parent's font.
        internal void Apply()
        {
            owner.Font = Options.UseFont ? font : null;
        }
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject appearance;
        private bool useFont;

        internal AppearanceOptions(AppearanceObject appearance)
        {
            this.appearance = appearance;
        }

        public bool UseFont
        {
            get { return useFont; }
            set { useFont = value; appearance.Apply(); }
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public void BeginInit() { }

        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
    }
}

// Stand-in for the plug-in framework RemObjects.Hydra, which can't be had here. It holds only what the
// plug-in uses: the visual plug-in base control, the two marker attributes and the cross-platform
// interface marker. The real host program loads plug-ins through the framework; this is no host.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace RemObjects.Hydra
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class VisualPluginAttribute : Attribute { }

    /// <summary>A plug-in that shows itself as a control inside the host's window.</summary>
    public class VisualPlugin : UserControl
    {
        const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;

        /// <summary>When true, keys meant for a child control reach this control's KeyDown and KeyUp
        /// first, as Form.KeyPreview does; a handled key goes no further.</summary>
        public bool KeyPreview { get; set; }

        /// <summary>The toolbars the plug-in hands to the host.</summary>
        public Collection<ToolStrip> Toolbars { get; } = new Collection<ToolStrip>();

        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (KeyPreview)
            {
                KeyEventArgs e = new KeyEventArgs((Keys)(int)(long)m.WParam | ModifierKeys);
                switch (m.Msg)
                {
                    case WM_KEYDOWN:
                    case WM_SYSKEYDOWN:
                        OnKeyDown(e);
                        break;
                    case WM_KEYUP:
                    case WM_SYSKEYUP:
                        OnKeyUp(e);
                        break;
                }
                if (e.Handled) return true;
            }
            return base.ProcessKeyPreview(ref m);
        }
    }
}

namespace RemObjects.Hydra.CrossPlatform
{
    /// <summary>Marker of the interfaces that cross between the host and a plug-in.</summary>
    public interface IHYCrossPlatformInterface { }
}

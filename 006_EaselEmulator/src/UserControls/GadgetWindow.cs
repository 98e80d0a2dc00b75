using System.Collections;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace EaselEmulator.UserControls
{
    /// <summary>
    /// The side panel with the gadgets of the loaded mediascape: the control of each IGadget
    /// object (the device's software buttons and the like), stacked in script order.
    /// </summary>
    public class GadgetWindow : Panel
    {
        private readonly ArrayList _gadgetControls = new ArrayList();

        public void SetupGadgets()
        {
            ClearGadgets();
            if (MediascapeManager.Mediascape == null)
                return;
            ScriptWalker walker = new ScriptWalker();
            walker.ItemFound += new ScriptWalker.ItemEventHandler(Walker_ItemFound);
            walker.WalkScript(MediascapeManager.Mediascape);
            SuspendLayout();
            // Docked to the top in reverse, so the first gadget is the top one.
            for (int i = _gadgetControls.Count - 1; i >= 0; i--)
            {
                Control control = (Control)_gadgetControls[i];
                control.Dock = DockStyle.Top;
                Controls.Add(control);
            }
            ResumeLayout();
        }

        public void ClearGadgets()
        {
            // The controls belong to their objects, which dispose them; they are only taken out.
            foreach (Control control in _gadgetControls)
                Controls.Remove(control);
            _gadgetControls.Clear();
        }

        private void Walker_ItemFound(IScriptObject ob)
        {
            IGadget gadget = ob as IGadget;
            if (gadget != null && gadget.GadgetControl != null)
                _gadgetControls.Add(gadget.GadgetControl);
        }
    }
}

/*
 * Runs a script method or handler on a script object, first asking the user for argument values in
 * a ParametersForm when the target takes any. RunMethod builds parameter descriptions by
 * reflection, while RunHandler uses the ones the Handler carries. Both invoke only when the dialog
 * returns OK, and call with an empty argument array when there are no parameters.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using GartaFen.Core;
using GartaFen.Core.Interfaces;
using GartaFen.Core.Utils;

namespace EaselEmulator {
    public class EmulatorUtils
    {
        public static void RunMethod(MethodInfo m, IScriptObject ob, string title)
        {
            // A null object or method makes the call a no-op with no dialog.
            if (ob == null || m == null)
                return;

            //build parameter list:
            ArrayList parameters = new ArrayList();
            foreach (ParameterInfo p in m.GetParameters())
                parameters.Add(new Handler.Parameter(p.Name, p.ParameterType, TypeUtils.GetDescription(p.ParameterType)));

            //invoke:
            if (parameters.Count > 0)
            {
                // The typed ToArray yields the Handler.Parameter array the form needs.
                ParametersForm f = new ParametersForm((Handler.Parameter[])parameters.ToArray(typeof(Handler.Parameter)), title);
                f.Description = TypeUtils.GetMethodDescription(m);
                // The form's Results become the invoke arguments. Cancelling skips the call.
                if (f.ShowDialog() == DialogResult.OK)
                    m.Invoke(ob, f.Results);
                f.Dispose();
            }
            else
                m.Invoke(ob, new Object[] { });
        }

        public static void RunHandler(Handler h, IScriptObject ob, string title)
        {
            if (ob == null || h == null)
                return;

            if (h.Parameters.Length > 0)
            {
                ParametersForm f = new ParametersForm(h.Parameters, title);
                f.Description = h.Description;
                if (f.ShowDialog() == DialogResult.OK)
                    h.Invoke(ob, f.Results);
                f.Dispose();
            }
            else
                h.Invoke(ob, new Object[] { });
        }
    }
}

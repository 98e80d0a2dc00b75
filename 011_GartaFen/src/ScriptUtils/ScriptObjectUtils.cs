using System;
using System.Collections;
using GartaFen.Core;
using GartaFen.Core.Interfaces;

namespace GartaFen.ScriptUtils
{
	/// <summary>
	/// Finds script objects in the tree under a root object.
	/// </summary>
	public class ScriptObjectUtils
	{
		/// <summary>
		/// Every object below root, at any depth, root itself left out.
		/// </summary>
		public static IScriptObject[] GetChildObjectsRecursive(IScriptObject root)
		{
			ArrayList found = new ArrayList();
			ScriptWalker walker = new ScriptWalker();
			walker.ItemFound += delegate(IScriptObject ob) { if (ob != root) found.Add(ob); };
			walker.WalkScript(root);
			return (IScriptObject[])found.ToArray(typeof(IScriptObject));
		}

		/// <summary>
		/// The objects under root (root included) of the given type: that type only when
		/// exactType, else any type that can be assigned to it.
		/// </summary>
		public static IScriptObject[] FindScriptObjectsOfType(Type type, IScriptObject root, bool exactType)
		{
			ArrayList found = new ArrayList();
			ScriptWalker walker = new ScriptWalker();
			walker.ItemFound += delegate(IScriptObject ob)
			{
				if (exactType ? ob.GetType() == type : type.IsInstanceOfType(ob))
					found.Add(ob);
			};
			walker.WalkScript(root);
			return (IScriptObject[])found.ToArray(typeof(IScriptObject));
		}

		/// <summary>
		/// The first object under root (root included) with the given name, or null.
		/// </summary>
		public static IScriptObject FindScriptObject(string name, IScriptObject root)
		{
			IScriptObject found = null;
			ScriptWalker walker = new ScriptWalker();
			walker.ItemFound += delegate(IScriptObject ob) { if (found == null && ob.Name == name) found = ob; };
			walker.WalkScript(root);
			return found;
		}
	}
}

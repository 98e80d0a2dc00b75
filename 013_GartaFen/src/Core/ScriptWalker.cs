namespace GartaFen.Core
{
	/// <summary>
	/// Depth-first, pre-order walk. Each object is reported before its children, and nested
	/// collections are walked recursively.
	/// </summary>
	public class ScriptWalker
	{
		public delegate void ItemEventHandler(Interfaces.IScriptObject ob);
		public event ItemEventHandler ItemFound;

		public virtual void WalkScript(Interfaces.IScriptObject root)
		{
			if (root == null)
			{
				return;
			}
			if (ItemFound != null)
			{
				ItemFound(root);
			}
			if (root is Interfaces.IScriptCollection)
			{
				Interfaces.IScriptCollection collection = (Interfaces.IScriptCollection)root;
				if (collection.Items != null) 
				{
					foreach(Interfaces.IScriptObject ob in collection.Items)
					{
						WalkScript(ob);
					}
				}
			}
		}
	}
}

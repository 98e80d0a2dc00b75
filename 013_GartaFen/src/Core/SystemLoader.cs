using System;
using System.IO;
using System.Collections;
using System.Reflection;

namespace GartaFen.Core
{
	/// <summary>
	/// Knows the assemblies that hold script object types: the core and the extension modules.
	/// </summary>
	public class SystemLoader
	{
		private static ArrayList _assemblies = new ArrayList(new Assembly[] { typeof(SystemLoader).Assembly });

		public static Assembly[] ScriptObjectAssemblies
		{
			get { return (Assembly[])_assemblies.ToArray(typeof(Assembly)); }
		}

		/// <summary>
		/// Loads every dll of the directory as an extension module.
		/// </summary>
		public void LoadExtensionModules(string directory)
		{
			if (!Directory.Exists(directory))
			{
				Tracer.Warning("Extensions directory '{0}' does not exist", directory);
				return;
			}
			foreach (string file in Directory.GetFiles(directory, "*.dll"))
			{
				try
				{
					Assembly assembly = Assembly.LoadFrom(file);
					if (!_assemblies.Contains(assembly))
						_assemblies.Add(assembly);
				}
				catch (Exception e)
				{
					Tracer.Error("Can't load extension module '{0}'. {1}", file, e.Message);
				}
			}
		}

		/// <summary>
		/// Makes the script object types of every loaded assembly known to the XmlSerializer.
		/// </summary>
		public void AddTypesFromAllAssemblies()
		{
			foreach (Assembly assembly in _assemblies)
				XmlSerializer.AddAssemblyTypes(assembly);
		}
	}

	/// <summary>
	/// The system's configuration, handed to the MediascapeManager.
	/// </summary>
	public class SystemConfig
	{
	}
}

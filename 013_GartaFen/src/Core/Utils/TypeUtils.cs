using System;
using System.ComponentModel;
using System.Collections;
using System.Reflection;
using System.Text;

using GartaFen.Attributes.Assembly;
using GartaFen.Attributes.Type;
using GartaFen.Core.Interfaces;

namespace GartaFen.Core.Utils
{
	/// <summary>
	/// A utility class for manipulating types and their attributes
	/// </summary>
	public class TypeUtils
	{

        /// <summary>
        /// Non Script Methods 
        /// </summary>
        private static ArrayList _nonScriptMethods = new ArrayList(new String[] { "GetTypeCode", "CompareTo", "GetHashCode", "GetType", "Equals", "ToString", "Dispose" });


		/// <summary>
		/// Returns the script accessible public methods for the specifed type.
		/// The 'script accesible' methods are those that are not marked as
		/// non-browsable. Accessors and common framework methods are
		/// excluded.
		/// </summary>
		/// <param name="t"></param>
		/// <param name="wantStatic"></param>
		/// <returns></returns>
		public static MethodInfo[] GetMethods(Type t, bool wantStatic)
		{
			MethodInfo[] mis;
			if (wantStatic)
				mis = t.GetMethods(BindingFlags.Public | BindingFlags.Static);
			else
				mis = t.GetMethods(BindingFlags.Public | BindingFlags.Instance);
            
			ArrayList allowedMis = new ArrayList();
			foreach (MethodInfo mi in mis)
			{
				object[] attrs = mi.GetCustomAttributes(typeof(BrowsableAttribute), true);
				// Only the first BrowsableAttribute found is checked. A member with no such
				// attribute counts as browsable.
				if (attrs == null || attrs.Length <= 0 || ((BrowsableAttribute)attrs[0]).Browsable)
				{
					string name = mi.Name;
					// Filtering is by name prefix, so an ordinary method whose name starts with
					// get_, set_, add_ or remove_ is dropped too.
					if (!(name.StartsWith("get_"))	&&
						!(name.StartsWith("set_"))	&& 
						!(name.StartsWith("add_"))	&& 
						!(name.StartsWith("remove_")) && 
                        !(_nonScriptMethods.Contains(name)))
					{
						allowedMis.Add(mi);
					}
				}
			}

			return (MethodInfo[])allowedMis.ToArray(typeof(MethodInfo));
		}

		/// <summary>
		/// Returns the script accessible public fields for the specified type
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static FieldInfo[] GetFields(Type t)
		{
			// Only public static fields are returned; instance fields never appear.
			FieldInfo[] fis = t.GetFields(BindingFlags.Public | BindingFlags.Static);
			ArrayList fields = new ArrayList();
			foreach (FieldInfo fi in fis)
			{
				object[] attrs = fi.GetCustomAttributes(typeof(BrowsableAttribute), true);
				if (attrs == null || attrs.Length <= 0 || ((BrowsableAttribute)attrs[0]).Browsable)
				{
					if (t.IsEnum && fi.Name == "value__")
					{
						//Do not add the internal enum value field
					}
					else
					{
						fields.Add(fi);
					}
				}
			}
			return (FieldInfo[])fields.ToArray(typeof(FieldInfo));
		}



		/// <summary>
		/// Returns the script accessible public properties for the specifed type. The
		/// 'script accesible' properties are the browsable readable and writable ones,
		/// plus the read only ones when requested. Handlers are excluded.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static PropertyInfo[] GetProperties(Type t, bool readOnly, bool wantStatic)
		{
			ArrayList allowedPis = new ArrayList();
			PropertyInfo[] pis;
			if (wantStatic)
				pis = t.GetProperties(BindingFlags.Public | BindingFlags.Static);
			else 
				pis = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			foreach(PropertyInfo pi in pis)
			{
				// Matched by full name text, not by type identity.
				if (pi.PropertyType.FullName == "GartaFen.Core.Handler")
					//We never want to show Handlers as normal properties
				{
					continue;
				}
					
				object[] attrs = pi.GetCustomAttributes(typeof(BrowsableAttribute), true);
				if (attrs == null || attrs.Length <= 0 || ((BrowsableAttribute)attrs[0]).Browsable)
				{
					// Write-only properties are never returned. Read-only ones are returned only
					// when readOnly is true.
					if (!pi.CanWrite)
					{
						if (readOnly)
						{
							allowedPis.Add(pi);
						}
					}
					else
					{
						if (pi.CanRead)
						{
							allowedPis.Add(pi);
						}
					}
				}
			}
	
			return (PropertyInfo[])allowedPis.ToArray(typeof(PropertyInfo));
		}

		/// <summary>
		/// Returns the public fields of the specified type that are not special names,
		/// i.e. the values of an enum.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static FieldInfo[] GetEnums(Type t)
		{
			ArrayList allowedEnums = new ArrayList();
			// The parameterless GetFields returns public static and instance fields alike. The
			// IsSpecialName test drops the entries flagged as special.
			FieldInfo[] finfo = t.GetFields();
			foreach (FieldInfo info in finfo)
			{
				if (!info.IsSpecialName)
				{
					allowedEnums.Add(info);
				}
			}
			return (FieldInfo[])allowedEnums.ToArray(typeof(FieldInfo));
		}

		/// <summary>
		/// Given am attribute type and a property on a source, this method returns the attribute instance if specified
		/// </summary>
		/// <param name="pi"></param>
		/// <param name="attributeType"></param>
		/// <returns></returns>
		public static Attribute GetAttribute(PropertyInfo pi, Type attributeType)
		{
			object[] attributes = pi.GetCustomAttributes(false);
			foreach (Attribute a in attributes)
			{
				//Not an IsTypeof as it will also return base class attributes.
				if (a.GetType() == attributeType)
				{
					return (a);
				}
			}

			return null;
		}

		/// <summary>
		/// Given am attribute type and a class, this method returns the properties decorated with that attribute
		/// </summary>
		/// <param name="classType"></param>
		/// <param name="attributeType"></param>
		/// <returns></returns>
		public static PropertyInfo[] GetPropertyInfoWithAttribute(Type classType, Type attributeType)
		{
			ArrayList decoratedProperties = new ArrayList();

			PropertyInfo[] propertyInfos = classType.GetProperties();
			foreach (PropertyInfo pi in propertyInfos)
			{
				Attribute a = GetAttribute(pi, attributeType);
				if (a != null)
				{
					decoratedProperties.Add(pi);
				}
			}
			return (PropertyInfo[])decoratedProperties.ToArray(typeof(PropertyInfo));
		}

        /// <summary>
        /// Given an assembly it returns back a the attribute if specified.
        /// </summary>
        /// <param name="attributeType"></param>
        /// <param name="assembly"></param>
        /// <returns></returns>
        public static Attribute GetAttributeFromAssembly(Type attributeType, Assembly assembly)
        {
            if (assembly != null)
            {
                object[] att = assembly.GetCustomAttributes(attributeType, true);
                if ( att.Length > 0)
                    return att[0] as Attribute;
            }
            return null;
        }

		/// <summary>
		/// Given am attribute type and a Class on a source, this method returns the attribute instance if specified
		/// </summary>
		/// <param name="classType"></param>
		/// <param name="attributeType"></param>
		/// <returns></returns>
		public static Attribute GetAttributeFromClass(Type classType, Type attributeType, bool useInherited)
		{
			object[] attributes = classType.GetCustomAttributes(useInherited);
			foreach (Attribute a in attributes)
			{
				//Not an IsTypeof as it will also return base class attributes.
				if (a.GetType() == attributeType)
				{
					return (a);
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the method information for an object model source given its method name
		/// </summary>
		/// <param name="MethodName"></param>
		/// <param name="t"></param>
		/// <returns></returns>
		public static MethodInfo GetMethod(String MethodName, Type t)
		{
			// Returns the first public method with that name. With overloads, which one comes
			// first depends on reflection order.
			MethodInfo[] methods = t.GetMethods();
			MethodInfo methodInfo = null;
			foreach (MethodInfo m in methods)
			{
				if (m.Name == MethodName)
				{
					methodInfo = m;
					break;
				}
			}
			if (methodInfo == null)
			{
                Core.Tracer.Debug("Type '{0}' does not have a '{1}' method", 
					t.FullName, MethodName);
			}
			return methodInfo;
		}

		public static Handler[] GetHandlers(IScriptObject ob, bool includeReadOnly)
		{
			ArrayList hs = new ArrayList();
			PropertyInfo[] pis = ob.GetType().GetProperties();
			foreach (PropertyInfo pi in pis)
			{
				if (pi.PropertyType == typeof(Handler))
				{
					// "&&" binds tighter than "||". A handler is read when it has both accessors,
					// or always when includeReadOnly is true.
					if (pi.CanRead && pi.CanWrite || includeReadOnly)
					{
						Handler h = (Handler)pi.GetValue(ob, null);
						if (h != null)
						{
							hs.Add(h);
						}
						else
						{
							// A null handler is logged and skipped instead of being returned.
							Core.Tracer.Warning("Null Handler found in " + pi.Name + " for type " + ob.GetType().FullName);
						}
					}
				}					
			}
			return (Handler[])hs.ToArray(typeof(Handler));
		}

		/// <summary>
		/// Provides a filtered list of types loaded into the current AppDomain, given a
		/// required (parent) type. Abstract objects are not added to to list.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static Type[] GetTypesOfClass(Type t, bool sortByBaseClass)
		{
			ArrayList filteredTypeList = new ArrayList();
			foreach (Assembly assembly in SystemLoader.ScriptObjectAssemblies)
			{
				Type[] typeArray = assembly.GetTypes();
				foreach (Type type in typeArray)
				{
					// IsSubclassOf never matches t itself, so t is added separately below when it
					// is concrete.
					if (type.IsSubclassOf(t) && !type.IsAbstract)
					{
						filteredTypeList.Add(type);
					}
				}
			}
			if (!t.IsAbstract)
			{
				// t is appended after the scanned types, so without sorting it always comes last.
				filteredTypeList.Add(t);
			}
			if (sortByBaseClass)
			{
				// Sorting groups the types by base type name only, not by depth in the hierarchy.
				filteredTypeList.Sort(new BaseTypeSorter());
			}
			return (Type[])filteredTypeList.ToArray(typeof(System.Type));
		}

		public static bool IsScriptTerm(Type t)
		{
			object[] attrs = t.GetCustomAttributes(true);
			foreach (object attr in attrs)
			{
				if (attr is ScriptTermAttribute)
					return true;
			}

			return false;			
		}

        /// <summary>
        /// Returns the script object types with the given name. The name is first
        /// tried as a full type name, then matched against the short names of the
        /// types in the script object assemblies.
        /// </summary>
        /// <param name="shortName"></param>
        /// <param name="onlyFirst"></param>
        /// <returns></returns>
        public static Type[] GetScriptObjectTypesFromShortName(string shortName, bool onlyFirst)
        {
            ArrayList types = new ArrayList();
            // Type.GetType with an unqualified name looks only in the calling assembly and
            // mscorlib. A short name usually fails here and falls through to the scan below.
            Type t = Type.GetType(shortName);
            // A type that is found but lacks ScriptTerm also falls through to the name scan.
            if (t != null && IsScriptTerm(t))
            {
                types.Add(t);
            }
            else
            {
                foreach (Assembly assembly in SystemLoader.ScriptObjectAssemblies)
                {
                    Type[] typeArray = assembly.GetTypes();
                    foreach (Type type in typeArray)
                    {
                        if (type.Name == shortName && IsScriptTerm(type))
                        {
                            types.Add(type);
                            if (onlyFirst)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return (Type[])types.ToArray(typeof(Type));
        }


		/// <summary>
		/// Provides a filtered list of types loaded into the current AppDomain, given a
		/// required interface
		/// </summary>
		/// <returns></returns>
		public static Type[] GetTypesWithInterface(Type t, bool includeAbstractClasses, bool sortByBaseClass)
		{
			if (!t.IsInterface)
			{
				// A class or struct passed as t is rejected before any assembly is scanned.
				throw new ArgumentException("GetTypesWithInterface: The type must be an interface");
			}

			ArrayList filteredTypeList = new ArrayList();
			foreach (Assembly assembly in SystemLoader.ScriptObjectAssemblies)
			{
				Type[] typeArray = assembly.GetTypes();
				foreach (Type type in typeArray)
				{
					if (includeAbstractClasses || !type.IsAbstract)
					{
						Type[] interfaces = type.GetInterfaces();
						foreach (Type interf in interfaces)
						{
							// GetInterfaces includes inherited interfaces, so a subclass of an
							// implementing class matches too.
							if (interf == t)
							{
								filteredTypeList.Add(type);
								break;
							}
						}
					}
				}
			}
			if (sortByBaseClass)
			{
				filteredTypeList.Sort(new BaseTypeSorter());
			}
			return (Type[])filteredTypeList.ToArray(typeof(System.Type));
		}

		/// <summary>
		/// Finds the description of a type, and returns it. If no
		/// description is found, an empty sting is returned.
		/// </summary>
		/// <param name="t"></param>
		/// <returns></returns>
		public static String GetDescription(Type t){
			String description = null; 
			// The lookup includes inherited attributes. When there is no DescriptionAttribute, or
			// its text is null, the result is "" rather than null.
			object[] attrs = t.GetCustomAttributes(typeof( DescriptionAttribute), true);
			if (attrs.Length > 0) description = ((DescriptionAttribute)attrs[0]).Description; 
			if (description == null) description = ""; 
			return description; 
		}
		/// <summary>
		/// Finds the description of a MethodInfo, and returns it. If no
		/// description is found, an empty sting is returned.
		/// </summary>
		/// <param name="m"></param>
		/// <returns></returns>
		public static String GetMethodDescription(MethodInfo m) {
			String description = null; 
			object[] attrs = m.GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (attrs.Length > 0) description = ((DescriptionAttribute)attrs[0]).Description; 
			if (description == null) description = ""; 
			return description; 
		}

		/// <summary>
		/// Finds the description of a Property, and returns it. If no
		/// description is found, an empty sting is returned.
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public static String GetPropertyDescription(PropertyInfo p)
		{
			String description = null; 
			object[] attrs = p.GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (attrs.Length > 0) description = ((DescriptionAttribute)attrs[0]).Description; 
			if (description == null) description = ""; 
			return description; 
		}

		/// <summary>
		/// Finds the description of a param, and returns it. If no
		/// description is found, an empty sting is returned.
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public static String GetParameterDescription(ParameterInfo parameter)
		{
			String description = null; 
			object[] attrs = parameter.GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (attrs.Length > 0) description = ((DescriptionAttribute)attrs[0]).Description; 
			if (description == null) description = ""; 
			return description; 
		}

		/// <summary>
		/// Finds the description of a Enum, and returns it. If no
		/// description is found, an empty sting is returned.
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		public static String GetFieldDescription(FieldInfo p)
		{
			String description = null; 
			object[] attrs = p.GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (attrs.Length > 0) description = ((DescriptionAttribute)attrs[0]).Description; 
			if (description == null) description = ""; 
			return description; 
		}

		/// <summary>
		/// Ascertains whether a specifed type implements the specified interface.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="theInterface"></param>
		/// <returns></returns>
		public static bool Implements(Type type, Type theInterface)
		{
			Type[] interfaces = type.GetInterfaces();
			foreach (Type t in interfaces)
			{
				if (theInterface == t)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Save me labour in the model view.
        /// 
        /// Dispose anything that needs it, as soon as it needs it
        /// <param name="ob">The object to be disposed if it implements INeedsDisposing.</param>
        /// </summary>
        public static void DisposeIfNeeded(IScriptObject ob)
        {
            if (ob is INeedsDisposing)
            {
                Core.Tracer.Debug("Disposing object '{0}'", ob.Name);
                ((INeedsDisposing)ob).Dispose();
            }
        }

        /// <summary>
        /// Decides whether a space goes before current. It returns true at a capital that starts a
        /// lower-case run, and at a capital that follows a lower-case letter.
        /// </summary>
        private static bool InsertSpace(char next, char current, char previous)
        {
            if (next == ' ')
                return false;
            if (previous == ' ' && char.IsUpper(current) == true && char.IsLower(next) == true)
                return true;
            if (char.IsUpper(current) == true && char.IsLower(next) == true)
                return true;
            if (char.IsUpper(current) == true && char.IsUpper(next) == true && char.IsLower(previous) == true)
                return true;
            return false;
        }

        /// <summary>
        /// Takes a name, and converts it into "FriendlyName", i.e. the
        /// Name is seperated by spaces etc.
        /// </summary>
        /// <param name="unfriendlyName"></param>
        /// <returns>The formatted string.</returns>
        public static String MakeFriendlyName(String unfriendlyName)
        {
            StringBuilder sb = new StringBuilder(unfriendlyName);

            // remove underscores
            sb.Replace('_', ' ');
            // The loop walks backwards so that an inserted space does not shift the characters
            // still to be visited. Index 0 is never checked, so no leading space is added.
            for (int i = (sb.Length - 1); i > 0; i--)
            {
                char current = sb[i];
                char previous = ' ';
                if (i > 0)
                    previous = sb[i - 1];
                char next = ' ';
                if (i < (sb.Length - 1))
                    next = sb[i + 1];
                if (InsertSpace(previous, current, next) == true)
                    sb.Insert(i, " ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Types of comparison for version toolkites. Catergorised to give a 
        /// more indepth picture of the similraties between the version. This can
        /// be used when decided to supply support if different version of toolkit are
        /// used.
        /// </summary>
        public enum VersionComparison
        {
            /// <summary>
            /// The versions are the same.
            /// </summary>
            Same,
            /// <summary>
            /// The version of the toolkit is much older than the assembly that has been compiled.
            /// The major whole number must differ to be recognised as this
            /// </summary>
            MuchOlderToolkit,
            /// <summary>
            /// The version of the toolkit is much younger than the assembly that has been compiled.
            /// The major whole number must differ to be recognised as this
            /// </summary>
            MuchYoungerToolkit,
            /// <summary>
            /// The version of the toolkit is slightly older than the assembly that has been compiled.
            /// The minor version number must differ to be recognised as this.
            /// </summary>
            SlightlyOlderToolkit,
            /// <summary>
            /// The version of the toolkit is slightly younger than the assembly that has been compiled.
            /// The minor version number must differ to be recognised as this.
            /// </summary>
            SlightlyYoungerToolkit,
        }

        /// <summary>
        /// Determines how closely the version of the running assembl is related
        /// to the header, and returns a simple compariation.
        /// </summary>
        /// <param name="headerVersion">The version stored in the header and to be compared agains the version of the
        /// toolkit.</param>
        /// <returns>A compariation of if they are the same, differ by one major or minor value.</returns>
        public static VersionComparison DetmineVersionComparison(string headerVersion)
        {
            // The toolkit side is this assembly's own version in three parts, for example "2.4.1".
            string toolkitVersion = GetAssemblyVersion(Assembly.GetExecutingAssembly(), true);
            int check = SameMajorVersion(toolkitVersion, headerVersion);
            // Major is checked before minor.
            if (check > 0)
                return VersionComparison.MuchYoungerToolkit;
            if (check < 0)
                return VersionComparison.MuchOlderToolkit;
            check = SameMinorVersion(toolkitVersion, headerVersion);
            if (check > 0)
                return VersionComparison.SlightlyYoungerToolkit;
            if (check < 0)
                return VersionComparison.SlightlyOlderToolkit;
            return VersionComparison.Same;
        }

        /// <summary>
        /// Returns the version number as string from a specified assembly.
        /// </summary>
        /// <param name="a">The assembly containing the version number.</param>
        /// <param name="extended">True, provides a back to back version number,
        /// false provides only the major and minor.</param>
        /// <returns></returns>
        public static string GetAssemblyVersion(Assembly a, bool extended)
        {
            // Version.ToString(3) gives "major.minor.build" and ToString(2) gives "major.minor".
            if(extended)
                return a.GetName().Version.ToString(3);
            return a.GetName().Version.ToString(2);
        }

        /// <summary>
        /// Given an assembly it returns back whether it has an attrbute (decorated)
        /// with a atplatformtype attribute
        /// </summary>
        /// <param name="a">The asssembly you wish to check</param>
        /// <returns>The AssemblyPlatformType value.  If nothing returns public</returns>
        public static PlatformTypes GetAssemblyPlatformType(Assembly a)
        {
            object[] attributes = a.GetCustomAttributes(false);
            foreach (object attribute in attributes)
            {
                if (attribute is PlatformTypeAttribute)
                {
                    return ((PlatformTypeAttribute)attribute).PlatformType;
                }
            }
            // An assembly without the attribute counts as Public. The first matching attribute
            // wins.
            return PlatformTypes.Public;
        }

        /// <summary>
        /// Gets the assembly version and type from the passed assembly
        /// </summary>
        /// <param name="a">The assembly to check</param>
        /// <param name="extended">true for major, minor and build version and type information
        /// false for major and minor version and type information</param>
        /// <returns></returns>
        public static string GetAssemblyVersionAndType(Assembly a, bool extended)
        {
            string platformType = GetAssemblyPlatformType(a).ToString().ToLower();
            // For a Public assembly the format still adds a trailing space, for example "2.4.1 ".
            return string.Format("{0} {1}", GetAssemblyVersion(a, extended), platformType == "public" ? "" : string.Format("{0}", platformType));
        }

        /// <summary>
        /// Determines whether two passed version number have the same major version (x in x.y.z)
        /// </summary>
        /// <param name="version1">First version to check</param>
        /// <param name="version2">Second version to check</param>
        /// <returns>0 = the same
        /// >0 = version1's major is greater than version2's major
        /// <0 = version1's major is less  than version2's greater</returns>
        public static int SameMajorVersion(string version1, string version2)
        {
            // Identical strings return 0 before any parsing.
            if (version1 == version2)
                return 0;

            string[] version1components = version1.Split('.');
            string[] version2components = version2.Split('.');

            try
            {
                // Only the first dot-separated part is compared numerically, so "10.0" is greater
                // than "9.5". Parse errors are logged and reported as 0, the same as equal.
                return decimal.Compare(decimal.Parse(version1components[0]), decimal.Parse(version2components[0]));
            }
            catch (Exception e)
            {
                Tracer.Error("Failed to parse version numbers: " + e);
                return 0;
            }
        }

        /// <summary>
        /// Determines whether two passed version number have the same minor version (y in x.y.z)
        /// </summary>
        /// <param name="version1">First version to check</param>
        /// <param name="version2">Second version to check</param>
        /// <returns>0 = the same
        /// >0 = version1's minor version is greater than version2's minor version
        /// <0 = version1's minor version is less  than version2's minor version</returns>
        public static int SameMinorVersion(string version1, string version2)
        {
            if (version1 == version2)
                return 0;

            string[] version1components = version1.Split('.');
            string[] version2components = version2.Split('.');

            // The majors are compared first, and any difference is returned before the minors
            // are looked at.
            int retcode = SameMajorVersion(version1, version2);
            if (retcode != 0)
                return retcode;
            try
            {
                // For example, "2.10" against "2.9" compares 10 with 9 and gives a positive
                // result. A parse failure or a missing part is logged and treated as equal.
                return decimal.Compare(decimal.Parse(version1components[1]), decimal.Parse(version2components[1]));
            }
            catch (Exception e)
            {
                Tracer.Error("Failed to parse version numbers: " + e);
                return 0;
            }
        }

        /// <summary>
        /// Comparer that sorts types by the name of their base type.
        /// </summary>
		public class BaseTypeSorter : IComparer
		{
			public int Compare(object x, object y)
			{
				Type tx = x as Type;
				Type ty = y as Type;
				// A pair where either side is not a Type, or has no base type, compares as equal.
				if (tx != null && ty != null && (tx.BaseType != null) && (ty.BaseType != null))
				{
					// Compares the short names of the base types only, so bases with the same name
					// in different namespaces tie.
					return (tx.BaseType.Name.CompareTo(ty.BaseType.Name));
				}
				return 0;
			}
		}
	}
}

using System;
using Microsoft.Win32;
using GartaFen.Core;
using static GartaFen.Core.Mediascape ;
using GartaFen.EditorLib.ActiveSync ;

namespace GartaFen.EditorLib
{
	/// <summary>
	/// Static helpers that report versions. Each returns null or false when the version can't be
	/// read, and never throws.
	/// </summary>
	public class VersionChecking
	{
		/// <summary>
		/// Retrieve Mscape version <c>VersionType</c> from registry
		/// </summary>
		/// <returns>Mscape <see cref="VersionType"/> or <c>null</c> if not found or available</returns>
		public static VersionType GetMscapeVersionFromRegistry()
		{
			RegistryKey mscapeKey ;  

			// The result is null when the key is missing, the value is missing, or the value is an
			// empty string.
			mscapeKey = Registry.LocalMachine.OpenSubKey( @"SOFTWARE\MScape\Toolkit" ) ;
			if ( mscapeKey != null )
			{
				object versionObject = mscapeKey.GetValue( "ToolkitVersion" ) ;
				if ( versionObject != null )
				{
					string version = versionObject.ToString() ;
					if ( version.Length > 0 )
					{
						return new VersionType( version ) ;
					}
				}
			}
			return null ;
		}
        		
		/// <summary>
		/// Checks device for mscape version
		/// </summary>
		public static VersionType GetMscapePlayerVersionFromDevice()
		{
			// Any failure while querying the device gives null, the same as when there is no
			// version string.
			try
			{
				string version = ActiveSyncUtils.GetPlatformVersion() ;
				if ( version != null && version.Length > 0 )
				{
					return new VersionType( version ) ;
				}
			}
			catch ( Exception )
			{
				return null ;
			}

			return null ;
		}

		/// <summary>
		/// Check if a compatible Compact Framework is installed. <br/>
		/// Currently checks for any version of CF that is 2.0 or above.
		/// </summary>
		public static bool IsCompatibleCompactFrameworkInstalled() 
		{
			try
			{
				ActiveSyncUtils.CompactFrameworkVersionInfo[] allCFInfos = ActiveSyncUtils.GetCompactFrameworkInstalledVersions() ;
				// Returns true at the first installed version whose major number is 2 or more, so
				// 2.0 and 3.5 both qualify. An empty list or an exception gives false.
				foreach( ActiveSyncUtils.CompactFrameworkVersionInfo info in allCFInfos ) 
				{
					VersionType cfVersion = new VersionType(info.Version) ;
					if ( cfVersion.MajorVersion >= 2 )
					{  
						return true ;
					}
				}
				return false ;
			}
			catch ( Exception )
			{
				return false ;
			}
		}
		/// <summary>
		/// Get PlatformVersion from mediascape schema
		/// </summary>
		/// <param name="header">Mediascape schema header</param>
		public static VersionType GetPlatformVersionFromMediascape ( ScriptHeader header )
		{
			// A null header or a header with no PlatformVersion gives null.
			if ( header != null && header.PlatformVersion != null )
			{
				return new VersionType( header.PlatformVersion ) ;
			}
			return null ;
		}
	}
}

using System;
using System.IO;
using System.Windows.Forms;
using OpenNETCF.Desktop.Communication;
using GartaFen.Core;
using GartaFen.EditorLib.FileManagement;

namespace GartaFen.EditorLib.ActiveSync
{
	/// <summary>
	/// Copies files from the device over ActiveSync with RAPI: each ProjectFile's first path is the
	/// device file, the second the local one. A local file as new as the device's is left alone.
	/// </summary>
	public class FromActiveSyncCopier : BaseScriptCopier
	{
		private RAPI _rapi;

		public FromActiveSyncCopier(Control parent) : base(parent)
		{
		}

		public RAPI Rapi
		{
			get { return _rapi; }
			set { _rapi = value; }
		}

		public override SyncResult Thread_SynchronizeFile(string srcPath, string destPath)
		{
			if (_rapi == null || !_rapi.Connected)
			{
				DoMessage(GartaFen.EditorLib.Properties.Strings.PleaseConnectToActiveSync, MessageType.Error);
				return SyncResult.Abort;
			}
			string destDir = Path.GetDirectoryName(destPath);
			try
			{
				if (!Directory.Exists(destDir))
					Directory.CreateDirectory(destDir);
			}
			catch (Exception e)
			{
				DoMessage(string.Format(GartaFen.EditorLib.Properties.Strings.ErrorCantCreateDirectory, destDir, e.Message), MessageType.Error);
				return SyncResult.Abort;
			}
			try
			{
				if (!IsLocalFileOutOfDate(destPath, srcPath))
				{
					DoMessage(string.Format(GartaFen.EditorLib.Properties.Strings.FileUpToDate, Path.GetFileName(destPath)), MessageType.Information);
					return SyncResult.Success;
				}
				_rapi.CopyFileFromDevice(destPath, srcPath, true);
				SetLocalDateToRemoteDate(destPath, srcPath);
				DoMessage(string.Format(GartaFen.EditorLib.Properties.Strings.CopiedFile, Path.GetFileName(srcPath)), MessageType.Information);
				return SyncResult.Success;
			}
			catch (Exception e)
			{
				DoMessage(string.Format("{0}. {1}", Path.GetFileName(srcPath), e.Message), MessageType.Error);
				return SyncResult.Fail;
			}
		}

		/// <summary>
		/// True when the local file is missing or its write time is 2 seconds or more away from
		/// the device file's.
		/// </summary>
		public static bool IsLocalFileOutOfDate(string localPath, string remotePath)
		{
			if (!File.Exists(localPath))
				return true;
			DateTime remoteTime = ToActiveSyncCopier.CeGetFileTimeCorrected.GetDeviceFileTime(remotePath, RAPI.RAPIFileTime.LastWriteTime).ToUniversalTime();
			DateTime localTime = File.GetLastWriteTime(localPath).ToUniversalTime();
			return Math.Abs((localTime - remoteTime).TotalSeconds) >= 2;
		}

		/// <summary>
		/// Gives the local copy the device file's write time.
		/// </summary>
		public static void SetLocalDateToRemoteDate(string localPath, string remotePath)
		{
			File.SetLastWriteTime(localPath, ToActiveSyncCopier.CeGetFileTimeCorrected.GetDeviceFileTime(remotePath, RAPI.RAPIFileTime.LastWriteTime));
		}
	}
}

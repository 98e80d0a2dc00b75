/*
 * Routes four calls into the native gx library: opening and closing its input, and suspending and
 * resuming. Each public wrapper calls its import once and ignores the integer it returns. Any
 * exception from the call, such as a missing library or entry point, becomes a Tracer warning
 * instead of reaching the caller.
 */
using System;
using System.Runtime.InteropServices;
using GartaFen.Core;

namespace GartaFen.ClientLib
{
    /// <summary>
    /// Wraps the game API input functions used to lock down the hotkeys
    /// </summary>
    public class GX
    {
        /// <summary>
        /// The entry points are given by their exported decorated names, so each import binds to
        /// that exact symbol rather than to a plain function name.
        /// </summary>
        [DllImport("gx", EntryPoint = "?GXOpenInput@@YAHXZ")]
        private static extern int GXOpenInput();

        [DllImport("gx", EntryPoint = "?GXCloseInput@@YAHXZ")]
        private static extern int GXCloseInput();

        [DllImport("gx", EntryPoint = "?GXSuspend@@YAHXZ")]
        private static extern int GXSuspend();

        [DllImport("gx", EntryPoint = "?GXResume@@YAHXZ")]
        private static extern int GXResume();

        public static void OpenInput()
        {
            try
            {
                GXOpenInput();
            }
            catch (Exception)
            {
                Tracer.Warning("Locking hotkeys failed - can't find GXOpenInput, gx.dll may not be installed", new object[0]);
            }
        }

        public static void CloseInput()
        {
            try
            {
                GXCloseInput();
            }
            catch (Exception)
            {
                Tracer.Warning("Unlocking hotkeys failed - can't find GXCloseInput, gx.dll may not be installed", new object[0]);
            }
        }

        public static void Suspend()
        {
            try
            {
                GXSuspend();
            }
            catch (Exception)
            {
                Tracer.Warning("Suspend failed - can't find GXSuspend, gx.dll may not be installed", new object[0]);
            }
        }

        public static void Resume()
        {
            try
            {
                GXResume();
            }
            catch (Exception)
            {
                Tracer.Warning("Resume failed - can't find GXResume, gx.dll may not be installed", new object[0]);
            }
        }
    }
}

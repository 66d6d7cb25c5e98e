/*
 * Sends a file to the Windows recycle bin through the shell's SHFileOperation, picking a packed or
 * a naturally aligned struct by pointer size, and traces each step through Diagnostics.Trace. When
 * the shell call fails or throws, Failed traces the reason and can fall back to a plain delete.
 * The single-argument overload deletes directly, without the shell.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CYLATRA.Utils
{
    /// <summary>
    /// A class to easy recycling ( :-) )
    /// </summary>
    public class Recycler
    {
        /// <summary>
        /// Pack = 1 matches the shell's packed layout in 32-bit processes; strings marshal in the
        /// platform's character set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto, Pack = 1)]
        struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public int wFunc;
            public string pFrom;
            public string pTo;
            public short fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        /// <summary>
        /// Same fields with natural alignment, as the shell lays them out in 64-bit processes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct SHFILEOPSTRUCT64
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public int wFunc;
            public string pFrom;
            public string pTo;
            public short fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        /// <summary>
        /// Two overloads of the same export let the caller pass whichever struct layout fits the
        /// process.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto/*File names are ANSI in Win9x/ME*/)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT64 FileOp);
        private const int FoMove = 0x1;
        private const int FoCopy = 0x2;
        private const int FoDelete = 0x3;
        private const int FofSilent = 0x0004;
        private const int FofAllowUndo = 0x0040;
        private const int FofNoErrorUi = 0x0400;
        private const int FofNoConfirmation = 0x0010;

        /// <summary>
        /// Recycle a file
        /// </summary>
        /// <param name="filename">file to recycle</param>
        /// <returns>true if succed</returns>
        public static bool Recycle(string filename)// just delete the file, older versions don't know how to recycle
        {
            File.Delete(filename);
            return false;
        }

        /// <summary>
        /// Recycle a file (use <see cref="SHFileOperation"/>)
        /// </summary>
        /// <param name="filename">file to recycle</param>
        /// <param name="deleteIfFailed">try to delete the file on failure</param>
        /// <returns>true if succed</returns>
        public static bool Recycle(string filename, bool deleteIfFailed)
        {
            bool ret;
            SHFILEOPSTRUCT fileop;
            try
            {
                // A missing file yields false without calling the shell or Failed, so nothing is
                // deleted or traced.
                if (!File.Exists(filename))
                {
                    ret = false;
                }
                else
                {
                    Diagnostics.Trace(@"Recycler", @"Trying to recycle file {0}", filename);
                    // FO_DELETE with FOF_ALLOWUNDO moves the file to the recycle bin instead of
                    // erasing it, and the other flags suppress progress, confirmation and error
                    // dialogs. pFrom is a list of null-terminated paths ending in an extra null,
                    // hence the nulls appended after the single name.
                    fileop = new SHFILEOPSTRUCT { wFunc = Recycler.FoDelete, fFlags = FofSilent | FofAllowUndo | FofNoConfirmation | FofNoErrorUi, pFrom = filename + "\0\0" };
                    int iret;
                    // An 8-byte IntPtr means a 64-bit process, which needs the naturally aligned
                    // layout; only the fields set above are copied across.
                    if (IntPtr.Size == 8)
                    {
                        SHFILEOPSTRUCT64 fileop64 = new SHFILEOPSTRUCT64 { wFunc = fileop.wFunc, fFlags = fileop.fFlags, pFrom = fileop.pFrom };
                        iret = SHFileOperation(ref fileop64);
                    }
                    else
                    {
                        iret = SHFileOperation(ref fileop);
                    }
                    // The shell returns zero on success; any other value is traced together with
                    // the file name.
                    if (iret == 0)
                    {
                        Diagnostics.Trace(@"Recycler", @"file {0} has been recycled", filename);
                        ret = true;
                    }
                    else
                    {
                        Failed(string.Format(@"error: {0} while recycling file {1}", iret, filename), deleteIfFailed, filename);
                        ret = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // A thrown exception takes the same fallback path as a nonzero shell result.
                Failed(ex.Info(), deleteIfFailed, filename);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Traces why recycling failed, then deletes the file if asked; returns true only when that
        /// delete succeeds.
        /// </summary>
        private static bool Failed(string why, bool deleteIfFailed, string filename)
        {
            Diagnostics.Trace(@"Recycler", why);
            bool ret;
            if (deleteIfFailed)
            {
                try
                {
                    File.Delete(filename);
                    Diagnostics.Trace(@"Recycler", @"File " + filename + @" deleted");
                    ret = true;
                }
                catch (Exception ex)
                {
                    Diagnostics.Trace(@"Recycler", @"Cannot delete a file: " + ex.Message);
                    ret = false;
                }
            }
            else
            {
                Diagnostics.Trace(@"Recycler", @"file " + filename + @" has not been recycled");
                return false;
            }
            return ret;
        }
    }
}

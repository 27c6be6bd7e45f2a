/*
 * Creates, removes and resolves Windows symbolic links through kernel32 calls. The two create
 * methods can first clear whatever sits at the link path, then call CreateSymbolicLink with a
 * directory or file flag. Any exception, including one from that clearing step, comes back inside
 * an OperationResult rather than being thrown. GetRealPath opens an existing path, asks Windows
 * for its final resolved name and strips the extended-length prefix. DeleteSymbolicLink and
 * GetRealPath throw instead of returning a result.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using ZENSANIA.DataTransfer.DTO.Common;
using Microsoft.Win32.SafeHandles;

namespace FileClouder.Helper;

public class SymlinkHelper
{
    /// <summary>
    /// Makes CreateFile fail rather than create anything when the path is absent.
    /// </summary>
    private const int CREATION_DISPOSITION_OPEN_EXISTING = 3;
    /// <summary>
    /// Without this flag CreateFile cannot return a handle to a directory, so GetRealPath would
    /// only work for files.
    /// </summary>
    private const int FILE_FLAG_BACKUP_SEMANTICS = 0x02000000;

    [DllImport("kernel32.dll", EntryPoint = "CreateSymbolicLink", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool CreateSymbolicLink(
        [In] string lpSymlinkFileName,
        [In] string lpTargetFileName,
        [In] int dwFlags);

    [DllImport("kernel32.dll", EntryPoint = "GetFinalPathNameByHandleW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int GetFinalPathNameByHandle(
        [In] IntPtr hFile,
        [Out] StringBuilder lpszFilePath,
        [In] int cchFilePath,
        [In] int dwFlags);

    [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern SafeFileHandle CreateFile(
        string lpFileName,
        int dwDesiredAccess,
        int dwShareMode,
        IntPtr SecurityAttributes,
        int dwCreationDisposition,
        int dwFlagsAndAttributes,
        IntPtr hTemplateFile);

    public static OperationResult CreateSymbolicLinkForDirectory(string linkPath, string path, bool replaceExisting)
    {
        try
        {
            // CreateSymbolicLink fails when an entry already exists at the link path, so replacing
            // means removing it first.
            if (replaceExisting)
                DeleteSymbolicLink(linkPath);

            // Flag 1 creates a directory link.
            if (!CreateSymbolicLink(linkPath, path, 1))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            
            return new OperationResult();
        }
        catch (Exception e)
        {
            return new OperationResult(e);
        }
    }
    public static OperationResult CreateSymbolicLinkForFile(string linkPath, string path, bool replaceExisting)
    {
        try
        {
            if (replaceExisting)
                DeleteSymbolicLink(linkPath);

            // Flag 0 creates a file link.
            if (!CreateSymbolicLink(linkPath, path, 0))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            
            return new OperationResult();
        }
        catch (Exception e)
        {
            return new OperationResult(e);
        }
    }
    public static void DeleteSymbolicLink(string path)
    {
        if (Directory.Exists(path))
        {
            // Not recursive: a link or an empty folder is removed, a real folder holding files throws and stays
            Directory.Delete(path, false);
        }

        // Runs after the directory branch, so a path that was a folder is already gone and is not
        // deleted twice.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
    
    public static string GetRealPath(string path)
    {
        // Checked before CreateFile so a missing path gives a plain IOException rather than a
        // Win32 error.
        if (!Directory.Exists(path) && !File.Exists(path))
        {
            throw new IOException("Path not found");
        }

        // FullName turns a relative path into an absolute one before the native call; access 0
        // asks for no read or write rights.
        using var handle = CreateFile(new DirectoryInfo(path).FullName, 0, 2, IntPtr.Zero, CREATION_DISPOSITION_OPEN_EXISTING, FILE_FLAG_BACKUP_SEMANTICS,
            IntPtr.Zero);
        
        if (handle.IsInvalid)
            throw new Win32Exception(Marshal.GetLastWin32Error());

        var sb = new StringBuilder(512);
        var length = GetFinalPathNameByHandle(handle.DangerousGetHandle(), sb, sb.Capacity, 0);
        // A result larger than the buffer is the size needed, so the call is made again with that size
        if (length > sb.Capacity)
        {
            sb = new StringBuilder(length);
            length = GetFinalPathNameByHandle(handle.DangerousGetHandle(), sb, sb.Capacity, 0);
        }
        // Zero signals failure, with the cause available from the last Win32 error.
        if (length <= 0)
            throw new Win32Exception(Marshal.GetLastWin32Error());
        
        // GetFinalPathNameByHandle returns the path in extended-length format (e.g. "\\?\C:\Folder").
        // Strip the leading "\\?\" prefix to obtain a normal, usable path; "\\?\UNC\server" becomes "\\server".
        if (sb.ToString().StartsWith(@"\\?\UNC\"))
            return @"\\" + sb.ToString(8, sb.Length - 8);
        if (sb.Length >= 4 && sb[0] == '\\' && sb[1] == '\\' && sb[2] == '?' && sb[3] == '\\')
        {
            var full = sb.ToString();
            return full.Substring(4, full.Length - 4);
        }

        return sb.ToString();
    }
}

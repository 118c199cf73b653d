// Stand-in for VistaDB: hands the work to SQLite (Microsoft.Data.Sqlite over SQLitePCLRaw).
// This file picks and loads the native SQLite library once per process.

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SQLitePCL;

namespace VistaDB.Provider
{
   /// <summary>
   /// Sets the SQLitePCLRaw provider before the first SQLite call.
   /// Windows: e_sqlite3.dll from runtimes/win-&lt;arch&gt;/native/ beside the stand-in (copied there by
   /// VistaDB.csproj), loaded by full path so that the provider's DllImport("e_sqlite3") finds it.
   /// Elsewhere (Mono on Linux, any CPU): the system's libsqlite3 through DllImport("sqlite3"), which
   /// Mono maps to libsqlite3.so.0 (Debian package libsqlite3-0).
   /// </summary>
   internal static class SqliteEngine
   {
      private static readonly object Gate = new object();
      private static volatile bool _ready;

      internal static void EnsureInitialized()
      {
         if (_ready)
            return;
         lock (Gate)
         {
            if (_ready)
               return;

            if (IsWindows)
            {
               PreloadBundledWindowsLibrary();
               UseBundledProvider();
            }
            else
               UseSystemProvider();

            _ready = true;
         }
      }

      private static bool IsWindows
      {
         get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
      }

      // Separate methods so that only the provider assembly that is used gets JIT-resolved.
      [MethodImpl(MethodImplOptions.NoInlining)]
      private static void UseBundledProvider()
      {
         raw.SetProvider(new SQLite3Provider_e_sqlite3());
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      private static void UseSystemProvider()
      {
         raw.SetProvider(new SQLite3Provider_sqlite3());
      }

      [DllImport("kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
      private static extern IntPtr LoadLibraryW(string fileName);

      /// <summary>
      /// Once a module named e_sqlite3.dll is loaded, Windows hands it to every later
      /// LoadLibrary("e_sqlite3"), which is what the provider's DllImport does. If no file is found
      /// here the normal DLL search applies (e.g. an e_sqlite3.dll copied beside the program).
      /// </summary>
      private static void PreloadBundledWindowsLibrary()
      {
         string rid;
         switch (RuntimeInformation.ProcessArchitecture)
         {
            case Architecture.X86: rid = "win-x86"; break;
            case Architecture.X64: rid = "win-x64"; break;
            case Architecture.Arm64: rid = "win-arm64"; break;
            default: return;
         }
         foreach (string dir in CandidateDirectories())
         {
            string path = Path.Combine(Path.Combine(Path.Combine(Path.Combine(dir, "runtimes"), rid), "native"), "e_sqlite3.dll");
            if (File.Exists(path) && LoadLibraryW(path) != IntPtr.Zero)
               return;
         }
      }

      /// <summary>
      /// The stand-in's own folder (also its original folder when a test runner shadow-copies it),
      /// then the application's folders.
      /// </summary>
      private static IEnumerable<string> CandidateDirectories()
      {
         var dirs = new List<string>();
         Assembly self = typeof(SqliteEngine).Assembly;
         TryAdd(dirs, () => Path.GetDirectoryName(self.Location));
#pragma warning disable SYSLIB0012
         TryAdd(dirs, () => Path.GetDirectoryName(new Uri(self.CodeBase).LocalPath));
#pragma warning restore SYSLIB0012
         TryAdd(dirs, () => AppDomain.CurrentDomain.BaseDirectory);
         TryAdd(dirs, () =>
         {
            string relative = AppDomain.CurrentDomain.RelativeSearchPath;
            if (string.IsNullOrEmpty(relative))
               return null;
            var full = new List<string>();
            foreach (string part in relative.Split(';'))
               if (part.Length > 0)
                  full.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, part));
            return string.Join(";", full.ToArray());
         });
         return dirs;
      }

      private static void TryAdd(List<string> dirs, Func<string> get)
      {
         try
         {
            string value = get();
            if (string.IsNullOrEmpty(value))
               return;
            foreach (string dir in value.Split(';'))
               if (dir.Length > 0 && !dirs.Contains(dir))
                  dirs.Add(dir);
         }
         catch
         {
            // A location that cannot be read is just not searched.
         }
      }
   }
}

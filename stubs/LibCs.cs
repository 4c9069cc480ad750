// Stand-in for the maker's VeldaNix.LibCs library, which can't be had: only the members that
// SCardSniffer2 and the PC/SC Bridge library call, written from those callers.
using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace VeldaNix.LibCs
{
    public class Logger
    {
        public enum Level { Trace, Debug, Info, Warning, Error, Fatal, None }

        /// <summary>Lowest level written; nothing until ReadArgs sees --verbose or --debug.</summary>
        static Level output = Level.None;
        internal static TextWriter Sink = Console.Error;
        static readonly object sinkLock = new object();

        public Level level = Level.Trace;
        readonly string name;

        public Logger(string name)
        {
            this.name = name;
        }

        public Logger(Logger parent, object owner, string name)
        {
            this.name = string.Format("{0}{1}:{2}", parent != null ? parent.name + "/" : "", owner.GetType().Name, name);
        }

        public static void ReadArgs(string[] args)
        {
            foreach (string arg in args)
            {
                if (arg == "--verbose")
                    output = Level.Trace;
                else if ((arg == "--debug") && (output > Level.Debug))
                    output = Level.Debug;
            }
        }

        static void Write(Level l, string source, string format, object[] args)
        {
            if (l < output)
                return;
            string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
            lock (sinkLock)
                Sink.WriteLine("{0:HH:mm:ss.fff} {1,-7} {2}{3}", DateTime.Now, l, source != null ? source + ": " : "", text);
        }

        void Write(Level l, string format, object[] args)
        {
            if (l >= level)
                Write(l, name, format, args);
        }

        public static void Trace(string format, params object[] args) { Write(Level.Trace, null, format, args); }
        public static void Debug(string format, params object[] args) { Write(Level.Debug, null, format, args); }
        public static void Info(string format, params object[] args) { Write(Level.Info, null, format, args); }
        public static void Warning(string format, params object[] args) { Write(Level.Warning, null, format, args); }
        public static void Error(string format, params object[] args) { Write(Level.Error, null, format, args); }
        public static void Fatal(string format, params object[] args) { Write(Level.Fatal, null, format, args); }

        public void trace(string format, params object[] args) { Write(Level.Trace, format, args); }
        public void debug(string format, params object[] args) { Write(Level.Debug, format, args); }
        public void info(string format, params object[] args) { Write(Level.Info, format, args); }
        public void warning(string format, params object[] args) { Write(Level.Warning, format, args); }
        public void error(string format, params object[] args) { Write(Level.Error, format, args); }
        public void fatal(string format, params object[] args) { Write(Level.Fatal, format, args); }
    }

    /// <summary>A module's description; its callers only create it.</summary>
    public class AppModuleInfo
    {
        public AppModuleInfo(Assembly assembly)
        {
        }
    }

    /// <summary>Settings kept per user in the registry, under Software\VeldaNix\(program name).</summary>
    public static class AppConfig
    {
        static RegistryKey Open()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return Registry.CurrentUser.CreateSubKey(@"Software\VeldaNix\" + program.GetName().Name);
        }

        public static string ReadString(string name, string defaultValue)
        {
            using (RegistryKey key = Open())
                return (key.GetValue(name) as string) ?? defaultValue;
        }

        public static void WriteString(string name, string value)
        {
            using (RegistryKey key = Open())
                key.SetValue(name, value ?? "");
        }

        public static bool ReadBoolean(string name, bool defaultValue)
        {
            string value = ReadString(name, null);
            bool result;
            if (bool.TryParse(value, out result))
                return result;
            if (value == "1")
                return true;
            if (value == "0")
                return false;
            return defaultValue;
        }
    }

    /// <summary>Translation: there is no catalogue, so the text itself.</summary>
    public static class T
    {
        public static string _(string text)
        {
            return text;
        }
    }

    public static class BinConvert
    {
        public static string ToHex(byte value) { return value.ToString("X2"); }

        public static string ToHex(ushort value) { return value.ToString("X4"); }

        public static string ToHex(byte[] buffer) { return buffer == null ? "" : ToHex(buffer, 0, buffer.Length); }

        public static string ToHex(byte[] buffer, int length) { return ToHex(buffer, 0, length); }

        /// <summary>The stand-ins' own reading of hexadecimal text.</summary>
        internal static byte[] FromHex(string hex)
        {
            if (hex.Length % 2 != 0)
                throw new FormatException("Odd number of hexadecimal digits");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            return bytes;
        }

        public static string ToHex(byte[] buffer, int offset, int length)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = offset; (buffer != null) && (i < offset + length) && (i < buffer.Length); i++)
                sb.Append(buffer[i].ToString("X2"));
            return sb.ToString();
        }
    }

    public static class BinUtils
    {
        public static bool Equals(byte[] a, byte[] b)
        {
            if ((a == null) || (b == null) || (a.Length != b.Length))
                return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i])
                    return false;
            return true;
        }
    }

    public static class MD5
    {
        public static byte[] HashFile(string path)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (FileStream stream = File.OpenRead(path))
                return md5.ComputeHash(stream);
        }
    }
}

using System;
using Microsoft.Win32;

namespace PDFConverter
{
    /// <summary>
    /// Registry root a Register works under.
    /// </summary>
    public enum RegDomain
    {
        LocalMachine
    }

    /// <summary>
    /// Kind of a registry value written by Register.WriteRegeditKey.
    /// </summary>
    public enum RegValueKind
    {
        String = RegistryValueKind.String
    }

    /// <summary>
    /// Reads and writes the values of one registry key (Mono keeps an emulated registry on disk).
    /// </summary>
    public class Register
    {
        private readonly string _subKey;
        private readonly RegDomain _domain;

        public Register(string subKey, RegDomain regDomain)
        {
            _subKey = subKey;
            _domain = regDomain;
        }

        private RegistryKey Root
        {
            get
            {
                switch (_domain)
                {
                    case RegDomain.LocalMachine:
                        return Registry.LocalMachine;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(_domain));
                }
            }
        }

        public bool IsSubKeyExist()
        {
            using (RegistryKey key = Root.OpenSubKey(_subKey))
            {
                return key != null;
            }
        }

        public void CreateSubKey()
        {
            using (Root.CreateSubKey(_subKey))
            {
            }
        }

        public void WriteRegeditKey(string name, object content, RegValueKind regValueKind)
        {
            using (RegistryKey key = Root.CreateSubKey(_subKey))
            {
                key.SetValue(name, content, (RegistryValueKind)regValueKind);
            }
        }

        /// <summary>
        /// The value under the name, or null when the key or the value is missing.
        /// </summary>
        public object ReadRegeditKey(string name)
        {
            using (RegistryKey key = Root.OpenSubKey(_subKey))
            {
                return key?.GetValue(name);
            }
        }
    }
}

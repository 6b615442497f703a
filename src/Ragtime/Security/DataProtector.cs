/*
 * Encrypts and decrypts byte arrays through an ASP.NET Core data protector, created on first use.
 * Its keys are kept in a "DataProtection" folder under the application's private directory, and
 * the host id is used as the application name. The generic Unprotect decrypts, then deserializes,
 * and can fall back to a supplied default value.
 */
using Microsoft.AspNetCore.DataProtection;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ragtime.Security
{
    public static class DataProtector
    {
        private static IDataProtector _Protector;

        public static byte[] Protect(byte[] data) => Protector.Protect(data);
        public static byte[] Unprotect(byte[] data) => Protector.Unprotect(data);

        /// <summary>
        /// Any failure in decryption or in deserialize is caught. With no defaultValue the original
        /// exception is rethrown; otherwise defaultValue() is returned. For example, tampered data
        /// with defaultValue = () =&gt; null yields null.
        /// </summary>
        public static T Unprotect<T>(byte[] data, Func<byte[], T> deserialize, Func<T> defaultValue = null)
        {
            try
            {
                return deserialize(Unprotect(data));
            }
            catch
            {
                if (defaultValue == null) throw;
                return defaultValue();
            }
        }

        static IDataProtector Protector
        {
            get
            {
                // Built once and then reused by every later call.
                if (_Protector == null)
                {
                    var privateDirectory = Path.Combine(Application.PrivateDirectory, "DataProtection");
                    var provider = DataProtectionProvider.Create(new DirectoryInfo(privateDirectory), configuration =>
                    {
                        configuration.SetApplicationName(HostConfig.Get().Id);
                        // Key encryption at rest is set up only on Windows; on any other OS the
                        // keys stay unencrypted in the private directory, readable by its owner only.
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                            configuration.ProtectKeysWithDpapi();
                        else
                            Directory.CreateDirectory(privateDirectory, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
                    });
                    // The purpose string is Application.Id, so data protected under one
                    // application id cannot be unprotected under another.
                    _Protector = provider.CreateProtector(Application.Id);
                }
                return _Protector;
            }
        }
    }
}

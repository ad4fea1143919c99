/*
 * Disposable source of encryption settings; callers get the settings from GetPassword and then
 * dispose the provider.
 */
namespace MessageLock.Forms
{
    using System;

    public interface IPasswordProvider : IDisposable
    {
        EncryptionSettings GetPassword();
    }
}

using System;

namespace Flash.Common.Services.Security.Abstractions.Exceptions;

/// <summary>
/// A server certificate is outside its validity period.
/// </summary>
public class CertificateDateException : Exception
{
    public CertificateDateException(string message) : base(message)
    {
    }
}

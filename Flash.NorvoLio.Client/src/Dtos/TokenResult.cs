/*
 * Models the three outcomes of a token request as subclasses of one abstract result, so callers
 * branch on ResultType and read Data only when a token was granted.
 */
using System.Diagnostics.CodeAnalysis;

namespace Flash.NorvoLio.Client.Dtos;

[ExcludeFromCodeCoverage]
public abstract class TokenResult<T>
{
    public abstract IdentityError? Error { get; }
    public abstract ResultType ResultType { get; }
    public abstract T? Data { get; }
}

[ExcludeFromCodeCoverage]
public class TokenGrantedResult<T>: TokenResult<T>
{
    public TokenGrantedResult(T data)
    {
        Data = data;
    }

    public override T Data { get; }
    public override IdentityError? Error => null;
    public override ResultType ResultType => ResultType.TokenGranted;
}

[ExcludeFromCodeCoverage]
public class AccessDeniedResult<T>: TokenResult<T>
{
    /// <summary>
    /// ResultType is passed in, so one class covers every denial kind, such as AccountLocked or
    /// PasswordExpired; Data is always default.
    /// </summary>
    public AccessDeniedResult(ResultType result, IdentityError? error)
    {
        ResultType = result;
        Error = error;
    }

    public override IdentityError? Error { get; }
    public override ResultType ResultType { get; }
    public override T Data => default;
}

[ExcludeFromCodeCoverage]
public class UnexpectedErrorResult<T>: TokenResult<T>
{
    /// <summary>
    /// ResultType is fixed to UnexpectedError, and Data is always default.
    /// </summary>
    public UnexpectedErrorResult(IdentityError? error)
    {
        Error = error;
    }

    public override IdentityError? Error { get; }
    public override ResultType ResultType => ResultType.UnexpectedError;
    public override T Data => default;
}

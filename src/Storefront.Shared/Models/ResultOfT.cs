/*
 * Adds a payload, which a failed result leaves at its default. Any T converts implicitly to a
 * successful Result<T>.
 */
namespace Storefront.Shared.Models;

public class Result<T> : Result
{
    public T Content { get; init; } = default!;

    public static implicit operator Result<T>(T content) => Success(content);
}

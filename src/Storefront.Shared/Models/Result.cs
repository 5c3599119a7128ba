/*
 * Carries success or failure with an error message, an optional exception and an HTTP-style status
 * code. A new Result is successful with status 200 unless these are set otherwise.
 */
namespace Storefront.Shared.Models;

public class Result
{
    public bool IsSuccess { get; init; } = true;
    public bool IsFailed => !IsSuccess;
    public string? ErrorMessage { get; init; }
    public Exception? Exception { get; init; }
    public int StatusCode { get; init; } = 200;

    public static Result Success() => new();

    public static Result<T> Success<T>(T content) => new() { Content = content };

    public static Result Error(string message, int statusCode) => new() { IsSuccess = false, ErrorMessage = message, StatusCode = statusCode };

    /// <summary>
    /// Without an explicit status code, an error defaults to 500.
    /// </summary>
    public static Result<T> Error<T>(string message) => Error<T>(message, null, 500);

    public static Result<T> Error<T>(string message, int statusCode) => Error<T>(message, null, statusCode);

    public static Result<T> Error<T>(string message, Exception? exception, int statusCode) =>
        new() { IsSuccess = false, ErrorMessage = message, Exception = exception, StatusCode = statusCode };
}

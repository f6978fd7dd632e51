using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Wrapper
{
    public interface IResult
    {
        List<string> Messages { get; set; }
        bool Succeeded { get; set; }
    }

    public interface IResult<out T> : IResult
    {
        T Data { get; }
    }

    public class Result : IResult
    {
        public List<string> Messages { get; set; } = new();
        public bool Succeeded { get; set; }

        public static IResult Fail(string message) => new Result { Messages = new() { message } };
        public static Task<IResult> FailAsync(string message) => Task.FromResult(Fail(message));
        public static IResult Success(string message) => new Result { Succeeded = true, Messages = new() { message } };
        public static Task<IResult> SuccessAsync(string message) => Task.FromResult(Success(message));
    }

    public class Result<T> : Result, IResult<T>
    {
        public T Data { get; set; }

        public new static Result<T> Fail(string message) => new() { Messages = new() { message } };
        public new static Task<Result<T>> FailAsync(string message) => Task.FromResult(Fail(message));
        public static Result<T> Success(T data, string message = null) => new() { Succeeded = true, Data = data, Messages = message == null ? new() : new() { message } };
        public static Task<Result<T>> SuccessAsync(T data, string message = null) => Task.FromResult(Success(data, message));
    }

    public class PaginatedResult<T> : Result<List<T>>
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }
        public int TotalPages { get; set; }
    }
}

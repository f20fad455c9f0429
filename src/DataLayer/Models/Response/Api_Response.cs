namespace DataLayer.Models.Response
{
    /// <summary>
    /// Generic reply envelope with a success flag, a status code, a message and a typed payload in
    /// Response.
    /// </summary>
    public class Api_Response<T>
    {
        public bool IsSuccess { get; set; }
        public int StatusCode { get; set; }
        public string? Message { get; set; }
        public T? Response { get; set; }
    }
}

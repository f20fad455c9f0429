namespace DataLayer.Models.Response
{
    /// <summary>
    /// Reply envelope without generics: a success flag, a status code, a message, and a payload
    /// carried as a string.
    /// </summary>
    public class API_Response_Data
    {
        public bool IsSuccess { get; set; }
        public int StatusCode { get; set; }
        public string? Message { get; set; }
        public string? Response { get; set; }
    }
}

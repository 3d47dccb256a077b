namespace elleDor.Services
{
    /// <summary>
    /// Result codes of a ServiceResult.
    /// </summary>
    public static class WebServiceResult
    {
        public const int Success = 0;
    }
}

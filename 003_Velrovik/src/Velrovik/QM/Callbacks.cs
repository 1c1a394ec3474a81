namespace Velrovik.QM
{
    /// <summary>
    /// Each delegate receives the result object of the matching QM request.
    /// </summary>
    public delegate void CreateJobCallback(ResultCreateJob aResult);

    public delegate void ExecuteCallback(ResultExecute aResult);

    public delegate void GetJobResultCallback(ResultGetJobResult aResult);

    public delegate void GetTokenCallback(ResultGetToken aResult);
}

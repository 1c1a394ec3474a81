/*
 * Four callback signatures, each taking the single result object of its job or token call.
 */
namespace Velrovik.QM
{
    public delegate void CreateJobCallback(ResultCreateJob aResult);

    public delegate void ExecuteCallback(ResultExecute aResult);

    public delegate void GetJobResultCallback(ResultGetJobResult aResult);

    public delegate void GetTokenCallback(ResultGetToken aResult);
}

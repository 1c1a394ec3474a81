/*
 * Declares the error flag, code and message shared by client results.
 */
namespace Velrovik.QM.Client
{
    public interface IDataResult
    {
        bool IsError { get; }

        int ErrorCode { get; }

        string ErrorMsg { get; }
    }
}

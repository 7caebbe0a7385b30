/*
 * Lists the error codes of certificate management, which ICertificate, ICertificateEnrollment and
 * ICertRevocationList return from GetLastError. NoError is declared first with no explicit value,
 * so it is 0 and is the default of the enum.
 */
namespace SecurityServices
{
    /// <summary>
    /// Certificate management error types
    /// </summary>
    public enum CertMngtErrorType
    {
        NoError,
        UnknownError,
        AlreadyExist,
        NotFound,
        NotAttached,
        ExceptionThrown,
        CreationError,
        ItemRemoveError,
        EmptyOrNull,
        FileExtensionError,
        LoadError,
        ReadError,
        DataError,
        OutOfRange,
        UnknownStatus,
        NotYetValidated,
        GetCRLFailed,
        ConnectionError,
        ResponseError,
        InterfaceError,
        NotSupportedProduct,
        CertPrivateKeyError,
    }
}

using Windows.Foundation.Collections;

namespace ValueSetExtensions
{
    /// <summary>
    /// These numbers travel in replies as shared status codes, so existing values must never
    /// change. Only zero means success.
    /// </summary>
    public enum StatusCode : uint
    {
        ERROR_SUCCESS = 0,
        ERROR_NO_COMMAND = 1,
        ERROR_UNKNOWN_COMMAND = 2,
        ERROR_READ_FAILED = 3,
        ERROR_WRITE_FAILED = 4,
        ERROR_EXCEPTION = 5,
        ERROR_UNKNOWN = 6,
        ERROR_LAUNCH = 7,
        ERROR_NO_CONNECTION = 8,
        ERROR_INVALID_ARGS = 9,
        ERROR_NO_CHANNELS = 10,
        ERROR_NATIVE_UNRESPONSIVE = 11,
        ERROR_ACCESS_DENIED = 12,
        ERROR_NO_ITEMS = 13,
        ERROR_RESTART_FAILED = 14,
        ERROR_NO_UPDATES_NEEDED = 15,
    }
}

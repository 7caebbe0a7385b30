/*
 * Turns each INTEROP_RETURN_VALUES code into its own member name as text, for log and error
 * messages.
 */
using SE.CS.PKI.Common;

namespace SecurityServices.CsConfigMgr
{
    public static class INTEROP_RETURN_VALUES_Extension
    {
        /// <summary>
        /// Enums already have an instance ToString(), and C# binds val.ToString() to that instance
        /// method. This mapping is reached only by calling
        /// INTEROP_RETURN_VALUES_Extension.ToString(val) directly.
        /// </summary>
        public static string ToString(this INTEROP_RETURN_VALUES val)
        {
            switch (val)
            {
                case INTEROP_RETURN_VALUES.S_OK:
                    return "S_OK";
                case INTEROP_RETURN_VALUES.S_FALSE:
                    return "S_FALSE";
                case INTEROP_RETURN_VALUES.S_NO_ACCESS_RIGHT:
                    return "S_NO_ACCESS_RIGHT";
                case INTEROP_RETURN_VALUES.E_ERROR:
                    return "E_ERROR";
                case INTEROP_RETURN_VALUES.E_CSCONFIG_NOT_LOADED:
                    return "E_CSCONFIG_NOT_LOADED";
                case INTEROP_RETURN_VALUES.E_PATH_ISSUE:
                    return "E_PATH_ISSUE";
                case INTEROP_RETURN_VALUES.E_CANNOT_FIND_SERVER:
                    return "E_CANNOT_FIND_SERVER";
                case INTEROP_RETURN_VALUES.E_CANNOT_CONNECT_SERVER:
                    return "E_CANNOT_CONNECT_SERVER";
                case INTEROP_RETURN_VALUES.E_ERROR_IN_WRAPPER:
                    return "E_ERROR_IN_WRAPPER";
                case INTEROP_RETURN_VALUES.E_NO_SUPERVISOR_LOGIN:
                    return "E_NO_SUPERVISOR_LOGIN";
                case INTEROP_RETURN_VALUES.E_CANNOT_CREATE_SERVER:
                    return "E_CANNOT_CREATE_SERVER";
                case INTEROP_RETURN_VALUES.E_NO_SUPERVISOR_IN_FILE:
                    return "E_NO_SUPERVISOR_IN_FILE";
                case INTEROP_RETURN_VALUES.E_DTM_RIGHT_INCORRECT_IN_FILE:
                    return "E_DTM_RIGHT_INCORRECT_IN_FILE";
                // Any value not listed here, such as a code cast from an unknown integer, falls
                // through to this fixed text.
                default:
                    return "Error not found";
            }
        }
    }
}

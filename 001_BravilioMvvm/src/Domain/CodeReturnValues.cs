/*
 * Result codes: two negative error codes, zero for failure and one for success.
 */
namespace Bravilio.Mvvm.Domain;

public enum CodeReturnValues
{
    CODE_GETCONNECTERROR = -2, 
    CODE_GETFILELISTERROR = -1,
    CODE_FAILURE = 0,
    CODE_SUCCESS = 1
}

/*
 * Result codes for creating a user and for other user operations. OPERATION_IS_VALID is 5 in one
 * enum and 3 in the other, so casting between them does not keep its meaning.
 */
namespace SCADATools
{
    public enum CreateUserError
    {
        UNKNOWN = 0,
        NICK_IS_NOT_SET = 1,
        PASSWORD_IS_NOT_SET = 2,
        ALREADY_EXISTS = 3,
        DATABASE_ERROR = 4,
        OPERATION_IS_VALID = 5
    }

    public enum UserError
    {
        UNKNOWN = 0,
        USER_NOT_FOUND = 1,
        USER_LOCKED = 2,
        OPERATION_IS_VALID = 3,
        INVALID_PASSWORD = 4,
        TABLE_NOT_FOUND = 5
    }
}

/// <summary>
/// Results of ParseClient.signup as LoginHelper names them. They are ParseClient's own codes;
/// the two that signup never reports get values of their own.
/// </summary>
public static class SignupResponse
{
    public const int SIGNUP_SUCCESS = ParseClient.CODE_PARSE_FIRST_LOGIN;
    public const int SIGNIN_SUCCESS = ParseClient.CODE_PARSE_CLOUD_SUCCESS;
    // The player let the account's data replace the local data.
    public const int SIGNUP_FAIL_BECAUSE_EMAIL_IS_ALREADY_EXIST = ParseClient.CODE_ACCEPTED_LOGIN;
    // The player refused to let the account's data replace the local data.
    public const int USER_CAN_NOT_MIGRATE = ParseClient.CODE_DENIED_LOGIN;
    public const int ERROR_SERVER_NOT_RETURN_USER = ParseClient.CODE_PARSE_CLOUD_ERROR;
    public const int SIGNUP_ERROR_BECAUSE_CLIENT_ERROR = -1;
    public const int USER_IS_BANNED = -2;
}

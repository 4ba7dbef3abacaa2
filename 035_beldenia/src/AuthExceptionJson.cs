/*
 * Serializable auth error payload: a type string plus an Error model.
 */
using VPC_AuthService_API.Model;

[System.Serializable]
public class AuthExceptionJson
{
    public string _type;
    public VPC_AuthService_API.Model.Error exception;
}

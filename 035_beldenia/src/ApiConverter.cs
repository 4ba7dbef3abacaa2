/*
 * Converts between the service API's DefVector3, whose components are cast down to float, and
 * Unity's Vector3; a null DefVector3 becomes Vector3.zero.
 */
using UnityEngine;

public static class ApiConverter
{
    public static Vector3 DefVecToVector3(VPC_Service_API.Model.DefVector3 defVector)
    {
        if (defVector == null)
        {
            return Vector3.zero;
        }

        float x = (float)defVector.X;
        float y = (float)defVector.Y;
        float z = (float)defVector.Z;
        return new Vector3(x, y, z);
    }

    public static VPC_Service_API.Model.DefVector3 Vector3ToDefVector(Vector3 vector)
    {
        return new VPC_Service_API.Model.DefVector3(vector.x, vector.y, vector.z);
    }
}

/*
 * Converts between the service model's DefVector3 and Unity's Vector3 in both directions.
 */
using VPC_Service_API.Model;
using System;
using UnityEngine;
namespace RENDABEX.i4MEETING.Convert
{
	public static class ApiConverter
	{
		public static Vector3 DefVecToVector3(this DefVector3 defVector)
		{

			// A null input yields Vector3.zero instead of throwing.
			if (defVector == null)
			{

				return Vector3.zero;
			}
			// Each component is cast to float, since Vector3 stores floats.
			var x = (float)defVector.X;
			var y = (float)defVector.Y;
			var z = (float)defVector.Z;

			return new Vector3(x, y, z);
		}

		public static DefVector3 Vector3ToDefVector(Vector3 vector)
		{
			return new DefVector3(vector.x,vector.y,vector.z);
		}
	}
}

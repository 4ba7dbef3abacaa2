// Stand-in for the TriLib model importer's matrix helpers: the translation and rotation held in a
// transformation matrix.
using UnityEngine;

namespace TriLib
{
    public static class MatrixExtensions
    {
        /// <summary>The translation: the matrix's fourth column.</summary>
        public static Vector3 ExtractPosition(this Matrix4x4 matrix) => new Vector3(matrix.m03, matrix.m13, matrix.m23);

        /// <summary>The rotation that turns the z axis into the third column and the y axis towards the second.</summary>
        public static Quaternion ExtractRotation(this Matrix4x4 matrix)
        {
            var forward = new Vector3(matrix.m02, matrix.m12, matrix.m22);
            var upwards = new Vector3(matrix.m01, matrix.m11, matrix.m21);
            return Quaternion.LookRotation(forward, upwards);
        }
    }
}

using UnityEngine;

namespace PathCreation.FollowPath
{
    /// <summary>
    /// Moves its GameObject along the path of a PathCreator at speed units per second, turned along
    /// the path. At the end of the path the endOfPathInstruction decides (loop, turn back, stop);
    /// when stopped, endOfPathArg "Delete" destroys the object and "Continuous" starts it again from
    /// the beginning after interval seconds.
    /// </summary>
    public class FollowBezierPath : MonoBehaviour
    {
        public PathCreator pathCreator;
        public EndOfPathInstruction endOfPathInstruction;
        public string endOfPathArg;
        public float interval;
        public float speed = 5;

        private float distanceTravelled;
        private float waitedAtEnd;

        #region Unity
        private void Update()
        {
            if (pathCreator == null || pathCreator.path == null)
            {
                return;
            }

            VertexPath path = pathCreator.path;

            if (endOfPathInstruction == EndOfPathInstruction.Stop && distanceTravelled >= path.length)
            {
                if (endOfPathArg == "Delete")
                {
                    Destroy(gameObject);
                    return;
                }
                if (endOfPathArg == "Continuous")
                {
                    waitedAtEnd += Time.deltaTime;
                    if (waitedAtEnd >= interval)
                    {
                        waitedAtEnd = 0;
                        distanceTravelled = 0;
                    }
                }
            }
            else
            {
                distanceTravelled += speed * Time.deltaTime;
            }

            transform.position = path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
            transform.rotation = path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);
        }
        #endregion
    }
}

/*
 * Builds a PathCreation path from Bézier segments and makes a given object travel along it. The
 * segments are flattened into one point list and placed under a per-model parent object, and a
 * FollowBezierPath added to the animated object is pointed at the new PathCreator. The repeat
 * string then sets what the follower does at the end of the path and whether the path is closed,
 * and speed is applied last.
 */
using PathCreation;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using PathCreation.FollowPath;

public class CreateBezierPathAnimation : MonoBehaviour
{
    private BezierReader BezierReader;
    private FollowBezierPath pathFollower;
    private PathCreator pathCreator;
    private float distanceTravelled;

    public void CreatePathAnimation(string fbxName, List<Vector3[]> bezierpoints, string bezierName, GameObject animatedObject, string repeat, float speed, float interval, bool bKeep)
    {
        if (bezierpoints != null)
        {
            var pointlist = new List<Vector3>();

            // Points are added segment by segment in file order, so adjacent segments each
            // contribute their own start and end points to the list.
            foreach (Vector3[] x in bezierpoints)
            {
                pointlist.Add(x[0]);
                pointlist.Add(x[1]);
                pointlist.Add(x[2]);
                pointlist.Add(x[3]);
            }

            // One parent per fbxName is reused, so several animations of the same model gather
            // under it; bKeep keeps both the parent and the child across scene loads.
            GameObject g = GameObject.Find(fbxName + "Bezier");

            if (g == null)
            {
                g = new GameObject(fbxName + "Bezier");
                if (bKeep)
                    DontDestroyOnLoad(g);
            }

            string animname = Path.GetFileNameWithoutExtension(bezierName);
            GameObject gg = new GameObject("BezierPath (" + animname + ")");
            gg.transform.parent = g.transform;
            if (bKeep)
                DontDestroyOnLoad(gg);
           

            pathCreator = gg.AddComponent<PathCreator>();
            BezierPath bezierPath = new BezierPath(pointlist);
            bezierPath.ControlPointMode = BezierPath.ControlMode.Automatic;
            pathCreator.bezierPath = bezierPath;
            pathCreator.bezierPath.GlobalNormalsAngle = 0;

            pathFollower = animatedObject.AddComponent<FollowBezierPath>();
            pathFollower.pathCreator = pathCreator;
            pathFollower.endOfPathArg = null;

            // Matching ignores case and treats null as "stop", and any unrecognised word behaves
            // like "stop". "delete" and "continuous" also set an endOfPathArg for the follower,
            // and "continuous" leaves IsClosed unchanged while passing interval along.
            if (repeat == null)
                repeat = "stop";

            switch (repeat.ToLower())
            {
                case "stop":
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Stop;
                    pathCreator.bezierPath.IsClosed = false;
                    break;
                case "delete":
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Stop;
                    pathCreator.bezierPath.IsClosed = false;
                    pathFollower.endOfPathArg = "Delete";
                    break;
                case "loop":
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Loop;
                    pathCreator.bezierPath.IsClosed = false;
                    break;
                case "endless":
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Loop;
                    pathCreator.bezierPath.IsClosed = true;
                    break;
                case "reverse":
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Reverse;
                    pathCreator.bezierPath.IsClosed = true;
                    break;
                case "continuous":
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Stop;
                    pathFollower.endOfPathArg = "Continuous";
                    pathFollower.interval = interval;
                    break;
                default:
                    pathFollower.endOfPathInstruction = EndOfPathInstruction.Stop;
                    pathCreator.bezierPath.IsClosed = false;
                    break;
            }
            pathFollower.speed = speed;
        }
    }
}
